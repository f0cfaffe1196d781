/*
 * Adapter that shows one square image per entry in thumbIds, loading each URL through the shared
 * Picasso instance, with a default image for empty entries.
 */
using System;
using System.Net;

using Android.Content;
using Android.Views;
using Android.Widget;
using FFImageLoading;

using Xamarin.Essentials;



using Square.Picasso;


namespace EventApp
{
    public class ImageAdapter : BaseAdapter
    {
        Context context;
        /// <summary>
        /// Image URLs, which may be URL-encoded. Count equals their number.
        /// </summary>
        string[] thumbIds;


        public ImageAdapter(Context c, string[] thumbIds)
        {
            this.context = c;
            this.thumbIds = thumbIds;
        }

        public override int Count
        {
            get { return this.thumbIds.Length; }
        }

        /// <summary>
        /// No item object is exposed, and every row reports id 0.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        // create a new ImageView for each item referenced by the Adapter
        public override View GetView(int position, View convertView, ViewGroup parent)
        {


            ImageView imageView;

            if (convertView == null)
            {  // if it's not recycled, initialize some attributes
                imageView = new ImageView(context);
                // New views are fixed at 150 by 150 pixels and center-cropped.
                imageView.LayoutParameters = new AbsListView.LayoutParams(150, 150);
                imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                imageView.SetPadding(0, 0, 0, 0);
            }
            else
            {
                imageView = (ImageView)convertView;
            }

            if (String.IsNullOrEmpty(this.thumbIds[position]))
            {

                // Cancelling first stops a pending load for a recycled view from overwriting the
                // default image.
                MyApp.picassoWithCache.CancelRequest(imageView);
                imageView.SetImageResource(Resource.Drawable.default_list_image);
            }
            else
            {

                // The entry is URL-decoded before it is loaded.
                MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(thumbIds[position])).Placeholder(Resource.Drawable.default_list_image).Into(imageView);

            }

            return imageView;

        }
    }
}
