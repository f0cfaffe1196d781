using System.Threading.Tasks;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    public interface IChatAPIClient
    {
        Task<BaseResponseModel> PostChatMessage(string authToken, ChatMessageDTO chatMessageDTO);
        Task<BaseResponseModel> BlockParticipant(string authToken, int participantId);
        Task<BaseResponseModel> UnblockParticipant(string authToken, int participantId);
    }
}
