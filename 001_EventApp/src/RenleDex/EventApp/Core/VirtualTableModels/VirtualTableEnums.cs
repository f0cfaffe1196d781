/*
 * Defines two enums with explicit values: table kinds numbered 0 to 4 and dialogue kinds numbered
 * 1 to 4.
 */
namespace EventApp.Core.VirtualTableModels
{
    public enum VTType
    {
        Program = 0,
        Information = 1,
        Participant = 2,
        Dialogue = 3,
        MyInformation =4
    }

    public enum DialogueType
    {
        ChoiceAction = 1,
        TextAction = 2,
        NoAction = 3,
        CorrectAnswerChoice = 4
    }
}
