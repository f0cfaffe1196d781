using Android.App;

namespace EventApp
{
    public static partial class DialogHelper
    {
        // Opens the question of the survey being answered that has this place in it (previous or next question).
        public static void NavigateToSurveyDialog(Activity activity, int identityId, bool isBack = false)
        {
            var dialogue = System.Linq.Enumerable.FirstOrDefault(Core.HelperClasses.SurveyUtility.surveyList, x => x.IndentityId == identityId);
            if (dialogue == null)
                return;

            activity.StartActivity(new HelperClasses.DialogueFactory(activity).GetDialogActivityIntent(dialogue.NotificationType, dialogue.NotificationId.ToString()));
        }
    }
}
