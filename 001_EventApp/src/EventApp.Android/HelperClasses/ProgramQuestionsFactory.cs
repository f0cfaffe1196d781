using AndroidX.Fragment.App;
using EventApp.Core.Model;

namespace EventApp.HelperClasses
{
    // The screen of a program's participant question, by its kind: a choice among its options, or a text answer.
    public class ProgramQuestionsFactory
    {
        private readonly FragmentActivity activity;

        public ProgramQuestionsFactory(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public Fragment GetProgramQuestionsFragment(ProgramQuestion programQuestion, int programId)
        {
            if (programQuestion.Type == ProgramQuestionType.ChoiceAction)
                return new ProgramQuestionsSingleChoiceFragment(programQuestion, programId);

            return new ProgramQuestionsTextActionFragment(programQuestion, programId);
        }
    }
}
