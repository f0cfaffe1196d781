namespace RenleDex.Forms.Models
{
    public class FeedPost
    {
        public int Id { get; set; }
        public string PostType { get; set; }
        public string Comment { get; set; }
        public byte[] Photo { get; set; }
        public bool DoMoreCompress { get; set; }
    }
}
