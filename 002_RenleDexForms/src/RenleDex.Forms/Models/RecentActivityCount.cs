using System;
using SQLite;

namespace RenleDex.Forms.Models
{
    /// <summary>
    /// The feed interactions seen so far: the newest one's id, so that only newer ones count as new.
    /// </summary>
    public class RecentActivityCount
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int Count { get; set; }
        public bool IsRead { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
