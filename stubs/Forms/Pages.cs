// Stand-in for Xamarin.Forms (not served by NuGet here): pages, navigation (a NavigationPage's stack and the
// application's modal stack, with OnAppearing/OnDisappearing as pages come and go), the application and its
// resources. Alerts and action sheets are sent to the platform as in Xamarin.Forms, through MessagingCenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
        void InsertPageBefore(Page page, Page before);
        void RemovePage(Page page);
    }

    public class AlertArguments
    {
        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
        }

        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();

        public void SetResult(bool result)
        {
            Result.TrySetResult(result);
        }
    }

    public class ActionSheetArguments
    {
        public ActionSheetArguments(string title, string cancel, string destruction, IEnumerable<string> buttons)
        {
            Title = title;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = buttons?.ToList() ?? new List<string>();
        }

        public string Title { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        public IEnumerable<string> Buttons { get; }
        public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

        public void SetResult(string result)
        {
            Result.TrySetResult(result);
        }
    }

    public class Page : VisualElement
    {
        public const string AlertSignalName = "Xamarin.SendAlert";
        public const string ActionSheetSignalName = "Xamarin.ShowActionSheet";

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page));

        bool hasAppeared;

        public Page()
        {
            Navigation = new PageNavigation(this);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public INavigation Navigation { get; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        public virtual void SendAppearing()
        {
            if (hasAppeared)
            {
                return;
            }
            hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public virtual void SendDisappearing()
        {
            if (!hasAppeared)
            {
                return;
            }
            hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal bool HasAppeared
        {
            get { return hasAppeared; }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, null, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var args = new AlertArguments(title, message, accept, cancel);
            MessagingCenter.Send(this, AlertSignalName, args);
            return args.Result.Task;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var args = new ActionSheetArguments(title, cancel, destruction, buttons);
            MessagingCenter.Send(this, ActionSheetSignalName, args);
            return args.Result.Task;
        }
    }

    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get { return content; }
            set { content = ReplaceChild(content, value); }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return content == null ? Enumerable.Empty<Element>() : new Element[] { content }; }
        }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> pages = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            pages.Add(root);
            AdoptChild(root);
        }

        public static void SetHasNavigationBar(BindableObject page, bool value)
        {
            page.SetValue(HasNavigationBarProperty, value);
        }

        public static bool GetHasNavigationBar(BindableObject page)
        {
            return (bool)page.GetValue(HasNavigationBarProperty);
        }

        public Page CurrentPage
        {
            get { return pages.LastOrDefault(); }
        }

        internal IReadOnlyList<Page> Pages
        {
            get { return pages; }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return pages.ToList(); }
        }

        public Task PushAsync(Page page)
        {
            var previous = CurrentPage;
            pages.Add(page);
            AdoptChild(page);
            if (HasAppeared)
            {
                previous?.SendDisappearing();
                page.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (pages.Count < 2)
            {
                return Task.FromResult<Page>(null);
            }
            var page = CurrentPage;
            RemovePage(page);
            return Task.FromResult(page);
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            pages.Insert(pages.IndexOf(before), page);
            AdoptChild(page);
        }

        internal void RemovePage(Page page)
        {
            bool wasCurrent = page == CurrentPage;
            pages.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
            if (wasCurrent && HasAppeared)
            {
                CurrentPage?.SendAppearing();
            }
        }

        public override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        public override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return true;
            }
            if (pages.Count > 1)
            {
                PopAsync();
                return true;
            }
            return false;
        }
    }

    // A page's Navigation: the stack of the NavigationPage that holds it, and the application's modal stack.
    sealed class PageNavigation : INavigation
    {
        readonly Page page;

        public PageNavigation(Page page)
        {
            this.page = page;
        }

        NavigationPage NavigationPage
        {
            get
            {
                var navigationPage = page as NavigationPage ?? page.Parent as NavigationPage;
                if (navigationPage == null)
                {
                    throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                }
                return navigationPage;
            }
        }

        public IReadOnlyList<Page> NavigationStack
        {
            get { return (page as NavigationPage ?? page.Parent as NavigationPage)?.Pages ?? new Page[0]; }
        }

        public IReadOnlyList<Page> ModalStack
        {
            get { return Application.Current.ModalPages; }
        }

        public Task PushAsync(Page page)
        {
            return NavigationPage.PushAsync(page);
        }

        public Task<Page> PopAsync()
        {
            return NavigationPage.PopAsync();
        }

        public void InsertPageBefore(Page page, Page before)
        {
            NavigationPage.InsertPageBefore(page, before);
        }

        public void RemovePage(Page page)
        {
            NavigationPage.RemovePage(page);
        }

        public Task PushModalAsync(Page modal)
        {
            var application = Application.Current;
            application.TopPage?.SendDisappearing();
            application.ModalPages.Add(modal);
            modal.Parent = application;
            modal.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            var application = Application.Current;
            var modal = application.ModalPages.LastOrDefault();
            if (modal != null)
            {
                application.ModalPages.Remove(modal);
                modal.SendDisappearing();
                modal.Parent = null;
                application.TopPage?.SendAppearing();
            }
            return Task.FromResult(modal);
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public partial class Application : Element
    {
        Page mainPage;
        internal readonly List<Page> ModalPages = new List<Page>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                mainPage = value;
                AdoptChild(value);
            }
        }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        // The page on screen: the top modal page, else the main page's current page.
        internal Page TopPage
        {
            get { return ModalPages.LastOrDefault() ?? (mainPage as NavigationPage)?.CurrentPage ?? mainPage; }
        }

        public override IEnumerable<Element> LogicalChildren
        {
            get { return mainPage == null ? ModalPages.ToList() : new Element[] { mainPage }.Concat(ModalPages).ToList(); }
        }
    }
}
