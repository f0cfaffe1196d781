namespace RenleDex.Forms.PageModels
{
    public class ActivityFeedPageModel : BasePageModel
    {
        private bool isPosting;

        public bool IsPosting
        {
            get { return isPosting; }
            set
            {
                isPosting = value;
                OnPropertyChanged();
            }
        }
    }
}
