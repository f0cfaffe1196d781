/*
 * Response carrying an error flag and message plus identifiers from feed operations; every
 * identifier, and TotalActivityFeeds, is held as a string rather than a number.
 */
namespace RenleDex.Forms.Models
{
    public class ResponseModel
    {
        public bool ErrorOccured
        {
            get;
            set;
        }
        public string ErrorMessage
        {
            get;
            set;
        }

        public string FeedPostCommentId
        {
            get;
            set;
        }

        public string FeedPostId
        {
            get;
            set;
        }

        public string FireBaseId
        {
            get;
            set;
        }

        public string TotalActivityFeeds
        {
            get;
            set;
        }
    }
}
