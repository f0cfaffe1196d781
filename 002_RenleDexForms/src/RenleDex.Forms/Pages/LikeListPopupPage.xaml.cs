/*
 * Shows a popup with a list of people bound to the page's LikeList, one row per entry. Each row
 * has a round photo or an initials badge, a name, subtext and a timestamp. SetUI builds that row
 * template in code and subscribes to a "ClosePopUp" message. The popup closes through the OnClose
 * handler, the hardware back button, that message, or on iOS when the page disappears. Taps on the
 * background leave it open.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RenleDex.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LikeListPopupPage : PopupPage
	{
		public LikeListPopupPage()
		{
            InitializeComponent();
            // SetUI uses the XAML-named elements (likesonthispost, closeBtn, likeListView), so it
            // must run after InitializeComponent has created them.
            SetUI();
		}

        void SetUI()
        {
            likesonthispost.labelTYpe = "setupprofile";
            closeBtn.labelTYpe = "postsubmit";
            DataTemplate textCellTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid();
                // Three columns: a fixed 45-unit avatar column, a star column that takes the rest
                // for name and subtext, and an auto column sized to the timestamp.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45 , GridUnitType.Absolute)});
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                // All three views are placed in this 42-unit first row.
                grid.RowDefinitions.Add(new RowDefinition { Height = 42 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
                grid.Margin = new Thickness(0, 5, 0, 0);

                StackLayout stackLayout = new StackLayout {Padding = new Thickness(3, 0,3, 3), Orientation = StackOrientation.Horizontal };

                Button initialsButton = new Button
                {
                    TextColor = DependencyService.Get<Interfaces.IColorManager>().GetThemedForegroundColor(),
                    BackgroundColor = DependencyService.Get<Interfaces.IColorManager>().GetThemedBackgroundColor(),
                    FontSize = 17,
                    WidthRequest = 41,
                    HeightRequest = 30,
                    CornerRadius = 20,
                    IsEnabled = true
                };
                // Android gets a larger corner radius than the default of 20 used elsewhere.
                if (Device.RuntimePlatform == "Android")
                    initialsButton.CornerRadius = 30;
                initialsButton.SetBinding(Button.TextProperty, "ParticipantInitials");

                FFImageLoading.Forms.CachedImage participantImage = new FFImageLoading.Forms.CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 45,
                    Transformations = new List<FFImageLoading.Work.ITransformation>
                    {
                        new FFImageLoading.Transformations.CircleTransformation()
                    }
                };

                participantImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ParticipantImage");
                // The photo and the initials button share one cell. The button is added second, so
                // it is drawn on top of the photo.
                Grid participantImageGrid = new Grid() { WidthRequest = 41, HeightRequest = 30 };
                participantImageGrid.Children.Add(participantImage);
                participantImageGrid.Children.Add(initialsButton);
                stackLayout.Children.Add(participantImageGrid);
                // The initials button is visible only when the item's HasNoParticipantImage is
                // true, so a row with a photo shows the photo instead of the initials.
                initialsButton.SetBinding(IsVisibleProperty, "HasNoParticipantImage");

                StackLayout nameTimeLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 3
                };

                Label participantName = new TextLabel
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    labelTYpe = "participantname"
                };
                participantName.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                participantName.SetBinding(Label.TextProperty, "ParticipantName");
   
                Label participantTitle = new TextLabel
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    labelTYpe = "participanttitle"
                };
                participantTitle.SetBinding(Label.TextProperty, "Subtext");
                participantTitle.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

                Label timeLbl = new TextLabel
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    labelTYpe = "posttime",
                    Margin = new Thickness(0, 0, 10, 0)
                };
                timeLbl.SetBinding(Label.TextProperty, "Timestamp");
                timeLbl.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

                nameTimeLayout.Children.Add(participantName);
                nameTimeLayout.Children.Add(participantTitle);

                // The avatar goes in column 0, name and subtext in column 1, and the time in
                // column 2, all in row 0.
                grid.Children.Add(stackLayout, 0, 0);
                grid.Children.Add(nameTimeLayout, 1, 0);
                grid.Children.Add(timeLbl, 2, 0);

                return new ViewCell { View = grid };
            });

            // The fixed row height of 65 leaves room for the 42-unit content row plus the 5-unit
            // top margin.
            likeListView.RowHeight = 65;
            likeListView.SeparatorColor = Color.Transparent;
            // Clearing SelectedItem on each tap removes the selection highlight and lets the same
            // row be tapped again.
            likeListView.ItemTapped += (s,e) => {
                ((ListView)s).SelectedItem = null; // de-select the row
            };
            likeListView.ItemTemplate = textCellTemplate;
            // LikeList is looked up on the page's BindingContext, so rows appear only once that
            // context exposes the property.
            likeListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "LikeList");

            // The callback can arrive off the UI thread, so the close is marshalled to the main
            // thread before touching navigation.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ClosePopUp", (ChatStartMessage message) => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ClosePopUp();
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // On iOS, leaving the page also pops the popup so it is not left on the popup stack.
            if (Device.RuntimePlatform == "iOS")
            {
                this.Navigation.PopPopupAsync();
            }
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Android closes through the modal stack, while other platforms use the popup stack.
            if (Device.RuntimePlatform == "Android")
                await this.Navigation.PopModalAsync();
            else
                await this.Navigation.PopPopupAsync();
        }
        /// <summary>
        /// Returning true marks the back press as handled, so only this modal pop runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.Navigation.PopModalAsync();
            return true;
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Unlike OnClose, this always uses the popup stack, whatever the platform.
        /// </summary>
        void ClosePopUp()
        {
            this.Navigation.PopPopupAsync();
        }
    }
}
