/*
 * Maps a dialogue type string either to an Android Intent that opens the matching dialog activity
 * or to a fragment that shows the same dialogue in place. Each type passes its own icon value:
 * under the "DialogTextIcon" extra for the activity, or as a constructor argument for the
 * fragment. Intents use the Activity given to the constructor as their context, while fragments
 * need no context. Both methods return null for a type string they do not recognise.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace EventApp.HelperClasses
{
    ///<summary>
	/// Factory for creating dialogues and their fragments.
	///</summary>
	public class DialogueFactory
    {
        /// <summary>
        /// Context for every Intent built by GetDialogActivityIntent; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private Activity ctx;

        ///<summary>
        /// Initialize factory.
        ///</summary>
        public DialogueFactory(Activity ctx)
        {
            this.ctx = ctx;
        }

        ///<summary>
        /// Initialize factory.
        ///</summary>
        public DialogueFactory() { }

        ///<summary>
        /// Creates intent for android.
        ///</summary>
        public Intent GetDialogActivityIntent(string dialogueType, string dialogueId)
        {
            Intent intent = null;
            // Some types share an activity and differ only by extras: "TextMultipleAnswersOption"
            // reuses the text activity with isMultiple set to true, and "CorrectAnswerChoice"
            // reuses the choice activity with a different icon value.
            switch (dialogueType)
            {
                case "TextAction":
                    intent = new Intent(ctx, typeof(DialogTextActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF086");
                    break;
                case "TextMultipleAnswersOption":
                    intent = new Intent(ctx, typeof(DialogTextActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF086");
                    intent.PutExtra("isMultiple", true);
                    break;
                case "ChoiceAction":
                    intent = new Intent(ctx, typeof(DialogChoiceActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF080");
                    break;
                case "RankingAction":
                    intent = new Intent(ctx, typeof(DialogRankingActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF160");
                    // Only the ranking and scaling activities also get the id under
                    // "DialogNotificationId", in addition to the "NotificationId" extra added
                    // after the switch.
                    intent.PutExtra("DialogNotificationId", dialogueId);
                    break;
                case "ScalingAction":
                    intent = new Intent(ctx, typeof(DialogScalingActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF1DE");
                    intent.PutExtra("DialogNotificationId", dialogueId);
                    break;
                case "MultipleChoiceAction":
                    intent = new Intent(ctx, typeof(DialogMultipleChoiceActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF080");
                    break;
                case "NoAction":
                    intent = new Intent(ctx, typeof(DialogNoActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF05A");
                    break;
                case "CorrectAnswerChoice":
                    intent = new Intent(ctx, typeof(DialogChoiceActionActivity));
                    intent.PutExtra("DialogTextIcon", "\uF00C");
                    break;
            }
            // The null-conditional call skips an unmatched type, so the method returns null
            // instead of throwing, and every matched intent carries the id.
            intent?.PutExtra("NotificationId", dialogueId);

            return intent;
        }

        ///<summary>
        /// Creates dialogue fragment.
        ///</summary>
        public Fragment GetDialogFragment(string dialogueType, string dialogueId)
        {
            Fragment fragment = null;
            // Every case parses dialogueId with Convert.ToInt32, so "42" becomes 42, a null id
            // becomes 0, and a non-numeric id throws FormatException.
            switch (dialogueType)
            {
                case "ScalingAction":
                    fragment = new DialogScalingActionFragment(Convert.ToInt32(dialogueId), "\uF1DE");
                    break;
                case "RankingAction":
                    fragment = new DialogRankingActionFragment(Convert.ToInt32(dialogueId), "\uF160");
                    break;
                case "TextAction":
                    // The final flag mirrors the activity's isMultiple extra: false here and true
                    // for "TextMultipleAnswersOption".
                    fragment = new DialogTextActionFragment(Convert.ToInt32(dialogueId), "\uF086",false);
                    break;
                case "TextMultipleAnswersOption":
                    fragment = new DialogTextActionFragment(Convert.ToInt32(dialogueId), "\uF086",true);
                    break;
                case "ChoiceAction":
                    fragment = new DialogChoiceActionFragment(Convert.ToInt32(dialogueId), "\uF080");
                    break;
                case "MultipleChoiceAction":
                    fragment = new DialogMultiChoiceActionFragment(Convert.ToInt32(dialogueId), "\uF080");
                    break;
                case "NoAction":
                    fragment = new DialogNoActionFragment(Convert.ToInt32(dialogueId), "\uF05A");
                    break;
                case "CorrectAnswerChoice":
                    fragment = new DialogChoiceActionFragment(Convert.ToInt32(dialogueId), "\uF00C");
                    break;
            }

            // Null when dialogueType matches no case, so callers must check before showing the
            // fragment.
            return fragment;
        }
    }
}
