namespace RenleDex.Forms.Models
{
    public class ChatInit
    {
        public bool isInitializing { get; set; }
        public bool isInitilized { get; set; }
    }
}
