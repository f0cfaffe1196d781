using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RenleDex.Forms.PageModels
{
    /// <summary>
    /// What a page shows in its frame: its title, whether back closes it (else it opens the menu), the right
    /// button (see RightButtonDisplay) and the count of new interactions on it.
    /// </summary>
    public class BasePageModel : INotifyPropertyChanged
    {
        private string bubbleCountLabel;
        private bool isVisibleBubbleCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }

        public bool OverrideBackButton { get; set; }

        public int OverrideRightButton { get; set; }

        public int RightButton
        {
            get { return OverrideRightButton; }
        }

        public string BubbleCountLabel
        {
            get { return bubbleCountLabel; }
            set
            {
                bubbleCountLabel = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleBubbleCount
        {
            get { return isVisibleBubbleCount; }
            set
            {
                isVisibleBubbleCount = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
