/*
 * Numeric codes for program question kinds: free text or a choice action.
 */
using EventApp.Core.HelperClasses;

namespace EventApp.Core.Model
{
    public enum ProgramQuestionType
    {
        Text = 1,
        ChoiceAction = 2
    }
}
