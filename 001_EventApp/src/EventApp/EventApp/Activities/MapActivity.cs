using System;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;

namespace EventApp
{
    // The place of a program or an information item on the map (Latitude, Longitude, its Title and Address).
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MapActivity : Activity, IOnMapReadyCallback
    {
        private const int MapContainerId = 0x7f0e0001;
        private LatLng position;
        private string title;
        private string address;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            position = new LatLng(Intent.GetDoubleExtra("Latitude", 0), Intent.GetDoubleExtra("Longitude", 0));
            title = Intent.GetStringExtra("Title");
            address = Intent.GetStringExtra("Address");

            var container = new FrameLayout(this) { Id = MapContainerId };
            SetContentView(container);

            var mapFragment = MapFragment.NewInstance(new GoogleMapOptions());
            var transaction = FragmentManager.BeginTransaction();
            transaction.Add(MapContainerId, mapFragment, "map");
            transaction.Commit();
            mapFragment.GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            googleMap.MapType = GoogleMap.MapTypeNormal;
            var marker = new MarkerOptions();
            marker.SetPosition(position);
            marker.SetTitle(string.IsNullOrEmpty(title) ? address : title);
            googleMap.AddMarker(marker);
            googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(position, 16));
        }
    }
}
