/*
 * A pinned folder stored in SQLite and built from a JSON object. Id is the primary key and has no
 * AutoIncrement, so it comes from the JSON.
 */
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace EventApp.Models
{
    public class PinnedFolder
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }

        public static PinnedFolder ParseFromJson(JObject jObj)
        {
            // A missing field gives 0 or an empty string. An Id that is present but not numeric,
            // such as "x", makes Convert throw FormatException, which is not caught here.
            return new PinnedFolder
            {
                Id = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0,
                Name = jObj["Name"] != null ? jObj["Name"].ToString() : string.Empty,
                Icon = jObj["Icon"] != null ? jObj["Icon"].ToString() : string.Empty
            };
        }
    }
}
