// Part of the stand-in event platform server (see Program.cs): the data it holds, loaded from the seed file and
// changed by what the app posts, and the sessions it has issued; with a state file, all of it is kept between runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public class Session
    {
        public string Token;
        public int AccountId;
        public int AppId;
        public int EventId;
    }

    public class Store
    {
        public readonly JObject Data;
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public readonly Dictionary<string, byte[]> Media = new Dictionary<string, byte[]>();

        readonly string stateFile;

        public Store(string seedFile, string stateFile = null)
        {
            this.stateFile = stateFile;
            if (stateFile != null && File.Exists(stateFile))
            {
                var state = JObject.Parse(File.ReadAllText(stateFile));
                Data = (JObject)state["Data"];
                foreach (var session in state["Sessions"].ToObject<List<Session>>())
                    Sessions[session.Token] = session;
                return;
            }
            Data = JObject.Parse(File.ReadAllText(seedFile));
            // Items the app lists "modified since" carry the time they last changed; the seed's count from the start.
            var start = Now();
            foreach (var name in new[] { "Programs", "EvaluationQuestions", "CustomCategories", "Notifications", "Brands", "Participants" })
                foreach (var item in Items(name).Where(x => x["Modified"] == null))
                    item["Modified"] = start;
        }

        // Keeps the data and the sessions issued in the state file, when the server has one.
        public void Save()
        {
            if (stateFile != null)
                File.WriteAllText(stateFile, new JObject { ["Data"] = Data, ["Sessions"] = JArray.FromObject(Sessions.Values) }.ToString());
        }

        public static JObject J(object value)
        {
            return JObject.FromObject(value);
        }

        public static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public JArray List(string name)
        {
            if (!(Data[name] is JArray list))
                Data[name] = list = new JArray();
            return list;
        }

        public IEnumerable<JObject> Items(string name)
        {
            return List(name).OfType<JObject>();
        }

        public JObject Find(string name, int id)
        {
            return Items(name).FirstOrDefault(x => (int?)x["Id"] == id);
        }

        public JObject Add(string name, JObject item)
        {
            item["Id"] = Items(name).Select(x => (int?)x["Id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
            List(name).Add(item);
            return item;
        }

        // The items of an event that changed at or after the time the app last asked (all when it never asked).
        public JArray ModifiedSince(string name, int eventId, string since)
        {
            var from = ParseTime(since);
            return new JArray(Items(name).Where(x => (int?)x["EventId"] == eventId && ParseTime((string)x["Modified"]) >= from));
        }

        public static DateTime ParseTime(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time)
                ? time
                : DateTime.MinValue;
        }

        public Session SessionOf(string token)
        {
            return token != null && Sessions.TryGetValue(token, out var session) ? session : null;
        }

        public string NewSession(JObject account, int eventId)
        {
            var session = new Session { Token = Guid.NewGuid().ToString("N"), AccountId = (int)account["Id"], AppId = (int)account["AppId"], EventId = eventId };
            Sessions[session.Token] = session;
            return session.Token;
        }

        public JObject Account(Session session)
        {
            return session == null ? null : Find("Accounts", session.AccountId);
        }

        public JObject Event(Session session)
        {
            return session == null ? null : Find("Events", session.EventId);
        }

        public JObject AccountByName(int appId, string field, string name)
        {
            return Items("Accounts").FirstOrDefault(a => (int)a["AppId"] == appId && string.Equals((string)a[field], name, StringComparison.OrdinalIgnoreCase));
        }

        // The participant an account is in an event; joining an event makes the account a participant of it.
        public JObject Participant(Session session)
        {
            var account = Account(session);
            if (account == null || session.EventId == 0)
                return null;
            var participant = Items("Participants").FirstOrDefault(p => (int)p["EventId"] == session.EventId && (string)p["OwningUserId"] == (string)account["UserId"]);
            if (participant == null)
            {
                participant = Add("Participants", new JObject
                {
                    ["EventId"] = session.EventId,
                    ["OwningUserId"] = account["UserId"],
                    ["FirstName"] = account["FirstName"],
                    ["LastName"] = account["LastName"],
                    ["Email"] = account["Email"],
                    ["Interests"] = new JArray(),
                    ["Modified"] = Now(),
                });
            }
            return participant;
        }

        public int ParticipantId(Session session)
        {
            return (int?)Participant(session)?["Id"] ?? 0;
        }

        // A URL the app can load for something the server holds (its own address stands for "~").
        public static string Url(Req req, string path)
        {
            return string.IsNullOrEmpty(path) || !path.StartsWith("~/") ? path : req.ServerUrl + path.Substring(1);
        }

        // An item as the app reads it: stored "~/" URLs made whole.
        public static JToken Out(Req req, JToken item)
        {
            var copy = item.DeepClone();
            var values = copy is JContainer container ? container.DescendantsAndSelf() : new[] { copy };
            foreach (var value in values.OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v)?.StartsWith("~/") == true).ToList())
                value.Value = Url(req, (string)value);
            return copy;
        }
    }
}
