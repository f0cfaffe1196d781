using System.Collections.Generic;
using EventApp.Core.Model;

namespace UserStateManagement.Standard.Model
{
    // What the user-state service answers: the stored state, whether it changed since the date the device sent,
    // and how often it may be asked again.
    public class EventUserStateResponse
    {
        public EventUserStateActivityExtension EventUserStateObject { get; set; }
        public bool IsUpdated { get; set; }
        public int PollingTime { get; set; }
    }

    // The user's state of one event.
    public class EventUserStateActivityExtension
    {
        public string Id { get; set; }
        public string LastModified { get; set; }
        public List<MyProgram> MyPrograms { get; set; }
        public List<RespondedEvaluation> RespondedEvaluations { get; set; }
        public List<ProgramQuestionResponse> ProgramQuestionResponses { get; set; }
        public List<DialogueResponse> DialogueResponses { get; set; }
        public List<SurveyResponse> SurveyResponses { get; set; }
        public List<FavouriteParticipant> FavouriteParticipants { get; set; }
        public List<ParticipantNote> ParticipantNotes { get; set; }
    }

    public class MyProgram
    {
        public int Id { get; set; }

        public MyProgram(int id)
        {
            Id = id;
        }
    }

    public class RespondedEvaluation
    {
        public int Id { get; set; }
        public int ProgramId { get; set; }
        public string Answer { get; set; }
    }

    public class ProgramQuestionResponse
    {
        public int id { get; set; }
        public int ProgramId { get; set; }
        public int ProgramQuestionId { get; set; }
        public int OptionId { get; set; }
        public List<int> OptionIds { get; set; }
        public string Text { get; set; }
    }

    public class DialogueResponse
    {
        public int Id { get; set; }
        public List<int> OptionIds { get; set; }
        public string Text { get; set; }
        public List<RankingDialougeResponse> RankingDialougeResponses { get; set; }
        public List<ScalingDialougeResponse> ScalingDialougeResponses { get; set; }
    }

    public class SurveyResponse
    {
        public int Id { get; set; }
        public List<DialogueResponse> QuestionnaireResponse { get; set; }
    }

    public class FavouriteParticipant
    {
        public int Id { get; set; }

        public FavouriteParticipant(int id)
        {
            Id = id;
        }
    }

    public class ParticipantNote
    {
        public int Id { get; set; }
        public string Note { get; set; }

        public ParticipantNote(int id, string note)
        {
            Id = id;
            Note = note;
        }
    }
}
