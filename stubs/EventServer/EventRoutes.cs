// Part of the stand-in event platform server (see Program.cs): the events (application instances) and what they hold:
// programs with their questions and evaluations, information categories, news, image gallery, dialogues
// (notifications) and brands with the answers given to them, gamification, and analytics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class EventRoutes
    {
        public static void Map(Routes r)
        {
            var store = r.Store;

            r.Post("/MobileAuth/ListApplicationInstances", req =>
            {
                var account = store.Account(req.Session);
                if (account == null)
                    return new Reply { Status = 401 };
                var joined = store.Items("Participants").Where(p => (string)p["OwningUserId"] == (string)account["UserId"]).Select(p => (int)p["EventId"]).ToList();
                var events = store.Items("Events").Where(e => (int)e["AppId"] == req.Session.AppId && ((bool?)e["RequiresApplicationCode"] != true || joined.Contains((int)e["Id"])));
                return new JArray(events.OrderBy(e => (int?)e["SortOrder"] ?? 0).Select(e => EventOut(req, e)));
            });

            r.Post("/MobileAuth/GetEventByEventCode", req =>
            {
                if (store.Account(req.Session) == null)
                    return new Reply { Status = 401 };
                var ev = store.Items("Events").FirstOrDefault(e => (int)e["AppId"] == req.Session.AppId && string.Equals((string)e["EventCode"], req["eventCode"]?.Trim(), StringComparison.OrdinalIgnoreCase));
                return ev == null ? null : EventOut(req, ev);
            });

            // Entering an event: a session for it, and the account becomes its participant.
            r.Post("/MobileAuth/ChangeEventWithDeviceType", req =>
            {
                var account = store.Account(req.Session);
                var ev = store.Find("Events", req.Int("applicationInstanceId"));
                if (account == null)
                    return Store.J(new { Valid = false, ErrorMessage = "Auth_InvalidCredentials" });
                if (ev == null || (int)ev["AppId"] != req.Session.AppId || (bool?)ev["IsDeleted"] == true)
                    return Store.J(new { Valid = false, ErrorMessage = "Auth_InvalidInstance" });
                var joined = store.Items("Participants").Any(p => (int)p["EventId"] == (int)ev["Id"] && (string)p["OwningUserId"] == (string)account["UserId"]);
                if ((bool?)ev["RequiresApplicationCode"] == true && !joined && !string.Equals((string)ev["EventCode"], req["code"]?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return Store.J(new { Valid = false, ErrorMessage = "Auth_InvalidAppCode" });
                var token = store.NewSession(account, (int)ev["Id"]);
                var me = store.Participant(store.SessionOf(token));
                // the event's welcome points (rule 9) are given as its participant first enters it: the app books them as given
                Grant(store, (int)ev["Id"], (int)me["Id"], 9, "");
                return Store.J(new { Valid = true, SessionIdentifier = token });
            });

            r.Post("/Application/GetCurrentInstanceInformation", req =>
            {
                var ev = store.Event(req.Session);
                return ev == null ? null : EventOut(req, ev);
            });

            r.Post("/Application/MyTicketInformation", req =>
            {
                var participant = store.Participant(req.Session);
                if (participant == null)
                    return new Reply { Status = 401 };
                return Store.Out(req, participant["Ticket"] ?? Store.J(new { TicketCode = string.Empty, TicketUrl = string.Empty }));
            });

            // Programs, with their evaluation questions, tags, tracks and participant questions.
            r.Post("/Program/ListProgram", req =>
            {
                var ev = store.Event(req.Session);
                if (ev == null)
                    return new Reply { Status = 401 };
                var eventId = (int)ev["Id"];
                return new JObject
                {
                    ["ProgramItems"] = Out(req, store.ModifiedSince("Programs", eventId, req["modifiedSince"])),
                    ["DeletedPrograms"] = new JArray(),
                    ["EvaluationQuestions"] = Out(req, store.ModifiedSince("EvaluationQuestions", eventId, req["modifiedSince"])),
                    ["DeletedEvaluationQuestions"] = new JArray(),
                    ["Tags"] = Out(req, OfEvent(store, "Tags", eventId)),
                    ["TrackInformations"] = Out(req, OfEvent(store, "TrackInformations", eventId)),
                    ["DeletedTrackInformations"] = new JArray(),
                    ["ParticipantQuestions"] = Out(req, OfEvent(store, "ParticipantQuestions", eventId)),
                    ["RequestTime"] = Store.Now(),
                };
            });

            r.Post("/Program/PostEvaluationQuestionAnswer", req =>
            {
                var question = store.Find("EvaluationQuestions", req.Int("evaluationQuestionId"));
                var participantId = store.ParticipantId(req.Session);
                if (participantId == 0 || question == null || store.Find("Programs", req.Int("programId")) == null)
                    return Store.J(new { Success = false });
                Answer(store, "Evaluation", participantId, (int)question["Id"], new JObject { ["ProgramId"] = req.Int("programId"), ["Text"] = req["answer"] });
                return Store.J(new { Success = true });
            });

            r.Post("/Program/PostEvaluationQuestionResponse", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var programId = Number(req.Json, "programId");
                if (participantId == 0 || store.Find("Programs", programId) == null)
                    return Store.J(new { Success = false });
                foreach (var answer in Array(req.Json, "programEvaluationsDtos").OfType<JObject>())
                {
                    var questionId = Number(answer, "EvaluationQuestionId", "QuestionId", "EQID", "Id");
                    if (store.Find("EvaluationQuestions", questionId) != null)
                        Answer(store, "Evaluation", participantId, questionId, new JObject { ["ProgramId"] = programId, ["Text"] = Text(answer, "Answer", "Value", "Text") });
                }
                return Store.J(new { Success = true });
            });

            // Answers to a program's participant questions (choice or text).
            foreach (var route in new[] { "/Program/PostOptionFeedback", "/Program/PostTextFeedback" })
            {
                r.Post(route, req =>
                {
                    var participantId = store.ParticipantId(req.Session);
                    var questionId = Number(req.Json, "ProgramQuestionId");
                    var question = store.Find("ParticipantQuestions", questionId);
                    if (participantId == 0 || question == null)
                        return Store.J(new { ErrorOccured = true, ErrorMessage = "Unknown question." });
                    var optionIds = new JArray(Array(req.Json, "OptionIds").Select(o => (int)o));
                    if (optionIds.Count == 0 && Number(req.Json, "OptionId") != 0)
                        optionIds.Add(Number(req.Json, "OptionId"));
                    Answer(store, "ProgramQuestion", participantId, questionId, new JObject { ["ProgramId"] = Number(req.Json, "ProgramId"), ["OptionIds"] = optionIds, ["Text"] = Text(req.Json, "Text") });
                    return Store.J(new { ErrorOccured = false });
                });
            }

            r.Post("/CustomCategory/ListCustomCategories", req =>
            {
                var ev = store.Event(req.Session);
                if (ev == null)
                    return new Reply { Status = 401 };
                var items = Out(req, store.ModifiedSince("CustomCategories", (int)ev["Id"], req["modifiedSince"]));
                foreach (var item in items.OfType<JObject>())
                    item["CategoryFolder"] = item["CategoryFolder"] ?? string.Empty;
                return new JObject { ["CustomCategoryItems"] = items, ["DeletedCustomCategories"] = new JArray(), ["RequestTime"] = Store.Now() };
            });

            r.Post("/News/Index", req =>
            {
                var ev = store.Event(req.Session);
                if (ev == null)
                    return new Reply { Status = 401 };
                var feeds = Out(req, OfEvent(store, "NewsFeeds", (int)ev["Id"]));
                foreach (var feed in feeds.OfType<JObject>())
                    feed.Remove("Items");
                return new JObject { ["NewsFeeds"] = feeds, ["RequestTime"] = Store.Now() };
            });

            // The RSS document of a news feed whose source is this server.
            r.Get("/News/Rss/{id}", req =>
            {
                var feed = store.Find("NewsFeeds", int.Parse(req.RouteValues["id"]));
                if (feed == null)
                    return new Reply { Status = 404 };
                var channel = new XElement("channel", new XElement("title", (string)feed["Name"]));
                foreach (var item in (feed["Items"] as JArray ?? new JArray()).OfType<JObject>())
                    channel.Add(new XElement("item", new XElement("title", (string)item["Title"]), new XElement("link", Store.Url(req, (string)item["Link"])),
                        new XElement("description", (string)item["Description"]), new XElement("guid", (string)item["Guid"]), new XElement("pubDate", (string)item["PubDate"])));
                return new Reply { Body = new XDocument(new XElement("rss", new XAttribute("version", "2.0"), channel)).ToString(), ContentType = "application/rss+xml" };
            });

            r.Post("/ImageGallery/ListImagesJson", req =>
            {
                var ev = store.Event(req.Session);
                return ev == null ? new Reply { Status = 401 } : Out(req, OfEvent(store, "Images", (int)ev["Id"]));
            });
            r.Get("/ImageGallery/ListImages", req =>
            {
                var ev = store.Event(req.Session);
                if (ev == null)
                    return new Reply { Status = 401 };
                var html = new StringBuilder("<html><body>");
                foreach (var image in OfEvent(store, "Images", (int)ev["Id"]))
                    html.Append("<a href=\"" + Store.Url(req, (string)image["FullUrl"]) + "\"><img src=\"" + Store.Url(req, (string)image["ThumbUrl"]) + "\" alt=\"" + WebUtility.HtmlEncode((string)image["Caption"]) + "\"/></a>");
                return Reply.Html(html.Append("</body></html>").ToString());
            });

            // Dialogues: the event's notifications with their options, and the answers participants give.
            r.Post("/Notification/ListAllNotifications", req =>
            {
                var ev = store.Event(req.Session);
                if (ev == null)
                    return new Reply { Status = 401 };
                return new JObject
                {
                    ["Notifications"] = Out(req, store.ModifiedSince("Notifications", (int)ev["Id"], req["createdSince"])),
                    ["DeletedNotifications"] = new JArray(),
                    ["RequestTime"] = Store.Now(),
                };
            });

            r.Post("/Notification/PostOptionFeedback", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var notification = Notification(store, req.Int("notificationId"));
                var optionIds = req.All("optionIds").Select(int.Parse).ToList();
                if (participantId == 0 || notification == null || !optionIds.All(id => Options(notification).Any(o => (int)o["Id"] == id)))
                    return Store.J(new { ErrorOccured = true });
                Answer(store, "Notification", participantId, req.Int("notificationId"), new JObject { ["OptionIds"] = new JArray(optionIds) });
                Grant(store, req.Session.EventId, participantId, 4, req["notificationId"]);
                return Store.J(new { ErrorOccured = false });
            });

            r.Post("/Notification/PostPickCorrectAnswerOptionFeedback", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var notification = Notification(store, req.Int("notificationId"));
                var optionIds = (req["optionIds"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                if (participantId == 0 || notification == null)
                    return Store.J(new { ErrorOccured = true });
                Answer(store, "Notification", participantId, req.Int("notificationId"), new JObject { ["OptionIds"] = new JArray(optionIds) });
                return Store.J(new { ErrorOccured = false, CorrectQuestionCount = IsCorrect(notification, optionIds) ? 1 : 0 });
            });

            r.Post("/Notification/PostTextFeedback", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var notification = Notification(store, req.Int("notificationId"));
                if (participantId == 0 || notification == null || string.IsNullOrWhiteSpace(req["text"]))
                    return Store.J(new { ErrorOccured = true });
                Answer(store, "Notification", participantId, req.Int("notificationId"), new JObject { ["Text"] = req["text"] }, (string)notification["NotificationType"] == "TextMultipleAnswersOption");
                Grant(store, req.Session.EventId, participantId, 4, req["notificationId"]);
                return Store.J(new { ErrorOccured = false });
            });

            r.Post("/Notification/PostRankingFeedback", req => PostValues(store, req, "rankingDialougeResponses", "NotificationItemRank"));
            r.Post("/Notification/PostScalingDialogueFeedback", req => PostValues(store, req, "scalingDialougeResponses", "NotificationItemValue"));

            // A questionnaire's answers, one per sub-question; correct choices are counted.
            r.Post("/Notification/PostQuestionnaireResponse", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var questionnaire = Notification(store, Number(req.Json, "questionnaireId"));
                if (participantId == 0 || questionnaire == null)
                    return Store.J(new { ErrorOccured = true, CorrectQuestionCount = 0 });
                var correct = 0;
                foreach (var item in Array(req.Json, "questionnaireResponse").OfType<JObject>())
                {
                    var notificationId = Number(item, "NotificationId", "notificationId", "Id");
                    var notification = Notification(store, notificationId);
                    if (notification == null)
                        continue;
                    var optionIds = Array(item, "OptionIds");
                    var values = Values(Array(item, "RankingDialougeResponses"), "NotificationItemRank");
                    values.Merge(Values(Array(item, "ScalingDialougeResponses"), "NotificationItemValue"));
                    var answer = new JObject { ["OptionIds"] = optionIds, ["Values"] = values, ["Text"] = Text(item, "TextFeedback") };
                    if (optionIds.Count > 0 && IsCorrect(notification, optionIds.Select(v => (int)v).ToList()))
                        correct++;
                    Answer(store, "Notification", participantId, notificationId, answer);
                }
                return Store.J(new { ErrorOccured = false, CorrectQuestionCount = correct });
            });

            r.Get("/Notification/ViewResponses", req => ViewResponses(store, req, "Notification", Notification(store, req.Int("Id")), false));
            r.Get("/Notification/ViewMyResponses", req => ViewResponses(store, req, "Notification", Notification(store, req.Int("Id")), true));

            // Brands and the feedback participants give them.
            r.Post("/Brand/ListBrand", req =>
            {
                var ev = store.Event(req.Session);
                if (store.Account(req.Session) == null)
                    return new Reply { Status = 401 };
                return new JObject { ["Brands"] = ev == null ? new JArray() : Out(req, store.ModifiedSince("Brands", (int)ev["Id"], req["modifiedSince"])), ["DeletedBrands"] = new JArray(), ["RequestTime"] = Store.Now() };
            });

            r.Post("/Brand/PostOptionFeedback", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var brand = store.Find("Brands", req.Int("brandId"));
                var optionIds = req.All("optionIds").Select(int.Parse).ToList();
                var options = brand?["BrandOptions"] as JArray ?? new JArray();
                if (participantId == 0 || brand == null || optionIds.Count == 0 || !optionIds.All(id => options.Any(o => (int)o["Id"] == id))
                    || (optionIds.Count > 1 && (bool?)brand["EnableToSelectMultipleOptions"] != true))
                    return Store.J(new { ErrorOccured = true });
                Answer(store, "Brand", participantId, (int)brand["Id"], new JObject { ["OptionIds"] = new JArray(optionIds) });
                return Store.J(new { ErrorOccured = false });
            });

            r.Post("/Brand/PostTextFeedback", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                var brand = store.Find("Brands", req.Int("brandId"));
                if (participantId == 0 || brand == null || string.IsNullOrWhiteSpace(req["text"]))
                    return Store.J(new { ErrorOccured = true });
                Answer(store, "Brand", participantId, (int)brand["Id"], new JObject { ["Text"] = req["text"] });
                return Store.J(new { ErrorOccured = false });
            });

            r.Get("/Brand/ViewResponses", req => ViewResponses(store, req, "Brand", store.Find("Brands", req.Int("brandId")), false));
            r.Get("/Brand/ViewMyResponses", req => ViewResponses(store, req, "Brand", store.Find("Brands", req.Int("brandId")), true));

            // Gamification: the event's rules, points earned by them, and the ranking.
            r.Get("/Gamification/GetAllGamificationRulesForEvent", req =>
            {
                var ev = store.Event(req.Session);
                return ev == null ? new Reply { Status = 401 } : Out(req, OfEvent(store, "GamificationRules", (int)ev["Id"]));
            });

            r.Post("/Gamification/SubmitRule", req =>
            {
                var participantId = store.ParticipantId(req.Session);
                return Store.J(new { Success = participantId != 0 && Grant(store, req.Session.EventId, participantId, Number(req.Json, "RuleId"), Text(req.Json, "ItemId")) });
            });

            r.Get("/Gamification/GetTopParticipantRanksinEvent", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return new Reply { Status = 401 };
                var points = store.Items("Points").Where(p => (int)p["EventId"] == req.Session.EventId).ToList();
                // in rank order, equal points sharing a rank; the rows carry no id of their own (the app numbers them as it stores them)
                var totals = points.GroupBy(p => (int)p["ParticipantId"]).Select(g => new { Id = g.Key, Points = g.Sum(p => (int)p["Points"]) }).OrderByDescending(x => x.Points).ToList();
                var ranked = totals.Select(x => Ranked(req, store.Find("Participants", x.Id), x.Points, totals.Count(y => y.Points > x.Points) + 1)).ToList();
                var myRank = new JObject
                {
                    ["EventId"] = req.Session.EventId,
                    ["MyRank"] = (int?)ranked.FirstOrDefault(x => (int)x["ParticipantId"] == (int)me["Id"])?["Rank"] ?? 0,
                    ["ParticipantGamificationPoints"] = new JArray(points.Where(p => (int)p["ParticipantId"] == (int)me["Id"]).Select(p => p.DeepClone())),
                };
                return new JObject { ["EventId"] = req.Session.EventId, ["LeaderboardParticipants"] = new JArray(ranked.Take(10)), ["MyRank"] = myRank };
            });

            r.Post("/Analytics/ReportAdvertisementClick", req =>
            {
                var advertisement = store.Items("Events").SelectMany(e => e["Advertisements"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(a => (int)a["Id"] == req.Int("id"));
                if (store.Account(req.Session) == null || advertisement == null)
                    return Store.J(new { Success = false });
                advertisement["Clicks"] = ((int?)advertisement["Clicks"] ?? 0) + 1;
                return Store.J(new { Success = true });
            });

            r.Post("/Analytics/ReportUsageData", req =>
            {
                foreach (var usage in (req.Json as JArray ?? new JArray()).OfType<JObject>())
                    store.List("UsageData").Add(usage);
                return Store.J(new { Success = true });
            });
        }

        static JToken EventOut(Req req, JObject ev)
        {
            var result = (JObject)Store.Out(req, ev);
            result["IsCurrent"] = req.Session?.EventId == (int)ev["Id"];
            result["Advertisements"] = result["Advertisements"] ?? new JArray();
            result["PinnedFolders"] = result["PinnedFolders"] ?? new JArray();
            result["LiveStreamingDto"] = result["LiveStreamingDto"] ?? new JObject();
            result.Remove("Interests");
            return result;
        }

        static IEnumerable<JObject> OfEvent(Store store, string name, int eventId)
        {
            return store.Items(name).Where(x => (int?)x["EventId"] == eventId);
        }

        static JArray Out(Req req, IEnumerable<JToken> items)
        {
            return new JArray(items.Select(x => Store.Out(req, x)));
        }

        static JObject Notification(Store store, int id)
        {
            return store.Items("Notifications").SelectMany(n => new[] { n }.Concat((n["QuestionSubNotifications"] as JArray ?? new JArray()).OfType<JObject>()))
                .FirstOrDefault(n => (int)n["Id"] == id);
        }

        static IEnumerable<JObject> Options(JObject item)
        {
            return (item["NotificationOptions"] ?? item["BrandOptions"]) is JArray options ? options.OfType<JObject>() : Enumerable.Empty<JObject>();
        }

        static bool IsCorrect(JObject notification, List<int> optionIds)
        {
            var correct = Options(notification).Where(o => (bool?)o["IsCorrect"] == true).Select(o => (int)o["Id"]).OrderBy(x => x);
            return correct.Any() && correct.SequenceEqual(optionIds.OrderBy(x => x));
        }

        // A participant's answer to an item; a new answer replaces the old one, unless the item keeps each answer.
        static void Answer(Store store, string kind, int participantId, int itemId, JObject answer, bool keepsEach = false)
        {
            foreach (var old in store.Items("Responses").Where(x => !keepsEach && (string)x["Kind"] == kind && (int)x["ParticipantId"] == participantId && (int)x["ItemId"] == itemId).ToList())
                old.Remove();
            answer["Kind"] = kind;
            answer["ParticipantId"] = participantId;
            answer["ItemId"] = itemId;
            answer["Created"] = Store.Now();
            store.List("Responses").Add(answer);
        }

        static JObject PostValues(Store store, Req req, string listName, string valueName)
        {
            var participantId = store.ParticipantId(req.Session);
            var notification = Notification(store, Number(req.Json, "notificationId"));
            var values = Array(req.Json, listName).OfType<JObject>().ToList();
            if (participantId == 0 || notification == null || values.Count == 0 || !values.All(v => Options(notification).Any(o => (int)o["Id"] == Number(v, "NotificationItemId"))))
                return Store.J(new { ErrorOccured = true });
            Answer(store, "Notification", participantId, (int)notification["Id"], new JObject { ["Values"] = Values(new JArray(values), valueName) });
            Grant(store, req.Session.EventId, participantId, 4, (string)notification["Id"]);
            return Store.J(new { ErrorOccured = false });
        }

        // Ranks or scale values given to a dialogue's options, as { NotificationItemId, Value }.
        static JArray Values(JArray given, string valueName)
        {
            return new JArray(given.OfType<JObject>().Select(v => new JObject { ["NotificationItemId"] = Number(v, "NotificationItemId"), ["Value"] = Number(v, valueName) }));
        }

        // The results page of a dialogue or brand: how many chose each option, the average rank or value, the texts.
        static Reply ViewResponses(Store store, Req req, string kind, JObject item, bool mine)
        {
            if (store.Account(req.Session) == null || item == null)
                return new Reply { Status = item == null ? 404 : 401 };
            var responses = store.Items("Responses").Where(x => (string)x["Kind"] == kind && (int)x["ItemId"] == (int)item["Id"]
                && (!mine || (int)x["ParticipantId"] == store.ParticipantId(req.Session))).ToList();
            var html = new StringBuilder("<html><body><h3>" + WebUtility.HtmlEncode((string)item["Title"]) + "</h3>");
            if (responses.Count == 0)
                html.Append("<p>" + WebUtility.HtmlEncode(req["message"]) + "</p>");
            foreach (var option in Options(item))
            {
                var id = (int)option["Id"];
                var chosen = responses.Count(x => x["OptionIds"] is JArray ids && ids.Any(v => (int)v == id));
                var values = responses.SelectMany(x => x["Values"] as JArray ?? new JArray()).Where(v => (int)v["NotificationItemId"] == id).Select(v => (int)v["Value"]).ToList();
                html.Append("<p>" + WebUtility.HtmlEncode((string)option["Text"]) + ": "
                    + (values.Count > 0 ? "average " + values.Average().ToString("0.0") : chosen + " of " + responses.Count) + "</p>");
            }
            foreach (var text in responses.Select(x => (string)x["Text"]).Where(t => !string.IsNullOrEmpty(t)))
                html.Append("<p>\"" + WebUtility.HtmlEncode(text) + "\"</p>");
            return Reply.Html(html.Append("</body></html>").ToString());
        }

        // A rule's points to a participant as the platform sees the action, unless its frequency ("1": once, "N": once
        // per item) has given them already.
        public static bool Grant(Store store, int eventId, int participantId, int ruleId, string itemId)
        {
            var rule = store.Items("GamificationRules").FirstOrDefault(x => (int)x["EventId"] == eventId && (int)x["RuleId"] == ruleId);
            var earned = store.Items("Points").Where(p => (int)p["ParticipantId"] == participantId && (int)p["RuleId"] == ruleId);
            var frequency = ((string)rule?["Frequency"] ?? string.Empty).Trim();
            if (rule == null || (frequency == "1" && earned.Any()) || (frequency == "N" && earned.Any(p => (string)p["ItemId"] == itemId)))
                return false;
            store.Add("Points", new JObject { ["EventId"] = eventId, ["ParticipantId"] = participantId, ["RuleId"] = ruleId, ["ItemId"] = itemId, ["Points"] = (int)rule["Points"] });
            return true;
        }

        static JObject Ranked(Req req, JObject participant, int points, int rank)
        {
            return new JObject
            {
                ["EventId"] = participant["EventId"],
                ["ParticipantId"] = participant["Id"],
                ["FirstName"] = participant["FirstName"],
                ["LastName"] = participant["LastName"],
                ["Title"] = participant["Title"],
                ["Company"] = participant["Company"],
                ["IconUrl"] = Store.Url(req, (string)participant["IconUrl"]),
                ["Points"] = points,
                ["Rank"] = rank,
            };
        }

        // Fields of the JSON bodies the app sends, found by any of their names whatever their case.
        static JToken Field(JToken body, params string[] names)
        {
            var obj = body as JObject;
            return names.Select(n => obj?.Properties().FirstOrDefault(p => string.Equals(p.Name, n, StringComparison.OrdinalIgnoreCase))?.Value).FirstOrDefault(v => v != null && v.Type != JTokenType.Null);
        }

        public static int Number(JToken body, params string[] names)
        {
            return int.TryParse(Field(body, names)?.ToString(), out var value) ? value : 0;
        }

        public static string Text(JToken body, params string[] names)
        {
            return Field(body, names)?.ToString();
        }

        public static JArray Array(JToken body, params string[] names)
        {
            return Field(body, names) as JArray ?? new JArray();
        }
    }
}
