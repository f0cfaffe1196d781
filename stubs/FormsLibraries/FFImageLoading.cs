// Stand-in for FFImageLoading and FFImageLoading.Forms (not served by NuGet here): the cached image view keeps
// its source (the URL or file it shows) and settings; the image service keeps its configuration.
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    using FFImageLoading.Work;

    public class CircleTransformation : ITransformation
    {
        public string Key
        {
            get { return "CircleTransformation"; }
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool AllowUpscale { get; set; }
        public bool BitmapOptimizations { get; set; }
        public bool ExecuteCallbacksOnUIThread { get; set; }
        public HttpClient HttpClient { get; set; }
    }
}

namespace FFImageLoading
{
    using FFImageLoading.Config;

    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }
    }
}

namespace FFImageLoading.Forms
{
    using FFImageLoading.Work;

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(CachedImage));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect { get; set; }
        public bool IsOpaque { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public bool BitmapOptimizations { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}
