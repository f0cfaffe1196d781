using System.Collections.Generic;
using SQLite;

namespace EventApp.Core.Model
{
    public class DialogueResponse
    {
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
        public int CorrectQuestionCount { get; set; }
    }

    public class RankingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemRank { get; set; }
    }

    public class RankingDialougeResponseRoot
    {
        public int notificationId { get; set; }
        public List<RankingDialougeResponse> rankingDialougeResponses { get; set; }
    }

    public class ScalingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemValue { get; set; }
    }

    public class ScalingDialougeResponseRoot
    {
        public int notificationId { get; set; }
        public List<ScalingDialougeResponse> scalingDialougeResponses { get; set; }
    }

    public class SurveyResponseList
    {
        public int questionnaireId { get; set; }
        public List<SurveyDialogueModel> questionnaireResponse { get; set; } = new List<SurveyDialogueModel>();
    }

    public class SurveyDialogueModel
    {
        public int NotificationId { get; set; }
        public List<int> OptionIds { get; set; }
        public string TextFeedback { get; set; }
        public List<RankingDialougeResponse> RankingDialougeResponses { get; set; }
        public List<ScalingDialougeResponse> ScalingDialougeResponses { get; set; }

        public SurveyDialogueModel(int notificationId, List<int> optionIds, string text)
        {
            NotificationId = notificationId;
            OptionIds = optionIds;
            TextFeedback = text;
        }

        public SurveyDialogueModel(int notificationId, List<RankingDialougeResponse> rankingDialougeResponses)
        {
            NotificationId = notificationId;
            RankingDialougeResponses = rankingDialougeResponses;
        }

        public SurveyDialogueModel(int notificationId, List<ScalingDialougeResponse> scalingDialougeResponses)
        {
            NotificationId = notificationId;
            ScalingDialougeResponses = scalingDialougeResponses;
        }
    }

    public class ProgramQuestionResponse
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ProgramId { get; set; }
        public int ProgramQuestionId { get; set; }
        public int OptionId { get; set; }
        [Ignore]
        public List<int> OptionIds { get; set; }
        public string Text { get; set; }
    }

    public class ProgramEvaluationResponse
    {
        public int programId { get; set; }
        public List<ProgramEvaluationsDto> programEvaluationsDtos { get; set; }
    }

    public class ProgramEvaluationsDto
    {
        public int evaluationQuestionId { get; set; }
        public string answer { get; set; }

        public ProgramEvaluationsDto(int evaluationQuestionId, string answer)
        {
            this.evaluationQuestionId = evaluationQuestionId;
            this.answer = answer;
        }
    }
}
