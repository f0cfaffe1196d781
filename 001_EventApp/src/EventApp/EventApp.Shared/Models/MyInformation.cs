/*
 * A SQLite row that holds one key/value pair for a participant. Id is assigned by SQLite on
 * insert.
 */
using SQLite;

namespace EventApp.Models
{
    public class MyInformation
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int participantId { get; set; }

        public string KeyValue { get; set; }

        public string KeyInformation { get; set; }


        public MyInformation(int participantId, string KeyValue, string KeyInformation)
        {
            this.participantId = participantId;
            this.KeyValue = KeyValue;
            this.KeyInformation = KeyInformation;
        }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to create objects when it reads rows.
        /// </summary>
        public MyInformation()
        {
        }
    }
}
