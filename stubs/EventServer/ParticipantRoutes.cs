// Part of the stand-in event platform server (see Program.cs): participants, their interests, profile, segments,
// check-in and web access, and the user-state service that keeps each participant's own state of an event (my
// program, notes, favourites, answers) under /userstate/.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class ParticipantRoutes
    {
        static readonly string[] profileFields = { "FirstName", "LastName", "Company", "Title", "Phone", "Email", "TwitterHandle", "FacebookProfileId",
            "LinkedInPublicProfileUrl", "Notes", "Instagram", "Website", "LinkedInToken", "LinkedInId" };
        static readonly string[] privateFields = { "Ticket", "KeyInformation", "CheckedIn", "SegmentResponses", "LinkedInToken" };

        public static void Map(Routes r)
        {
            var store = r.Store;

            r.Post("/Participant/Index", req =>
            {
                if (store.Event(req.Session) == null)
                    return new Reply { Status = 401 };
                var participants = new JArray(store.ModifiedSince("Participants", req.Session.EventId, req["modifiedSince"]).OfType<JObject>().Select(p => Public(req, p)));
                return new JObject { ["Participants"] = participants, ["DeletedParticipants"] = new JArray(), ["RequestTime"] = Store.Now() };
            });

            // The signed-in participant; before an event is entered, the account's own details.
            r.Post("/Participant/GetMyParticipantInfo", req =>
            {
                var account = store.Account(req.Session);
                if (account == null)
                    return null;
                var me = store.Participant(req.Session);
                var info = me == null
                    ? new JObject { ["Id"] = 0, ["OwningUserId"] = account["UserId"], ["FirstName"] = account["FirstName"], ["LastName"] = account["LastName"], ["Email"] = account["Email"] }
                    : (JObject)Store.Out(req, me);
                info["UserHash"] = account["UserHash"];
                info.Remove("Modified");
                return info;
            });

            r.Post("/Participant/UpdateMyParticipantInfo", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null || (bool?)store.Event(req.Session)["EnableUserEditedParticipant"] == false)
                    return Store.J(new { Success = false });
                foreach (var field in profileFields.Where(f => req[f] != null))
                    me[field] = req[field];
                if (req.Photo != null)
                {
                    var name = Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(req.PhotoName);
                    store.Media[name] = req.Photo;
                    me["PhotoUrl"] = me["IconUrl"] = "~/media/" + name;
                }
                me["Modified"] = Store.Now();
                EventRoutes.Grant(store, req.Session.EventId, (int)me["Id"], 1, "");
                return Store.J(new { Success = true });
            });

            r.Get("/media/{name}", req => store.Media.TryGetValue(req.RouteValues["name"], out var bytes)
                ? new Reply { Bytes = bytes, ContentType = "image/jpeg" }
                : new Reply { Status = 404 });

            r.Post("/Participant/ListAllInterests", req =>
            {
                var ev = store.Event(req.Session);
                return ev == null ? new Reply { Status = 401 } : (ev["Interests"] ?? new JArray());
            });

            r.Post("/Participant/SetParticipantInterests", req =>
            {
                var me = store.Participant(req.Session);
                var known = store.Event(req.Session)?["Interests"] as JArray ?? new JArray();
                var chosen = req.All("selectedInterests");
                if (me == null || req.Int("participantId") != (int)me["Id"] || !chosen.All(i => known.Any(k => (string)k == i)))
                    return Store.J(new { Success = false });
                me["Interests"] = new JArray(chosen.Distinct());
                me["Modified"] = Store.Now();
                return Store.J(new { Success = true });
            });

            r.Post("/Participant/GetMyEventExtraInformation", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return null;
                return new JObject { ["ParticipantId"] = me["Id"], ["ParticipantKeyInformationData"] = me["KeyInformation"] ?? new JArray() };
            });

            // Check-in: by the participant at the event (if the event allows it), or by the app's check-in page.
            r.Post("/Participant/SetParticpantApplicationInstanceSelfCheckInStatus", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null || (bool?)store.Event(req.Session)["EnableParticipantSelfCheckIn"] != true)
                    return Store.J(new { Success = false, IsAlreadyCheckIn = false });
                var already = (bool?)me["CheckedIn"] == true;
                me["CheckedIn"] = true;
                return Store.J(new { Success = true, IsAlreadyCheckIn = already });
            });
            r.Post("/Participant/SetCheckInStatus", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null || !bool.TryParse(req.Value("CheckedIn"), out var checkedIn))
                    return Store.J(new { Success = false });
                me["CheckedIn"] = checkedIn;
                return Store.J(new { Success = true });
            });
            r.Post("/Participant/CheckedInStatus", req =>
            {
                var me = store.Participant(req.Session);
                return me == null ? new Reply { Status = 401 } : Store.J(new { Success = (bool?)me["CheckedIn"] == true });
            });

            // Segments: the app's questions to each account, answered once.
            r.Post("/Participant/ParticipantSegmentQuestions", req =>
            {
                var account = store.Account(req.Session);
                if (account == null)
                    return new Reply { Status = 401 };
                var segment = (JObject)(store.Items("Segments").FirstOrDefault(s => (int)s["AppId"] == req.Session.AppId) ?? new JObject { ["Segments"] = new JArray() }).DeepClone();
                var answers = account["SegmentResponses"] as JArray ?? new JArray();
                foreach (var question in (segment["Segments"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    var answer = answers.FirstOrDefault(a => (int)a["Id"] == (int)question["Id"])?["Value"];
                    if (answer != null && (string)question["Type"] == "FreeText")
                        question["Value"] = answer;
                    else if (answer != null)
                        question["SelectedChoice"] = answer;
                }
                segment.Remove("AppId");
                return segment;
            });
            r.Post("/Participant/SegmentCompleted", req =>
            {
                var account = store.Account(req.Session);
                if (account == null)
                    return new Reply { Status = 401 };
                var questions = store.Items("Segments").Where(s => (int)s["AppId"] == req.Session.AppId).SelectMany(s => s["Segments"] as JArray ?? new JArray());
                var answers = account["SegmentResponses"] as JArray ?? new JArray();
                return Store.J(new { Completed = questions.All(q => answers.Any(a => (int)a["Id"] == (int)q["Id"])) });
            });
            r.Post("/Participant/SegmentResponse", req =>
            {
                var account = store.Account(req.Session);
                if (account == null || !(req.Json is JArray responses))
                    return Store.J(new { Success = false });
                var answers = account["SegmentResponses"] as JArray ?? new JArray();
                foreach (var response in responses.OfType<JObject>())
                {
                    var id = EventRoutes.Number(response, "Id");
                    foreach (var old in answers.Where(a => (int)a["Id"] == id).ToList())
                        old.Remove();
                    answers.Add(new JObject { ["Id"] = id, ["Value"] = EventRoutes.Text(response, "Value") });
                }
                account["SegmentResponses"] = answers;
                return Store.J(new { Success = true });
            });

            // Web access: the participant's phone scans the code a web page shows (one of WebAccess), granting that page its session.
            r.Post("/WebAccess/PushWebAccessAuthTokenWithGUIDFromMobile", req =>
            {
                var guid = req.Value("GUID") ?? req["guid"];
                var page = store.Items("WebAccess").FirstOrDefault(w => (string)w["GUID"] == guid);
                if (store.Account(req.Session) == null || page == null)
                    return new JValue("false");
                page["Auth"] = req.Session.Token;
                page["Module"] = req.Value("WebAccessModule");
                page["EntityId"] = req.Value("EntityId");
                return new JValue("true");
            });

            // The user-state service: the participant's state of an event, as the app last posted it.
            r.Get("/userstate/api/EventUserState", req => UserState(store, req, null));
            r.Post("/userstate/api/EventUserState", req => UserState(store, req, req.Json as JObject));
        }

        static JObject Public(Req req, JObject participant)
        {
            var result = (JObject)Store.Out(req, participant);
            foreach (var field in privateFields)
                result.Remove(field);
            result["ModifiedUtc"] = participant["Modified"];
            result.Remove("Modified");
            return result;
        }

        // Answers { EventUserStateObject, IsUpdated (newer than the "lastModified" the app has), PollingTime }.
        static object UserState(Store store, Req req, JObject posted)
        {
            var account = store.Account(req.Session);
            var eventId = req.Int("eventId");
            if (account == null || store.Find("Events", eventId) == null)
                return new Reply { Status = 401 };
            var states = store.List("UserStates");
            var state = states.OfType<JObject>().FirstOrDefault(s => (string)s["UserId"] == (string)account["UserId"] && (int)s["EventId"] == eventId);
            if (posted != null)
            {
                state?.Remove();
                state = new JObject { ["UserId"] = account["UserId"], ["EventId"] = eventId, ["State"] = posted };
                posted["Id"] = string.IsNullOrEmpty((string)posted["Id"]) ? Guid.NewGuid().ToString() : posted["Id"];
                posted["LastModified"] = DateTime.UtcNow;
                states.Add(state);
            }
            var current = state?["State"] ?? new JObject { ["Id"] = string.Empty };
            var updated = state != null && (posted != null || (DateTime)current["LastModified"] > Store.ParseTime(req["lastModified"]));
            return new JObject { ["EventUserStateObject"] = current, ["IsUpdated"] = updated, ["PollingTime"] = 60 };
        }
    }
}
