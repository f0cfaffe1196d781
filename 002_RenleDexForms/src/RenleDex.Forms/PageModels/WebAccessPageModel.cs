namespace RenleDex.Forms.PageModels
{
    public class WebAccessPageModel : BasePageModel
    {
        public int? EntityId { get; set; }
        public int EventId { get; set; }
        public string EventCode { get; set; }
        public string WebAccessModule { get; set; }
    }
}
