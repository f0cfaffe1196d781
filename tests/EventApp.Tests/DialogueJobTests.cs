using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EventApp.Tests
{
    // Dialogues (the menu's Dialogues list, each kind answered in its page or question by question in a questionnaire)
    // and brands (the event's main screen lists them; each takes feedback of its kind): from the event's menu to the
    // answer the server keeps.
    public class DialogueJobTests
    {
        static JObject Answer(string kind, int itemId)
        {
            return TestServer.Server.Store.Items("Responses").LastOrDefault(r => (string)r["Kind"] == kind && (int)r["ItemId"] == itemId);
        }

        static int[] Values(JObject answer, string name) => ((JArray)answer[name]).Select(v => (int)v).ToArray();

        static int Value(JObject answer, int optionId) => (int)answer["Values"].First(v => (int)v["NotificationItemId"] == optionId)["Value"];

        // (off line, an answer is not sent until the phone is back on line)
        [Fact]
        public void ChoiceMultipleChoiceAndTextDialoguesAreAnsweredInTheirPages()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Dialogues", "DialogActivity");
            phone.Do("item pollsListview 1", "DialoguesDetailActivity");
            phone.Do("tap Tuesday", "DialoguesDetailActivity");
            Assert.Contains("\"Thank you for your vote!\"", phone.Do("tap Submit response", "DialoguesDetailActivity"));
            phone.Do("tap Success", "DialoguesDetailActivity");
            phone.Do("back", "DialogActivity");
            phone.Do("item pollsListview 2", "DialoguesDetailActivity");
            phone.Do("tap AI", "DialoguesDetailActivity");
            phone.Do("tap Security", "DialoguesDetailActivity");
            phone.Do("network off", "DialoguesDetailActivity");
            Assert.Contains("-- toast: No internet connection.", phone.Do("tap Submit response", "DialoguesDetailActivity"));
            Assert.Null(Answer("Notification", 501));
            phone.Do("network on", "DialoguesDetailActivity");
            Assert.Contains("\"Your response was sent successfully.\"", phone.Do("tap Submit response", "DialoguesDetailActivity"));
            phone.Do("tap Thank you!", "DialoguesDetailActivity");
            phone.Do("back", "DialogActivity");
            phone.Do("item pollsListview 3", "DialoguesDetailActivity");
            phone.Do("type txtAnswer More coffee, please", "DialoguesDetailActivity");
            phone.Do("tap Submit response", "DialoguesDetailActivity");
            var answered = phone.Do("tap Thank you!", "DialoguesDetailActivity");
            Assert.Contains("| My responses |", answered);
            Assert.DoesNotContain("Submit response", answered);

            Assert.Equal(new[] { 2 }, Values(Answer("Notification", 500), "OptionIds"));
            Assert.Equal(new[] { 3, 5 }, Values(Answer("Notification", 501), "OptionIds"));
            Assert.Equal("More coffee, please", (string)Answer("Notification", 502)["Text"]);
        }

        [Fact]
        public void RankingAndScalingDialoguesTakeADraggedOrderAndASlidValue()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Dialogues", "DialogActivity");
            phone.Do("item pollsListview 4", "DialoguesDetailActivity");
            var dragged = phone.Do("drag ListDialogItem 3 1", "DialoguesDetailActivity");
            Assert.Contains("| Secure by design | 1 |", dragged);
            Assert.Contains("| Opening keynote | 2 |", dragged);
            Assert.Contains("\"Done successfully.\"", phone.Do("tap Submit response", "DialoguesDetailActivity"));
            phone.Do("tap Thank you!", "DialoguesDetailActivity");
            phone.Do("back", "DialogActivity");
            phone.Do("item pollsListview 5", "DialoguesDetailActivity");
            Assert.Contains("| 4 | Food |", phone.Do("item SeekBar:2 3", "DialoguesDetailActivity"));
            Assert.Contains("\"Your response was sent.\"", phone.Do("tap Submit response", "DialoguesDetailActivity"));

            var ranks = Answer("Notification", 503);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { Value(ranks, 8), Value(ranks, 6), Value(ranks, 7) });
            Assert.Equal(4, Value(Answer("Notification", 504), 10));
        }

        // (off line, a group's list shows the dialogues kept on the phone)
        [Fact]
        public void QuestionnairesAndGroupedDialoguesRunQuestionByQuestion()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Dialogues", "DialogActivity");
            phone.Do("item pollsListview 6", "DialogChoiceActionActivity");
            phone.Do("item ListDialogItem 0", "DialogChoiceActionActivity");
            phone.Do("tap Next", "DialogTextActionActivity");
            phone.Do("type txtAnswer Robotics", "DialogTextActionActivity");
            Assert.Contains("\"Sent successfully.\"", phone.Do("tap Send", "DialogTextActionActivity"));
            phone.Do("tap Thank you!", "DialogActivity");

            phone.Do("network off", "DialogActivity");
            Assert.Contains("[1] Venue survey", phone.Do("item pollsListview 0", "DialogSubListActivity"));
            phone.Do("network on", "DialogSubListActivity");
            Assert.Contains("The cloakroom is by the main entrance", phone.Do("item pollsListview 0", "DialoguesDetailActivity"));
            phone.Do("back", "DialogSubListActivity");
            phone.Do("item pollsListview 1", "DialogNoActionActivity");
            phone.Do("tap Next", "DialogMultipleChoiceActionActivity");
            phone.Do("tap Room 2", "DialogMultipleChoiceActionActivity");
            phone.Do("tap Next", "DialogRankingActionActivity");
            phone.Do("drag ListDialogItem 2 1", "DialogRankingActionActivity");
            phone.Do("tap Next", "DialogScalingActionActivity");
            phone.Do("item SeekBar 4", "DialogScalingActionActivity");
            Assert.Contains("\"Your response was sent.\"", phone.Do("tap Submit", "DialogScalingActionActivity"));

            Assert.Equal(new[] { 11 }, Values(Answer("Notification", 506), "OptionIds"));
            Assert.Equal("Robotics", (string)Answer("Notification", 507)["Text"]);
            Assert.Equal(new[] { 14 }, Values(Answer("Notification", 511), "OptionIds"));
            Assert.Equal(1, Value(Answer("Notification", 512), 16));
            Assert.Equal(5, Value(Answer("Notification", 513), 17));
        }

        [Fact]
        public void BrandsOnTheEventsScreenTakeFeedbackOfTheirKind()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("item lstConversation 0", "BrandChoiceActionActivity");
            phone.Do("item ListItem 1", "BrandChoiceActionActivity");
            Assert.Contains("\"Response successfully posted.\"", phone.Do("tap Submit response", "BrandChoiceActionActivity"));
            phone.Do("tap OK", "BrandChoiceActionActivity");
            phone.Do("back", "BrandActivity");
            Assert.Contains("#txtTitle \"Northwind\"", phone.Do("item lstConversation 1", "BrandMultipleChoiceActionActivity"));
            phone.Do("item listDialogItem 0", "BrandMultipleChoiceActionActivity");
            phone.Do("item listDialogItem 1", "BrandMultipleChoiceActionActivity");
            phone.Do("tap Submit response", "BrandMultipleChoiceActionActivity");
            phone.Do("tap OK", "BrandMultipleChoiceActionActivity");
            phone.Do("back", "BrandActivity");
            phone.Do("item lstConversation 2", "BrandTextActionActivity");
            phone.Do("type TextTextAnswer Oat milk, please", "BrandTextActionActivity");
            phone.Do("tap Submit response", "BrandTextActionActivity");
            phone.Do("tap OK", "BrandTextActionActivity");
            phone.Do("back", "BrandActivity");
            Assert.Contains("\"Badges and signs printed on site.\"", phone.Do("item lstConversation 3", "BrandNoActionActivity"));

            Assert.Equal(new[] { 2 }, Values(Answer("Brand", 700), "OptionIds"));
            Assert.Equal(new[] { 3, 4 }, Values(Answer("Brand", 701), "OptionIds"));
            Assert.Equal("Oat milk, please", (string)Answer("Brand", 702)["Text"]);
        }
    }
}
