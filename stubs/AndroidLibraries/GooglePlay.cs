// Stand-in for Google Play services (Android.Gms.Tasks, Android.Gms.Extensions, Android.Gms.Maps) and Firebase
// Dynamic Links (not served by NuGet here). A task completes on the device's main loop; its listeners run there in the
// order they were added, and `await` on it (Android.Gms.Extensions) resumes after them with its result. A dynamic
// link is the data of the intent that opened the app, if it has any. A map keeps its markers and camera; the map
// fragment hands it to its callback on the main loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener : Java.Lang.IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener : Java.Lang.IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public class Task : Java.Lang.Object
    {
        readonly List<Action> listeners = new List<Action>();

        public bool IsComplete { get; private set; }

        public bool IsSuccessful
        {
            get { return IsComplete && Exception == null; }
        }

        public Java.Lang.Object Result { get; private set; }

        public Java.Lang.Exception Exception { get; private set; }

        public Task AddOnSuccessListener(Activity activity, IOnSuccessListener listener)
        {
            AddListener(() =>
            {
                if (IsSuccessful)
                {
                    listener.OnSuccess(Result);
                }
            });
            return this;
        }

        public Task AddOnFailureListener(Activity activity, IOnFailureListener listener)
        {
            AddListener(() =>
            {
                if (!IsSuccessful)
                {
                    listener.OnFailure(Exception);
                }
            });
            return this;
        }

        // Runs the listener on the main loop once the task is complete.
        internal void AddListener(Action listener)
        {
            lock (listeners)
            {
                if (!IsComplete)
                {
                    listeners.Add(listener);
                    return;
                }
            }
            new Handler(Looper.MainLooper).Post(listener);
        }

        // Completes the task on the main loop (with a result, or failed with an exception).
        internal void CompleteOnMainLoop(Func<Java.Lang.Object> work)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    Result = work();
                }
                catch (Java.Lang.Exception e)
                {
                    Exception = e;
                }
                Action[] toRun;
                lock (listeners)
                {
                    IsComplete = true;
                    toRun = listeners.ToArray();
                    listeners.Clear();
                }
                foreach (var listener in toRun)
                {
                    listener();
                }
            });
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            var completion = new System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object>();
            task.AddListener(() =>
            {
                if (task.IsSuccessful)
                {
                    completion.SetResult(task.Result);
                }
                else
                {
                    completion.SetException(task.Exception);
                }
            });
            return completion.Task.GetAwaiter();
        }
    }
}

namespace Firebase.DynamicLinks
{
    public class PendingDynamicLinkData : Java.Lang.Object
    {
        internal PendingDynamicLinkData(Android.Net.Uri link)
        {
            Link = link;
        }

        public Android.Net.Uri Link { get; }
    }

    public class FirebaseDynamicLinks : Java.Lang.Object
    {
        public static FirebaseDynamicLinks Instance { get; } = new FirebaseDynamicLinks();

        public Android.Gms.Tasks.Task GetDynamicLink(Intent intent)
        {
            var task = new Android.Gms.Tasks.Task();
            task.CompleteOnMainLoop(() => intent.Data != null ? new PendingDynamicLinkData(intent.Data) : null);
            return task;
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString()
        {
            return "lat/lng: (" + Latitude + "," + Longitude + ")";
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
        }

        public LatLng Position { get; }
        public string Title { get; }
    }

    public class CameraPosition : Java.Lang.Object
    {
        internal CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback : Java.Lang.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position)
        {
            Position = position;
        }

        internal CameraPosition Position { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(new CameraPosition(latLng, zoom));
        }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        readonly List<Marker> markers = new List<Marker>();

        internal GoogleMap()
        {
        }

        public int MapType { get; set; } = MapTypeNormal;
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; }
        public IReadOnlyList<Marker> Markers => markers;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            markers.Add(marker);
            return marker;
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Position;
        }
    }

    public class GoogleMapOptions : Java.Lang.Object
    {
        internal int MapType { get; private set; } = GoogleMap.MapTypeNormal;
        internal bool ZoomControlsEnabled { get; private set; } = true;
        internal bool CompassEnabled { get; private set; } = true;

        public GoogleMapOptions InvokeMapType(int mapType)
        {
            MapType = mapType;
            return this;
        }

        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled)
        {
            ZoomControlsEnabled = enabled;
            return this;
        }

        public GoogleMapOptions InvokeCompassEnabled(bool enabled)
        {
            CompassEnabled = enabled;
            return this;
        }
    }

    public class MapFragment : Android.App.Fragment
    {
        readonly GoogleMap map = new GoogleMap();

        public static MapFragment NewInstance(GoogleMapOptions options)
        {
            var fragment = new MapFragment();
            fragment.map.MapType = options.MapType;
            fragment.map.UiSettings.ZoomControlsEnabled = options.ZoomControlsEnabled;
            fragment.map.UiSettings.CompassEnabled = options.CompassEnabled;
            return fragment;
        }

        // The map's surface (nothing is drawn on this device).
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return new FrameLayout(inflater.Context);
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(map));
        }
    }
}
