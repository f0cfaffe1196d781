// Part of the stand-in event platform server (see Program.cs): the activity feed (posts, comments, likes, edits,
// deletes, the interactions on one's posts) and messaging (chat messages between participants, blocks), with the
// reads that the app's chat library makes of them under /firebase/ (the messaging service's database).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class FeedRoutes
    {
        static long lastKey;

        public static void Map(Routes r)
        {
            var store = r.Store;

            // Posts: a comment, an image, or both (postType); id 0 makes a new post, else the own post is changed.
            foreach (var route in new[] { "/ActivityFeed/CreateOrUpdateActivityFeedPostV1", "/ActivityFeed/CreateOrUpdateActivityFeedPost" })
            {
                r.Post(route, req =>
                {
                    var me = store.Participant(req.Session);
                    var typeId = Array.IndexOf(new[] { "Image", "ImageWithComment", "Comment" }, req["postType"]) + 1;
                    if (me == null || (bool?)store.Event(req.Session)["EnableActivityFeeds"] == false || typeId == 0)
                        return Store.J(new { ErrorOccured = true, ErrorMessage = "The post could not be made." });
                    var post = req.Int("id") == 0 ? null : store.Find("FeedPosts", req.Int("id"));
                    if (req.Int("id") != 0 && (post == null || (int)post["ParticipantId"] != (int)me["Id"]))
                        return Store.J(new { ErrorOccured = true, ErrorMessage = "This post cannot be changed." });
                    post = post ?? store.Add("FeedPosts", new JObject
                    {
                        ["FirebaseId"] = NewKey(),
                        ["EventId"] = req.Session.EventId,
                        ["ParticipantId"] = me["Id"],
                        ["CreatedOn"] = Store.Now(),
                        ["IsApproved"] = true,
                        ["ImageRotationOrientation"] = string.Empty,
                        ["ActivityFeedCommentsDtos"] = new JArray(),
                    });
                    post["PostType"] = req["postType"];
                    post["ActivityFeedPostTypeId"] = typeId;
                    post["Comment"] = req["comment"] ?? string.Empty;
                    if (req.Photo != null)
                    {
                        var name = Guid.NewGuid().ToString("N") + ".jpeg";
                        store.Media[name] = req.Photo;
                        post["ImageUrl"] = post["SmallImageUrl"] = "~/media/" + name;
                    }
                    // a new post earns the text rule (6) for its comment and the image rule (7) for its image
                    if (req.Int("id") == 0 && req["postType"] != "Image")
                        EventRoutes.Grant(store, req.Session.EventId, (int)me["Id"], 6, (string)post["Id"]);
                    if (req.Int("id") == 0 && req["postType"] != "Comment")
                        EventRoutes.Grant(store, req.Session.EventId, (int)me["Id"], 7, (string)post["Id"]);
                    return PostReply(post, null);
                });
            }

            r.Post("/ActivityFeed/EditFeedPostText", req =>
            {
                var post = OwnPost(store, req);
                if (post == null || string.IsNullOrWhiteSpace(req["comment"]))
                    return Store.J(new { ErrorOccured = true });
                post["Comment"] = req["comment"];
                return PostReply(post, null);
            });

            r.Post("/ActivityFeed/DeleteActivityItemPost", req =>
            {
                var post = OwnPost(store, req);
                if (post == null)
                    return Store.J(new { ErrorOccured = true });
                post.Remove();
                store.List("FeedInteractions").OfType<JObject>().Where(i => (string)i["ActivityFeedId"] == (string)post["FirebaseId"]).ToList().ForEach(i => i.Remove());
                return PostReply(post, null);
            });

            // A like is a comment of type "Like"; isLike tells whether the participant likes the post now.
            r.Post("/ActivityFeed/PostLikeOrUnlike", req =>
            {
                var me = store.Participant(req.Session);
                var post = Post(store, req["firebaseId"], req.Session);
                if (me == null || post == null || !bool.TryParse(req["isLike"], out var like))
                    return Store.J(new { ErrorOccured = true });
                var comments = (JArray)post["ActivityFeedCommentsDtos"];
                var mine = comments.FirstOrDefault(c => (string)c["CommentType"] == "Like" && (int)c["ParticipantId"] == (int)me["Id"]);
                if (like && mine == null)
                    AddComment(store, post, me, "Like", string.Empty);
                if (!like)
                    mine?.Remove();
                return PostReply(post, null);
            });

            // Comments: id 0 adds one to the post, else the participant's own comment is changed.
            r.Post("/ActivityFeed/PostComment", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null || string.IsNullOrWhiteSpace(req["comment"]))
                    return Store.J(new { ErrorOccured = true });
                if (req.Int("id") == 0)
                {
                    var post = Post(store, req["firebaseId"], req.Session);
                    return post == null ? Store.J(new { ErrorOccured = true }) : PostReply(post, AddComment(store, post, me, req["CommentType"] ?? "Comment", req["comment"]));
                }
                var comment = Comment(store, req.Int("id"), req.Session);
                if (comment == null || (int)comment["ParticipantId"] != (int)me["Id"])
                    return Store.J(new { ErrorOccured = true });
                comment["Comment"] = req["comment"];
                return PostReply((JObject)comment.Parent.Parent.Parent, comment);
            });

            r.Post("/ActivityFeed/DeletePostComment", req =>
            {
                var me = store.Participant(req.Session);
                var comment = Comment(store, req.Int("id"), req.Session);
                if (me == null || comment == null || (int)comment["ParticipantId"] != (int)me["Id"])
                    return Store.J(new { ErrorOccured = true });
                var post = (JObject)comment.Parent.Parent.Parent;
                comment.Remove();
                return PostReply(post, comment);
            });

            r.Get("/ActivityFeed/GetActivityFeed", req =>
            {
                var post = Post(store, req["feedKeyId"], req.Session);
                return post == null ? null : FeedOut(req, post);
            });

            // What others did on the participant's posts.
            r.Get("/ActivityFeed/GetFeedInteractions", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return new Reply { Status = 401 };
                var logs = store.Items("FeedInteractions").Where(i => (int)i["OwnerParticipantId"] == (int)me["Id"]).OrderByDescending(i => (string)i["TimeStamp"]);
                return new JObject { ["activityFeedInteractionLogs"] = new JArray(logs.Select(i => i.DeepClone())) };
            });

            // The feed as the chat library reads it: the newest posts first, "take" of them, older than startAtKey if given.
            r.Get("/firebase/feed", req =>
            {
                if (store.Participant(req.Session) == null)
                    return new Reply { Status = 401 };
                var take = req.Int("take") > 0 ? req.Int("take") : 10;
                var posts = store.Items("FeedPosts").Where(p => (int)p["EventId"] == req.Session.EventId
                    && (string.IsNullOrEmpty(req["startAtKey"]) || string.CompareOrdinal((string)p["FirebaseId"], req["startAtKey"]) < 0));
                return new JArray(posts.OrderByDescending(p => (string)p["FirebaseId"]).Take(take).Select(p => FeedOut(req, p)));
            });

            // Messaging: a token for the chat library, messages between participants, and blocks.
            // A messaging token is the account's, in an event or not yet (it then has no messages).
            r.Post("/Messaging/GetUserToken", req =>
            {
                if (store.Account(req.Session) == null)
                    return Store.J(new { Success = false });
                var token = Guid.NewGuid().ToString("N");
                store.Sessions[token] = req.Session;
                return Store.J(new { Success = true, Token = token, ExpiresIn = 3600 });
            });

            r.Post("/Messaging/PostChatMessage", req =>
            {
                var me = store.Participant(req.Session);
                var message = (req.Json as JObject)?["chatMessageDTO"] as JObject;
                var to = store.Find("Participants", EventRoutes.Number(message, "ToPId", "ToParticipantId"));
                var body = EventRoutes.Text(message, "Msg", "Body", "Message", "Text");
                if (me == null || to == null || (int)to["EventId"] != req.Session.EventId || string.IsNullOrEmpty(body))
                    return Store.J(new { Success = false, Reason = "The message could not be sent." });
                if (Blocked(store, (int)me["Id"], (int)to["Id"]) || Blocked(store, (int)to["Id"], (int)me["Id"]))
                    return Store.J(new { Success = false, Reason = "NotAllowed" });
                store.List("Messages").Add(new JObject
                {
                    ["Key"] = NewKey(),
                    ["EventId"] = req.Session.EventId,
                    ["AppId"] = req.Session.AppId.ToString(),
                    ["FrPId"] = me["Id"],
                    ["FrPNameDen"] = (string)me["FirstName"] + " " + (string)me["LastName"],
                    ["ToPId"] = to["Id"],
                    ["Time"] = DateTime.UtcNow,
                    ["Msg"] = body,
                    ["ClientGuid"] = EventRoutes.Text(message, "ClientGuid"),
                });
                return Store.J(new { Success = true });
            });

            // The participant's messages (sent and received), in order, after the key "after" if given.
            r.Get("/firebase/messages", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return store.Account(req.Session) == null ? new Reply { Status = 401 } : new JArray();
                var messages = store.Items("Messages").Where(m => ((int)m["FrPId"] == (int)me["Id"] || (int)m["ToPId"] == (int)me["Id"])
                    && (string.IsNullOrEmpty(req["after"]) || string.CompareOrdinal((string)m["Key"], req["after"]) > 0));
                return new JArray(messages.OrderBy(m => (string)m["Key"]).Select(m => m.DeepClone()));
            });

            r.Post("/Messaging/BlockParticipant", req =>
            {
                var me = store.Participant(req.Session);
                var other = store.Find("Participants", req.Int("participantId"));
                if (me == null || other == null || (int)other["Id"] == (int)me["Id"])
                    return Store.J(new { Success = false });
                if (!Blocked(store, (int)me["Id"], (int)other["Id"]))
                    store.List("ChatBlocks").Add(new JObject { ["ParticipantId"] = me["Id"], ["BlockedParticipantId"] = other["Id"] });
                return Store.J(new { Success = true });
            });

            r.Post("/Messaging/UnblockParticipant", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return Store.J(new { Success = false });
                store.Items("ChatBlocks").Where(b => (int)b["ParticipantId"] == (int)me["Id"] && (int)b["BlockedParticipantId"] == req.Int("participantId")).ToList().ForEach(b => b.Remove());
                return Store.J(new { Success = true });
            });

            r.Post("/Messaging/ListBlockedParticipants", req =>
            {
                var me = store.Participant(req.Session);
                if (me == null)
                    return new Reply { Status = 401 };
                return new JObject { ["ListOfChatBlocks"] = new JArray(store.Items("ChatBlocks").Where(b => (int)b["ParticipantId"] == (int)me["Id"]).Select(b => b.DeepClone())) };
            });
        }

        // Keys that sort as they were made, as the messaging service's are.
        static string NewKey()
        {
            lastKey = Math.Max(lastKey + 1, DateTime.UtcNow.Ticks);
            return "k" + lastKey.ToString("D19");
        }

        static JObject Post(Store store, string firebaseId, Session session)
        {
            return store.Items("FeedPosts").FirstOrDefault(p => (string)p["FirebaseId"] == firebaseId && (int)p["EventId"] == session?.EventId);
        }

        static JObject OwnPost(Store store, Req req)
        {
            var post = Post(store, req["firebaseId"], req.Session);
            return post != null && (int)post["ParticipantId"] == store.ParticipantId(req.Session) ? post : null;
        }

        static JObject Comment(Store store, int id, Session session)
        {
            return store.Items("FeedPosts").Where(p => (int)p["EventId"] == session?.EventId)
                .SelectMany(p => ((JArray)p["ActivityFeedCommentsDtos"]).OfType<JObject>()).FirstOrDefault(c => (int)c["Id"] == id);
        }

        static JObject AddComment(Store store, JObject post, JObject me, string type, string text)
        {
            var id = store.Items("FeedPosts").SelectMany(p => (JArray)p["ActivityFeedCommentsDtos"]).Select(c => (int)c["Id"]).DefaultIfEmpty(0).Max() + 1;
            var comment = new JObject { ["Id"] = id, ["FireBaseId"] = post["FirebaseId"], ["ParticipantId"] = me["Id"], ["CommentType"] = type, ["Comment"] = text, ["CreatedOn"] = Store.Now() };
            ((JArray)post["ActivityFeedCommentsDtos"]).Add(comment);
            if ((int)post["ParticipantId"] != (int)me["Id"])
            {
                store.Add("FeedInteractions", new JObject
                {
                    ["ParticipantId"] = me["Id"],
                    ["OwnerParticipantId"] = post["ParticipantId"],
                    ["TimeStamp"] = Store.Now(),
                    ["ActivityFeedId"] = post["FirebaseId"],
                    ["CommentTypeId"] = type == "Like" ? 1 : 2,
                });
            }
            return comment;
        }

        static bool Blocked(Store store, int participantId, int otherId)
        {
            return store.Items("ChatBlocks").Any(b => (int)b["ParticipantId"] == participantId && (int)b["BlockedParticipantId"] == otherId);
        }

        static JObject PostReply(JObject post, JObject comment)
        {
            var comments = (JArray)post["ActivityFeedCommentsDtos"];
            return Store.J(new
            {
                ErrorOccured = false,
                FeedPostId = ((int)post["Id"]).ToString(),
                FireBaseId = (string)post["FirebaseId"],
                FeedPostCommentId = comment == null ? null : ((int)comment["Id"]).ToString(),
                TotalActivityFeeds = comments.Count.ToString(),
            });
        }

        // A post as the app reads it, with its counts.
        static JToken FeedOut(Req req, JObject post)
        {
            var result = (JObject)Store.Out(req, post);
            var comments = (JArray)post["ActivityFeedCommentsDtos"];
            result["ActivityFeedCommentsCount"] = comments.Count(c => (string)c["CommentType"] != "Like");
            result["ActivityFeedLikeCounts"] = comments.Count(c => (string)c["CommentType"] == "Like");
            result["ActivityFeedInteractionsCount"] = comments.Count;
            result["ApplicationInstanceId"] = post["EventId"];
            result["ImageUrl"] = result["ImageUrl"] ?? string.Empty;
            return result;
        }
    }
}
