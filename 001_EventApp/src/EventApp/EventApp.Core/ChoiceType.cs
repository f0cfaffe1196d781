/*
 * Enumerates two answer kinds: single choice (0) and free text (1).
 */
namespace EventApp
{
    public enum ChoiceType
    {
        SingleChoice = 0,
        FreeText = 1
    }
}
