using System;
using System.IO;
using System.Net.Http;
using Android.Graphics;

namespace EventApp
{
    public partial class ZoomImgActivity
    {
        // Reads the size of the picture (kept in the cache) to turn the screen to the picture's orientation.
        private void ReadImageSize(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    return;

                string path = System.IO.Path.Combine(CacheDir.AbsolutePath, "zoom_" + Math.Abs(url.GetHashCode()));
                if (!File.Exists(path))
                {
                    using (var client = new HttpClient())
                    {
                        File.WriteAllBytes(path, client.GetByteArrayAsync(url).Result);
                    }
                }

                var bitmap = BitmapFactory.DecodeFile(path);
                if (bitmap != null)
                {
                    ImgWidth = bitmap.Width;
                    ImgHeight = bitmap.Height;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Zoom image Error : " + ex?.Message);
            }
        }
    }
}
