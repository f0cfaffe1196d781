using SQLite;

namespace RenleDex.LauncherLib.Models
{
    // An app (event) the user added to the launcher.
    public class MySubscribedApp
    {
        [PrimaryKey]
        public string EncryptedAppId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        public string AuthToken { get; set; }
        public bool IsActive { get; set; }

        public MySubscribedApp()
        {
        }

        public MySubscribedApp(string encryptedAppId, string name, string iconUrl)
        {
            EncryptedAppId = encryptedAppId;
            Name = name;
            IconUrl = iconUrl;
        }
    }
}
