// Stand-in for the Android device (no Android here): the phone that EventApp runs on. It starts the app through
// the Android stand-in's DeviceHost as Android does, pumps the app's main loop until the app settles, prints what is
// on the screen (the activity or Forms page, its dialogs, menu and toast, the notifications and alarms) and acts on
// it as a finger and a keyboard.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Xamarin.Forms.Platform.Android;
using Element = Xamarin.Forms.Element;

namespace Device
{
    public class Phone
    {
        static int requestsInFlight;
        static readonly RequestCounter counter = new RequestCounter();
        int crashesShown;
        Android.Content.Intent intentShown;

        // The app reads the server setting from its environment, as Xamarin.Android apps read their environment file.
        public Phone(string server, string dataFolder)
        {
            Environment.SetEnvironmentVariable("EVENTAPP_SERVER", server.TrimEnd('/'));
            // a phone's cores: the app blocks pool threads on its requests' results
            ThreadPool.SetMinThreads(Math.Max(8, Environment.ProcessorCount), Math.Max(8, Environment.ProcessorCount));
            if (dataFolder != null)
            {
                DeviceHost.DataFolder = dataFolder;
            }
            // Android's SpecialFolder.Personal is the app's files folder.
            var files = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DeviceHost.DataFolder, "files")).FullName;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
            counter.Listen();
        }

        // Android's part: MyApp, then the MainLauncher activity (with the link the app is opened with, if any).
        public void Start(string link)
        {
            DeviceHost.Start(Assembly.Load("EventApp"), true, link);
            Settle();
        }

        // Runs the main loop until the app has nothing due and has had no request out for a while.
        public void Settle(int quietMs = 800, int maxMs = 30000)
        {
            var clock = Stopwatch.StartNew();
            long lastBusy = 0;
            while (clock.ElapsedMilliseconds < maxMs)
            {
                int ran = DeviceHost.RunDue();
                bool busy = ran > 0 || Volatile.Read(ref requestsInFlight) > 0;
                if (busy)
                {
                    lastBusy = clock.ElapsedMilliseconds;
                }
                if (ran > 0)
                {
                    continue;
                }
                long? next = DeviceHost.NextDueIn;
                if (next == 0)
                {
                    continue;
                }
                if (!busy && clock.ElapsedMilliseconds - lastBusy >= quietMs && (next == null || next > quietMs))
                {
                    break;
                }
                DeviceHost.WaitForPost(10);
            }
        }

        // Between commands the app goes on: what is due on its main loop runs.
        public void Idle()
        {
            DeviceHost.WaitForPost(10);
            DeviceHost.RunDue();
        }

        public string Command(string line)
        {
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (verb)
            {
                case "screen":
                    break;
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    var typed = rest.Split(' ', 2);
                    Type(typed[0], typed.Length > 1 ? typed[1] : string.Empty);
                    break;
                case "item":
                    var item = rest.Split(' ');
                    Item(item[0], int.Parse(item[1]));
                    break;
                case "drag":
                    var drag = rest.Split(' ');
                    if (!(Find(drag[0]) is View rows) || !DeviceHost.DragItem(rows, int.Parse(drag[1]), int.Parse(drag[2])))
                        throw new ArgumentException(drag[0] + " has no rows to drag");
                    break;
                case "scan":
                    var scanner = (ZXing.Net.Mobile.Forms.ZXingScannerView)Find("ZXingScannerView");
                    scanner.RaiseScanResult(new ZXing.Result(rest, ZXing.BarcodeFormat.QR_CODE));
                    break;
                case "swipe":
                    var swipe = rest.Split(' ');
                    if (!(Find(swipe[0]) is ViewPager pager))
                        throw new ArgumentException(swipe[0] + " is no pager");
                    pager.CurrentItem = int.Parse(swipe[1]);
                    break;
                case "network":
                    // the phone goes off line (or back on): Android and Plugin.Connectivity report it
                    DeviceHost.NetworkConnected = rest != "off";
                    ((Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current).IsConnected = DeviceHost.NetworkConnected;
                    break;
                case "push":
                    // a push message with the values given (key=value ...): the push service's RECEIVE broadcast
                    var push = new Android.Content.Intent(EventApp.GcmServiceBase.ActionReceive);
                    foreach (var pair in System.Text.RegularExpressions.Regex.Split(rest, @"\s+(?=\w+=)").Select(p => p.Split('=', 2)))
                    {
                        push.PutExtra(pair[0], pair[1]);
                    }
                    DeviceHost.SendBroadcast(push);
                    break;
                case "notification":
                    DeviceHost.OpenNotification(int.Parse(rest));
                    break;
                case "timezone":
                    DeviceHost.SetTimeZone(rest);
                    break;
                case "back":
                    DeviceHost.Back();
                    break;
                case "wait":
                    Settle(3000, 60000);
                    break;
                default:
                    throw new ArgumentException("commands: screen, tap <id|text>, type <id> <text>, item <list id> <n>, drag <list id> <from> <to>, swipe <pager id> <n>, scan <text>, network on|off, push <key>=<value> ..., notification <id>, timezone <zone>, back, wait, quit");
            }
            Settle();
            return Screen();
        }

        public void Tap(string target)
        {
            var menu = DeviceHost.Menu;
            if (menu != null)
            {
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    if (string.Equals(menu.Items[i].TitleFormatted, target, StringComparison.OrdinalIgnoreCase))
                    {
                        DeviceHost.ChooseMenuItem(i);
                        return;
                    }
                }
            }
            var found = Find(target);
            if (found is View view)
            {
                DeviceHost.Tap(view);
            }
            else if (found is Xamarin.Forms.Button button)
            {
                button.SendClicked();
            }
            else if (found is Xamarin.Forms.View formsView)
            {
                foreach (var tap in TapsOf(formsView))
                {
                    tap.SendTapped(formsView);
                }
            }
        }

        public void Type(string target, string text)
        {
            var found = Find(target);
            if (found is TextView view)
            {
                DeviceHost.TypeText(view, text);
            }
            else if (found is Xamarin.Forms.Entry entry)
            {
                entry.Text = text;
            }
            else if (found is Xamarin.Forms.Editor editor)
            {
                editor.Text = text;
            }
            else
            {
                throw new ArgumentException("no text field " + target);
            }
        }

        public void Item(string list, int position)
        {
            var found = Find(list);
            if (found is RatingBar stars && position <= stars.NumStars)
            {
                stars.Rating = position;
            }
            else if (found is Spinner spinner && position < spinner.Count)
            {
                spinner.SetSelection(position);
            }
            else if (found is SeekBar seekBar)
            {
                DeviceHost.Slide(seekBar, position);
            }
            else if (found is View view)
            {
                if (!DeviceHost.ClickItem(view, position))
                {
                    throw new ArgumentException(list + " has no item " + position);
                }
            }
            else if (found is Xamarin.Forms.ListView listView)
            {
                listView.NotifyRowTapped(position);
            }
            else
            {
                throw new ArgumentException("no list " + list);
            }
        }

        // ---- what is on the screen ----

        public string Screen()
        {
            var text = new StringBuilder();
            var activity = DeviceHost.CurrentActivity;
            if (activity == null)
            {
                text.AppendLine("== (no activity: the app is closed)");
            }
            else if (activity is FormsApplicationActivity forms && forms.CurrentPage != null)
            {
                text.AppendLine("== " + activity.GetType().Name + " / " + forms.CurrentPage.GetType().Name);
                var names = NamesOf(forms.CurrentPage);
                WriteElement(text, forms.CurrentPage, 1, names);
                // the window's own views around the page (a menu that slides in)
                WriteView(text, activity.Window.DecorView, 1);
            }
            else
            {
                text.AppendLine("== " + activity.GetType().Name);
                WriteView(text, activity.Window.DecorView, 1);
            }
            foreach (var dialog in DeviceHost.Dialogs.Where(d => d.IsShowing).ToList())
            {
                text.AppendLine("-- dialog");
                WriteView(text, dialog.Window.DecorView, 1);
            }
            if (DeviceHost.Menu != null)
            {
                text.AppendLine("-- menu: " + string.Join(", ", DeviceHost.Menu.Items.Select(i => i.TitleFormatted)));
            }
            foreach (var notification in DeviceHost.Notifications)
            {
                text.AppendLine("-- notification " + notification.Key + ": " + notification.Value.Title + " | " + notification.Value.Text);
            }
            foreach (var alarm in DeviceHost.Alarms)
            {
                text.AppendLine("-- alarm " + DateTimeOffset.FromUnixTimeMilliseconds(alarm.TriggerAtMillis).ToLocalTime().ToString("yyyy-MM-dd HH:mm zzz") + ": " + alarm.Intent.Component?.ClassName);
            }
            if (DeviceHost.LastToast != null)
            {
                text.AppendLine("-- toast: " + DeviceHost.LastToast);
                DeviceHost.LastToast = null;
            }
            if (DeviceHost.LastExternalIntent != null && !ReferenceEquals(DeviceHost.LastExternalIntent, intentShown))
            {
                intentShown = DeviceHost.LastExternalIntent;
                text.AppendLine("-- intent: " + intentShown.Action + " " + intentShown.DataString);
            }
            for (; crashesShown < DeviceHost.Crashes.Count; crashesShown++)
            {
                var crash = DeviceHost.Crashes[crashesShown];
                text.AppendLine("!! the app stopped: " + crash.GetType().Name + ": " + crash.Message);
            }
            return text.ToString().TrimEnd();
        }

        static void WriteView(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string id = DeviceHost.IdName(view.Id);
            string shown = Shown(view);
            bool list = view is AdapterView || view is RecyclerView || view is ViewPager;
            if (id != null || shown != null || list)
            {
                text.Append(' ', depth * 2).Append(view.GetType().Name);
                if (id != null)
                {
                    text.Append(" #").Append(id);
                }
                if (shown != null)
                {
                    text.Append(' ').Append(shown);
                }
                if (!view.Enabled)
                {
                    text.Append(" (disabled)");
                }
                depth++;
                if (list)
                {
                    var items = DeviceHost.Children(view);
                    text.AppendLine(" (" + items.Count + " items)");
                    for (int i = 0; i < items.Count; i++)
                    {
                        text.Append(' ', depth * 2).Append('[').Append(i).Append("] ").AppendLine(string.Join(" | ", TextsOf(items[i])));
                    }
                    return;
                }
                text.AppendLine();
            }
            foreach (var child in DeviceHost.Children(view))
            {
                WriteView(text, child, depth);
            }
        }

        static string Shown(View view)
        {
            if (view is Android.Webkit.WebView page)
            {
                var frame = System.Text.RegularExpressions.Regex.Match(page.Data ?? string.Empty, "<iframe src=['\"]([^'\"]*)");
                return page.Url == null ? null : "<" + page.Url + ">" + (frame.Success ? " frame <" + frame.Groups[1].Value + ">" : string.Empty);
            }
            if (view is VideoView video)
            {
                return video.VideoUri == null ? null : "<" + video.VideoUri + ">";
            }
            if (view is RatingBar stars)
            {
                return stars.Rating + " of " + stars.NumStars + " stars";
            }
            if (view is CompoundButton check)
            {
                return (check.Checked ? "[x] " : "[ ] ") + Quote(check.Text);
            }
            if (view is EditText field)
            {
                return (string.IsNullOrEmpty(field.Text) ? "(" + field.Hint + ")" : Quote(field.Text)) + (field.Error == null ? string.Empty : " error: " + field.Error);
            }
            if (view is TextView label)
            {
                return !string.IsNullOrEmpty(label.Text) ? Quote(label.Text) : string.IsNullOrEmpty(label.Hint) ? null : "(" + label.Hint + ")";
            }
            return null;
        }

        static string Quote(string value) => "\"" + (value ?? string.Empty).Replace("\n", " ") + "\"";

        static IEnumerable<string> TextsOf(View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            if (view is TextView label && !string.IsNullOrEmpty(label.Text))
            {
                yield return label.Text.Replace("\n", " ");
            }
            foreach (var child in DeviceHost.Children(view))
            {
                foreach (var value in TextsOf(child))
                {
                    yield return value;
                }
            }
        }

        // The Forms page's elements, named by the page's fields that hold them (its x:Name fields).
        static Dictionary<Element, string> NamesOf(Xamarin.Forms.Page page)
        {
            var names = new Dictionary<Element, string>();
            for (var type = page.GetType(); type != null && type != typeof(Xamarin.Forms.Page); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(page) is Element element && !names.ContainsKey(element))
                    {
                        names[element] = field.Name;
                    }
                }
            }
            return names;
        }

        static void WriteElement(StringBuilder text, Element element, int depth, Dictionary<Element, string> names)
        {
            if (element is Xamarin.Forms.VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            names.TryGetValue(element, out var name);
            string shown = Shown(element);
            var list = element as Xamarin.Forms.ListView;
            if (name != null || shown != null || list != null)
            {
                text.Append(' ', depth * 2).Append(element.GetType().Name);
                if (name != null)
                {
                    text.Append(" #").Append(name);
                }
                if (shown != null)
                {
                    text.Append(' ').Append(shown);
                }
                depth++;
                if (list != null)
                {
                    var cells = list.TemplatedItems;
                    text.AppendLine(" (" + cells.Count + " items)");
                    for (int i = 0; i < cells.Count; i++)
                    {
                        text.Append(' ', depth * 2).Append('[').Append(i).Append("] ").AppendLine(string.Join(" | ", TextsOf(cells[i])));
                    }
                    return;
                }
                text.AppendLine();
            }
            foreach (var child in element.LogicalChildren)
            {
                WriteElement(text, child, depth, names);
            }
        }

        static string Shown(Element element)
        {
            switch (element)
            {
                case Xamarin.Forms.Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : Quote(label.Text);
                case Xamarin.Forms.Button button:
                    return Quote(button.Text);
                case Xamarin.Forms.Entry entry:
                    return string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : Quote(entry.Text);
                case Xamarin.Forms.Editor editor:
                    return string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : Quote(editor.Text);
                default:
                    return null;
            }
        }

        static IEnumerable<string> TextsOf(Element element)
        {
            if (element is Xamarin.Forms.VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            var shown = element is Xamarin.Forms.Label || element is Xamarin.Forms.Button ? Shown(element) : null;
            if (shown != null)
            {
                yield return shown.Trim('"');
            }
            foreach (var child in element.LogicalChildren)
            {
                foreach (var value in TextsOf(child))
                {
                    yield return value;
                }
            }
        }

        static IEnumerable<Xamarin.Forms.TapGestureRecognizer> TapsOf(Xamarin.Forms.View view)
        {
            for (Element element = view; element != null; element = element.Parent)
            {
                if (element is Xamarin.Forms.View target)
                {
                    var taps = target.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                    {
                        return taps;
                    }
                }
            }
            return Enumerable.Empty<Xamarin.Forms.TapGestureRecognizer>();
        }

        // ---- finding what a command names: an id (or a Forms page's field name), else a text ----

        object Find(string target)
        {
            var roots = new List<object>();
            foreach (var dialog in DeviceHost.Dialogs.Where(d => d.IsShowing).Reverse())
            {
                roots.Add(dialog.Window.DecorView);
            }
            var activity = DeviceHost.CurrentActivity;
            if (activity is FormsApplicationActivity forms && forms.CurrentPage != null)
            {
                roots.Add(forms.CurrentPage);
                roots.Add(activity.Window.DecorView);
            }
            else if (activity != null)
            {
                roots.Add(activity.Window.DecorView);
            }
            var candidates = roots.SelectMany(Visible).ToList();
            var names = activity is FormsApplicationActivity formsActivity && formsActivity.CurrentPage != null ? NamesOf(formsActivity.CurrentPage) : new Dictionary<Element, string>();
            // a view with no id and no text is named by its type and its place among those on the screen: EditText:2
            var typed = target.Split(':');
            int nth = typed.Length == 2 && int.TryParse(typed[1], out var place) ? place : 1;
            return candidates.FirstOrDefault(c => c is View v ? DeviceHost.IdName(v.Id) == target : c is Element e && names.TryGetValue(e, out var n) && n == target)
                ?? candidates.FirstOrDefault(c => string.Equals(TextOf(c), target, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(c => TextOf(c)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? candidates.Where(c => c.GetType().Name == typed[0]).Skip(nth - 1).FirstOrDefault()
                ?? throw new ArgumentException("nothing on the screen is " + target);
        }

        static string TextOf(object candidate)
        {
            switch (candidate)
            {
                case EditText field:
                    return string.IsNullOrEmpty(field.Text) ? field.Hint : field.Text;
                case TextView view:
                    return view.Text;
                case Xamarin.Forms.Label label:
                    return label.Text;
                case Xamarin.Forms.Button button:
                    return button.Text;
                default:
                    return null;
            }
        }

        static IEnumerable<object> Visible(object root)
        {
            if (root is View view)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    yield break;
                }
                yield return view;
                foreach (var child in DeviceHost.Children(view))
                {
                    foreach (var found in Visible(child))
                    {
                        yield return found;
                    }
                }
            }
            else if (root is Element element)
            {
                if (element is Xamarin.Forms.VisualElement visual && !visual.IsVisible)
                {
                    yield break;
                }
                yield return element;
                foreach (var child in element.LogicalChildren)
                {
                    foreach (var found in Visible(child))
                    {
                        yield return found;
                    }
                }
            }
        }

        // Counts the app's HTTP requests in flight (HttpClient reports them to DiagnosticListener), so that the
        // device waits for the server's answers before it prints the screen.
        sealed class RequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            int listening;

            public void Listen()
            {
                if (Interlocked.Exchange(ref listening, 1) == 0)
                {
                    DiagnosticListener.AllListeners.Subscribe(this);
                }
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref requestsInFlight);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref requestsInFlight);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
