/*
 * Numeric codes for the actions a gamification rule can refer to, from profile updates and feed
 * posts to surveys, notes and quizzes, numbered 1 to 12.
 */
namespace EventApp.Core.Model
{
    public enum GamificationRule
    {
        UpdateParticipantProfile = 1,
        AddProfilePicture = 2,
        CompleteParticipantProfile = 3,
        AnswerDialogue = 4,
        AnswerSurvey = 5,
        PostingFeedTextonly = 6,
        PostingFeedWithImage = 7,
        AnswerEvaluationQuestion = 8,
        WelcomePoints = 9,
        BannerAdClick = 10,
        AddNotes = 11,
        QuizCompetition = 12
    }
}
