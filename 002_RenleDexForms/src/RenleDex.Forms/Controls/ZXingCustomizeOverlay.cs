using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// The scanner's overlay: the text above the scanning area ("checkin" or "webaccess" scanner).
    /// </summary>
    public class ZXingCustomizeOverlay : Grid
    {
        private readonly Label topTextLabel;

        public ZXingCustomizeOverlay(string scannerType)
        {
            ScannerType = scannerType;
            topTextLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, VerticalOptions = LayoutOptions.Start };
            Children.Add(topTextLabel);
        }

        public string ScannerType { get; }

        public string TopText
        {
            get { return topTextLabel.Text; }
            set { topTextLabel.Text = value; }
        }
    }
}
