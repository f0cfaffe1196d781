namespace RenleDex.Forms.Models
{
    /// <summary>
    /// Message sent through MessagingCenter to start, stop or refresh the chat and to step between pages.
    /// </summary>
    public class ChatStartMessage
    {
    }
}
