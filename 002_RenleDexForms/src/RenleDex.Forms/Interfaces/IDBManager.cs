using EventApp.Models;

namespace RenleDex.Forms.Interfaces
{
    public interface IDBManager
    {
        ParticipantInfo GetMyInfo();
    }
}
