namespace RenleDex.Forms.PageModels
{
    public class ChatPageModel : BasePageModel
    {
        public int ChatParticipantId { get; set; }
    }
}
