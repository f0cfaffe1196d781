/*
 * Plain data holder pairing a key string with information text, plus two integer ids.
 */
namespace EventApp
{
    public class MyInformationBaseClass
    {
        /// <summary>
        /// Leaves both strings null and both integers zero until set.
        /// </summary>
        public MyInformationBaseClass()
        {

        }

        public int Id { get; set; }
        public int participantId { get; set; }

        public string KeyValue { get; set; }
        public string KeyInformation { get; set; }
    }
}
