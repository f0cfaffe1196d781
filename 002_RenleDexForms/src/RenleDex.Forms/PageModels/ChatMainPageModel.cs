namespace RenleDex.Forms.PageModels
{
    public class ChatMainPageModel : BasePageModel
    {
    }
}
