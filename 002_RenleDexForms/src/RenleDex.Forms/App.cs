using System;
using Xamarin.Forms;

namespace RenleDex.Forms
{
    /// <summary>
    /// The Forms app that FormsEntryActivity loads: the page it names, with its page model, at the root of the
    /// navigation.
    /// </summary>
    public class App : Application
    {
        public App(Type page, object bindingContext)
        {
            var rootPage = (Page)Activator.CreateInstance(page);
            if (bindingContext != null)
            {
                rootPage.BindingContext = bindingContext;
            }

            MainPage = new NavigationPage(rootPage);
        }
    }
}
