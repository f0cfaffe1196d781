using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Core.Model
{
    public class ProgramQuestion
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string QuestionTitle { get; set; }
        public ProgramQuestionType Type { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ProgramQuestionOption> ProgramQuestionOptions { get; set; }
    }

    public class ProgramQuestionOption
    {
        [PrimaryKey]
        public int Id { get; set; }
        [ForeignKey(typeof(ProgramQuestion))]
        public int ProgramQuestionId { get; set; }
        public string OptionName { get; set; }
        public int SortOrder { get; set; }
    }
}
