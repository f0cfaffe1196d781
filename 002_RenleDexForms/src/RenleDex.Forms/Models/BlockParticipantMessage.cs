namespace RenleDex.Forms.Models
{
    /// <summary>
    /// Asks the open chat to block (0) or unblock (1) its participant; -1 does nothing.
    /// </summary>
    public class BlockParticipantMessage
    {
        public int value { get; set; }
    }
}
