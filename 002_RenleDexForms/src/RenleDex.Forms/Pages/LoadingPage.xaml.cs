/*
 * Each time this loading page appears, it broadcasts a ChatStartMessage under the key "GoNext"
 * through MessagingCenter.
 */
using RenleDex.Forms.Models;
using Xamarin.Forms; 
using Xamarin.Forms.Xaml;

namespace RenleDex.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : ContentPage
	{
        public LoadingPage()
		{
			InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only subscribers registered for ChatStartMessage with "GoNext" receive this; with
            // none, nothing happens.
            MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage { }, "GoNext");
        }
    }
}
