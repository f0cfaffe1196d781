using System.Collections.Generic;
using System.Linq;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// The frame of the app's Forms pages: its title and back behaviour come from the page model, and its right
    /// button (see RightButtonDisplay) blocks or unblocks the chat's participant, or shows the count of new feed
    /// interactions and opens the recent activity page.
    /// </summary>
    public class TemplatedBasePage : ContentPage
    {
        public static readonly BindableProperty OverrideBackButtonProperty = BindableProperty.Create("OverrideBackButton", typeof(bool), typeof(TemplatedBasePage), false);
        public static readonly BindableProperty RightButtonProperty = BindableProperty.Create("RightButton", typeof(int), typeof(TemplatedBasePage), (int)RightButtonDisplay.NoIcon,
            propertyChanged: (bindable, oldValue, newValue) => ((TemplatedBasePage)bindable).ShowRightButton());
        public static readonly BindableProperty BubbleCountLabelProperty = BindableProperty.Create("BubbleCountLabel", typeof(string), typeof(TemplatedBasePage));
        public static readonly BindableProperty IsVisibleBubbleCountProperty = BindableProperty.Create("IsVisibleBubbleCount", typeof(bool), typeof(TemplatedBasePage), false);

        private readonly StackLayout header;
        private readonly Button rightButton;

        public TemplatedBasePage()
        {
            rightButton = new Button { AutomationId = "RightButton" };
            rightButton.Clicked += RightButton_Clicked;

            var bubbleCount = new Label { AutomationId = "BubbleCount" };
            bubbleCount.SetBinding(Label.TextProperty, new Binding("BubbleCountLabel", source: this));
            bubbleCount.SetBinding(IsVisibleProperty, new Binding("IsVisibleBubbleCount", source: this));

            header = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { rightButton, bubbleCount } };
            header.Parent = this;
            ShowRightButton();

            SetBinding(TitleProperty, "Title");
            SetBinding(OverrideBackButtonProperty, "OverrideBackButton");
            SetBinding(RightButtonProperty, "RightButton");
            SetBinding(BubbleCountLabelProperty, "BubbleCountLabel");
            SetBinding(IsVisibleBubbleCountProperty, "IsVisibleBubbleCount");
        }

        public bool OverrideBackButton
        {
            get { return (bool)GetValue(OverrideBackButtonProperty); }
            set { SetValue(OverrideBackButtonProperty, value); }
        }

        public int RightButton
        {
            get { return (int)GetValue(RightButtonProperty); }
            set { SetValue(RightButtonProperty, value); }
        }

        public int OverrideRightButton
        {
            get { return RightButton; }
            set { RightButton = value; }
        }

        public string BubbleCountLabel
        {
            get { return (string)GetValue(BubbleCountLabelProperty); }
            set { SetValue(BubbleCountLabelProperty, value); }
        }

        public bool IsVisibleBubbleCount
        {
            get { return (bool)GetValue(IsVisibleBubbleCountProperty); }
            set { SetValue(IsVisibleBubbleCountProperty, value); }
        }

        public Thickness KeyboardHeight { get; set; }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return new Element[] { header }.Concat(base.LogicalChildren).ToList(); }
        }

        private void ShowRightButton()
        {
            switch ((RightButtonDisplay)RightButton)
            {
                case RightButtonDisplay.Default:
                    rightButton.Text = "Block";
                    break;
                case RightButtonDisplay.BlockedFromChat:
                    rightButton.Text = "Unblock";
                    break;
                case RightButtonDisplay.BadgeCounter:
                    rightButton.Text = "Recent activity";
                    break;
            }
            rightButton.IsVisible = RightButton != (int)RightButtonDisplay.NoIcon;
        }

        private async void RightButton_Clicked(object sender, System.EventArgs e)
        {
            if (RightButton == (int)RightButtonDisplay.BadgeCounter)
            {
                var recentActivityPage = new RecentActivityPage
                {
                    BindingContext = new BasePageModel { Title = "Recent activity", OverrideBackButton = true, OverrideRightButton = (int)RightButtonDisplay.NoIcon }
                };
                await Navigation.PushAsync(recentActivityPage);
            }
            else
            {
                MessagingCenter.Send(new BlockParticipantMessage { value = RightButton }, "BlockParticipantMessage");
            }
        }
    }
}
