using RenleDex.Forms.ViewModels;
using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A chat message: its text and time, on the right when it is mine, on the left with its author otherwise.
    /// </summary>
    public class MessageViewCell : ViewCell
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var message = BindingContext as ChatMessageViewModel;
            var layout = View as StackLayout;
            if (message == null || layout == null)
            {
                return;
            }

            var bubble = new StackLayout
            {
                HorizontalOptions = message.IsMine ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand,
                Padding = new Thickness(8, 4)
            };
            if (!message.IsMine)
            {
                bubble.Children.Add(new TextLabel { Text = message.AuthorName, labelTYpe = "participantname" });
            }
            bubble.Children.Add(new TextLabel { Text = message.Text, LineBreakMode = LineBreakMode.WordWrap, labelTYpe = "posttext" });
            bubble.Children.Add(new TextLabel { Text = message.Timestamp.ToString("HH:mm"), labelTYpe = "posttime" });

            layout.Children.Clear();
            layout.Children.Add(bubble);
        }
    }
}
