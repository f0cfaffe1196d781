using Android.Content;

namespace EventApp.HelperClasses
{
    public class PackageHelper
    {
        private static PackageHelper instance;

        public static PackageHelper getInstance()
        {
            if (instance == null)
                instance = new PackageHelper();

            return instance;
        }

        // The app's string resource of that name (e.g. a gamification rule's "AddNotes", "AddNotesTitle"); the name
        // itself when the app has no such string.
        public string GetStringResourceByName(Context context, string name)
        {
            int id = context.Resources.GetIdentifier(name, "string", context.PackageName);
            return id != 0 ? context.Resources.GetString(id) : name;
        }
    }
}
