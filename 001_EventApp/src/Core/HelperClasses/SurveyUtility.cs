using System.Collections.Generic;
using System.Linq;
using EventApp.Models;

namespace EventApp.Core.HelperClasses
{
    // The survey being answered: its questions (the dialogues of one questionnaire, in the order of their
    // IndentityId), walked one screen per question.
    public static class SurveyUtility
    {
        public static List<Dialogue> surveyList = new List<Dialogue>();

        // A question of a survey must be answered before the next one is shown.
        public static bool AllowNextWithoutResponse = false;

        public static Dialogue GetNextIdentityDialog(int currentIdentityId)
        {
            return surveyList.OrderBy(x => x.IndentityId).FirstOrDefault(x => x.IndentityId > currentIdentityId);
        }

        public static Dialogue GetPreviousIdentityDIalog(int currentIdentityId)
        {
            return surveyList.OrderBy(x => x.IndentityId).LastOrDefault(x => x.IndentityId < currentIdentityId);
        }

        // A survey is answered once its responses were sent: its questionnaire is then marked "Answered".
        public static bool CheckIfSurveyAnswered()
        {
            if (surveyList == null || surveyList.Count == 0)
                return false;

            var questionnaire = SQLClient.getInstance().GetItemFromDialogues(surveyList[0].ParentQuestionnaireId);
            return questionnaire != null && !string.IsNullOrEmpty(questionnaire.TextAnswer);
        }
    }
}
