using System.Collections.Generic;

namespace EventApp.Core.HelperClasses.APICalls
{
    // The answers of the messaging routes that ChatAPIClient reads with JsonConvert.
    public class FirebaseTokenResponseModel
    {
        public string Token { get; set; }
    }

    public class ChatBlockedParticipantsResponse
    {
        public List<ChatBlock> ListOfChatBlocks { get; set; }
    }

    public class ChatBlock
    {
        public int BlockedParticipantId { get; set; }
    }
}
