using System.Collections.Generic;
using EventApp.Core.Model;

namespace EventApp.Core.HelperClasses
{
    // The participant questions of a program, in the order the program lists their ids (PQIDs, "12,15,3").
    public class ProgramQuestionsHelper
    {
        private static ProgramQuestionsHelper instance;

        public static ProgramQuestionsHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new ProgramQuestionsHelper();

                return instance;
            }
        }

        public List<ProgramQuestion> GetProgramQuestionsForProgram(string programQuestionIds, int eventId)
        {
            var programQuestions = new List<ProgramQuestion>();
            if (string.IsNullOrWhiteSpace(programQuestionIds))
                return programQuestions;

            foreach (var idText in programQuestionIds.Split(','))
            {
                int id;
                if (!int.TryParse(idText.Trim(), out id))
                    continue;

                var programQuestion = SQLClient.getInstance().GetProgramQuestion(eventId, id);
                if (programQuestion != null)
                    programQuestions.Add(programQuestion);
            }
            return programQuestions;
        }
    }
}
