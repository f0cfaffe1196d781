using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// The header of a group of chat messages: the day they were sent (the group's Key).
    /// </summary>
    public class HeaderCell : ViewCell
    {
        public HeaderCell()
        {
            var dayLabel = new TextLabel { HorizontalTextAlignment = TextAlignment.Center, labelTYpe = "posttime" };
            dayLabel.SetBinding(Label.TextProperty, "Key");
            dayLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
            View = new StackLayout { Padding = new Thickness(5), Children = { dayLabel } };
        }
    }
}
