/*
 * Plain get/set data for a web access call; every property stays unset until assigned.
 */
namespace RenleDex.Forms.Models
{
    public class WebAccessModel
    {
        public string GUID
        {
            get;
            set;
        }

        public string WebAccessModule
        {
            get;
            set;
        }

        public int EventId
        {
            get;
            set;
        }

        public string EventCode
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a missing entity differs from id zero.
        /// </summary>
        public int? EntityId
        {
            get;
            set;
        }
    }
}
