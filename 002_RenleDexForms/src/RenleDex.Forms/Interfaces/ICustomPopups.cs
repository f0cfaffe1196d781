using System.Threading.Tasks;

namespace RenleDex.Forms.Interfaces
{
    public interface ICustomPopups
    {
        Task DisplayCustomAlert(string title, string message, string cancel);
        Task<bool> DisplayCustomAlert(string title, string message, string accept, string cancel);
        Task<string> DisplayCustomActionSheet(string title, string cancel, string destruction, params string[] buttons);
    }
}
