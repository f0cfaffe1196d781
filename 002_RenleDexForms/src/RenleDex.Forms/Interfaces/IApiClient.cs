using System.Threading.Tasks;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    public interface IApiClient
    {
        Task<SelfCheckInResponseModel> ParticipantSelfCheckIn(string AuthToken);
        Task<string> ParticipantScan(string AuthToken, WebAccessModel webAccessRequest);
    }
}
