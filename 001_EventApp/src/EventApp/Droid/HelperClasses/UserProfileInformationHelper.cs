/*
 * Opens the participant detail slide screen for a given participant from Forms.Context, which must
 * be a FormsEntryActivity, and then applies the slide-in transition.
 */
using Xamarin.Forms;
using Android.Content;
using EventApp.HelperClasses;
using RenleDex.Forms.Interfaces;

namespace EventApp.HelperClasses
{
    public class UserProfileInformationHelper : IUserProfileInformationHelper
    {
        public void OpenUserProfileInformation(int participantId, Page p)
        {
            // The "as" cast gives null for any other context type, and StartActivity then throws.
            FormsEntryActivity context = Forms.Context as FormsEntryActivity;
            var intent = new Android.Content.Intent(context, typeof(ParticipantDetailsSlideActivity));
            intent.PutExtra("IndexId", 0);
            // The id is passed as a string extra, so the receiving screen has to read it as a
            // string.
            intent.PutExtra("ParticipantId", participantId.ToString());
            intent.PutExtra("SlideType", "WithOutSearch");
            intent.PutExtra("comeFrom", "Feedclick");
            context.StartActivity(intent);
            context.OverridePendingTransition(Resource.Animation.slide_from_right_new, Resource.Animation.slide_to_left_new);
        }
    }
}
