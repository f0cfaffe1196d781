// Stand-in for Xamarin.Forms (not served by NuGet here): MessagingCenter, DependencyService, Device (its main
// thread is the device's main loop once Forms.Init has run), commands, gestures, animations, accessibility.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public object Subscriber;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly Dictionary<Tuple<string, Type, Type>, List<Subscription>> subscriptions = new Dictionary<Tuple<string, Type, Type>, List<Subscription>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Send(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Send(message, typeof(TSender), null, sender, null);
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Subscribe(message, typeof(TSender), typeof(TArgs), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Subscribe(message, typeof(TSender), null, subscriber, source, (s, a) => callback((TSender)s));
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Unsubscribe(message, typeof(TSender), typeof(TArgs), subscriber);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Unsubscribe(message, typeof(TSender), null, subscriber);
        }

        static void Send(string message, Type senderType, Type argsType, object sender, object args)
        {
            List<Subscription> list;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(Tuple.Create(message, senderType, argsType), out list))
                {
                    return;
                }
                list = list.ToList();
            }
            foreach (var subscription in list)
            {
                if (subscription.Source == null || subscription.Source == sender)
                {
                    subscription.Callback(sender, args);
                }
            }
        }

        static void Subscribe(string message, Type senderType, Type argsType, object subscriber, object source, Action<object, object> callback)
        {
            var key = Tuple.Create(message, senderType, argsType);
            lock (subscriptions)
            {
                List<Subscription> list;
                if (!subscriptions.TryGetValue(key, out list))
                {
                    subscriptions[key] = list = new List<Subscription>();
                }
                list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
            }
        }

        static void Unsubscribe(string message, Type senderType, Type argsType, object subscriber)
        {
            lock (subscriptions)
            {
                List<Subscription> list;
                if (subscriptions.TryGetValue(Tuple.Create(message, senderType, argsType), out list))
                {
                    list.RemoveAll(s => s.Subscriber == subscriber);
                }
            }
        }
    }

    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            lock (registered)
            {
                registered.Add(typeof(T));
            }
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (registered)
            {
                implementations[typeof(T)] = typeof(TImpl);
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (registered)
            {
                instances[typeof(T)] = instance;
            }
        }

        // The one instance of the type registered for T (or of the first registered type that is a T).
        public static T Get<T>() where T : class
        {
            lock (registered)
            {
                object instance;
                if (instances.TryGetValue(typeof(T), out instance))
                {
                    return (T)instance;
                }
                Type type;
                if (!implementations.TryGetValue(typeof(T), out type))
                {
                    type = registered.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                }
                if (type == null)
                {
                    return null;
                }
                instance = Activator.CreateInstance(type, true);
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        // Set by Forms.Init to the device's main loop.
        internal static SynchronizationContext MainThread;

        public static string RuntimePlatform
        {
            get { return Android; }
        }

        public static TargetPlatform OS
        {
            get { return TargetPlatform.Android; }
        }

        public static TargetIdiom Idiom { get; internal set; } = TargetIdiom.Phone;

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
        {
            return Android;
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (MainThread == null)
            {
                action();
                return;
            }
            MainThread.Post(_ => action(), null);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                bool again = true;
                while (again)
                {
                    await Task.Delay(interval);
                    var result = new TaskCompletionSource<bool>();
                    BeginInvokeOnMainThread(() => result.SetResult(callback()));
                    again = await result.Task;
                }
            });
        }

        public static class Styles
        {
            public static readonly Style ListItemDetailTextStyle = new Style(typeof(Label));
        }
    }

    public sealed class Command : ICommand
    {
        readonly Action execute;

        public Command(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    public interface IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : IGestureRecognizer
    {
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public sealed class Easing
    {
        public static readonly Easing Linear = new Easing();
        public static readonly Easing SinIn = new Easing();
    }

    public sealed class Animation
    {
        readonly Action<double> callback;
        readonly double end;

        public Animation(Action<double> callback, double start, double end)
        {
            this.callback = callback;
            this.end = end;
        }

        // No frames are drawn here: the animated value takes its end value on the main thread.
        public void Commit(IAnimatable owner, string name, uint rate, uint length, Easing easing)
        {
            Device.BeginInvokeOnMainThread(() => callback(end));
        }
    }

    public static class AutomationProperties
    {
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties));
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties));
        public static readonly BindableProperty HelpTextProperty = BindableProperty.CreateAttached("HelpText", typeof(string), typeof(AutomationProperties));
    }
}
