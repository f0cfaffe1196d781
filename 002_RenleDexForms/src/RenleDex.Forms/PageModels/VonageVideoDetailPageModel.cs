namespace RenleDex.Forms.PageModels
{
    public class VonageVideoDetailPageModel : BasePageModel
    {
        public string ProgramItemId { get; set; }
    }
}
