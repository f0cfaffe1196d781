/*
 * Looks up the Android string resource whose name equals the translation key, in the running app's
 * own package, and returns that resource's text.
 */
using System.Text;
using Android.App;
using RenleDex.Forms;

namespace EventApp.HelperClasses
{
    public class TranslationManagerAndroid : RenleDex.Forms.Interfaces.ITranslationManager
    {
        public string GetText(string key)
        {
            var resourceFileName = $"{Application.Context.PackageName}:string/{key}";
            var resourceId = Application.Context.Resources.GetIdentifier(resourceFileName, null, null);
            return Application.Context.Resources.GetString(resourceId);
        }
    }
}
