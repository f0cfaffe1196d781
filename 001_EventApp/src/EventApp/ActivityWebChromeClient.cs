/*
 * Handles file-chooser requests from a WebView by opening an Android chooser that offers either a
 * camera capture or a picker for existing content. OnShowFileChooser stores the WebView, callback
 * and parameters on WebviewActivity's static fields, then runs File_Permissions; only when camera
 * and both storage permissions are already granted does it call PerformWebOpertation. That method
 * reads the accepted MIME types, prepares at most one capture intent that writes into the app's
 * external Pictures directory through the package's FileProvider, and starts the chooser for a
 * result. The callback and the capture URI are kept in public static fields.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Widget;
using AndroidX.Core.Content;
using Java.IO;
using Java.Text;
using Java.Util;
using System;
using System.Linq;
using Android.Webkit;

namespace EventApp
{
    public class ActivityWebChromeClient : WebChromeClient
	{
        Context ctx;
        /// <summary>
        /// Holds a "file:"-prefixed path to the capture target just prepared, or null when no
        /// target could be made.
        /// </summary>
        private string cam_file_data = null;
        public static IValueCallback file_data;
        /// <summary>
        /// Set to the WebView's callback on each PerformWebOpertation call; being static, it is
        /// shared by every instance.
        /// </summary>
        public static IValueCallback file_path;
        public static int CAMERA_REQUEST = 1;
        private const int STORAGE_REQUEST = 2;
        public static int PERMISSION_REQUEST = 3;
        private const int MEDIA_TYPE_IMAGE = 1;
        /// <summary>
        /// FileProvider content URI of the most recent capture target, photo or video.
        /// </summary>
        public static Android.Net.Uri picUri = null;
        private const int PIC_CROP = 12;
        private static File mediaFile = null;
        public static File mediaStorageDir { get; set; } = null;
        /// <summary>
        /// Request code passed to StartActivityForResult; only the image branch assigns it, so
        /// otherwise it keeps its last value, initially 1.
        /// </summary>
        public static int file_req_code = 1;
        /// <summary>
        /// As set here, the content picker allows multiple selection and shows only images,
        /// whatever types the page accepts.
        /// </summary>
        private bool multiple_files = true;
        private static string file_type = "image/*";
        public ActivityWebChromeClient(Context ctx)
        {
            this.ctx = ctx;
        }
        public void PerformWebOpertation(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            //Continue the web operation 
            Intent takePictureIntent = null;
            Intent takeVideoIntent = null;
            Intent contentSelectionIntent;
            Intent[] intentArray;
            bool acceptsVideo = false;
            bool acceptsImages = false;


            file_path = filePathCallback;
            string[] acceptTypes = fileChooserParams.GetAcceptTypes();
            foreach (string acceptType in acceptTypes)
            {
                string[] arraySplitted = acceptType.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string fileType in arraySplitted)
                {
                    switch (fileType)
                    {
                        case "*/*":
                            acceptsImages = true;
                            acceptsVideo = true;
                            break;
                        case "image/*":
                            acceptsImages = true;
                            break;
                        case "video/*":
                            acceptsVideo = true;
                            break;
                    }
                }

            }

            // With no accept types at all, both images and video count as accepted.
            if (fileChooserParams.GetAcceptTypes().Length == 0)
            {
                acceptsImages = true;
                acceptsVideo = true;
            }

            // Video is an else-if, so a page accepting both images and video gets only the photo
            // capture; the video intent is built only when images are not accepted.
            if (acceptsImages)
            {
                file_req_code = CAMERA_REQUEST;
                takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                // ResolveActivity returns null when no app can handle the capture; file creation
                // is then skipped, but the intent stays non-null and is still offered.
                if (takePictureIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    // Create the File where the photo should go
                    try
                    {
                        picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE);
                        takePictureIntent.PutExtra("PhotoPath", cam_file_data);
                    }
                    catch (IOException ex)
                    {
                        // Error occurred while creating the File
                        Android.Util.Log.Error("TAG", "Image file creation failed", ex);
                    }
                    // Without a capture URI the intent is dropped, so the chooser never offers a
                    // camera with nowhere to write.
                    if (picUri != null)
                    {
                        cam_file_data = "file:" + picUri.Path;
                        takePictureIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takePictureIntent = null;
                    }

                }
            }
            else if (acceptsVideo)
            {
                takeVideoIntent = new Intent(MediaStore.ActionVideoCapture);
                if (takeVideoIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    File videoFile = null;
                    try
                    {
                        videoFile = create_video();
                    }
                    catch (IOException ex)
                    {
                        Android.Util.Log.Error("Video", "Video file creation failed", ex);
                    }
                    if (videoFile != null)
                    {
                        cam_file_data = "file:" + videoFile.AbsolutePath;
                        // Uses the same "<package>.fileprovider" authority as
                        // getOutputMediaFileUri.
                        picUri = AndroidX.Core.Content.FileProvider.GetUriForFile(ctx, Android.App.Application.Context.PackageName + ".fileprovider", videoFile);
                        takeVideoIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takeVideoIntent = null;
                    }

                }

            }
            // The base choice of the chooser: pick any openable item matching file_type.
            contentSelectionIntent = new Intent(Intent.ActionGetContent);
            contentSelectionIntent.AddCategory(Intent.CategoryOpenable);
            contentSelectionIntent.SetType(file_type);
            if (multiple_files)
            {
                contentSelectionIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            }
            // Collects the extra choices shown beside the picker; when both capture intents are
            // null the array is empty and only the picker remains.
            if (takePictureIntent != null && takeVideoIntent != null)
            {
                intentArray = new Intent[] { takePictureIntent, takeVideoIntent };
            }
            else if (takePictureIntent != null)
            {
                intentArray = new Intent[] { takePictureIntent };
            }
            else if (takeVideoIntent != null)
            {
                intentArray = new Intent[] { takeVideoIntent };
            }
            else
            {
                intentArray = new Intent[0];
            }

            Intent chooserIntent = new Intent(Intent.ActionChooser);
            chooserIntent.PutExtra(Intent.ExtraIntent, contentSelectionIntent);
            chooserIntent.PutExtra(Intent.ExtraTitle, "File chooser");
            // Passed as IParcelable[] so PutExtra stores a parcelable array, the form
            // ExtraInitialIntents expects.
            IParcelable[] initialIntents = intentArray;
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, initialIntents);
            ((Activity)ctx).StartActivityForResult(chooserIntent, file_req_code);
        }
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            try
            {
                // The request is stored on WebviewActivity before the permission check runs.
                WebviewActivity._webView = webView;
                WebviewActivity._filePathCallback = filePathCallback;
                WebviewActivity._fileChooserParams  = fileChooserParams;
                WebviewActivity._fileChooserParams = fileChooserParams;

                if (File_Permissions())
                {
                    PerformWebOpertation(webView, filePathCallback, fileChooserParams);
                }
                // Returning true tells the WebView the request is being handled; when permissions
                // are missing, the callback is not answered here.
                return true;
            }
            catch (Exception)
            {
                // On any exception the callback receives null, which cancels the request so the
                // WebView can open a chooser again.
                filePathCallback?.OnReceiveValue(null);
                return true;
            }

        }

        /// <summary>
        /// Returns true only when camera, read-storage and write-storage permissions are all
        /// granted; otherwise it sends the user to settings or requests permissions, and returns
        /// false in both cases.
        /// </summary>
        private bool File_Permissions()
        {
            if (ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted &&
                ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return true;
            }

            // If a rationale should be shown for the camera, or for both storage permissions, the
            // user is sent to settings with the permission_storage message instead of being
            // prompted again.
            if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.Camera) ||
                (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.ReadExternalStorage) &&
                AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Manifest.Permission.WriteExternalStorage)))
            {
                EventApp.HelperClasses.SettingHelper.GotoSetting((Activity)ctx, ctx.Resources.GetString(Resource.String.permission_storage));
                return false;
            }

            System.Collections.Generic.List<string> req = new System.Collections.Generic.List<string>();

            // Only one group is requested per call: the storage pair if either storage permission
            // is missing, otherwise the camera. A user missing all three is asked for storage
            // first and for the camera on a later call.
            if ((ctx.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != Permission.Granted) || 
                (ctx.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted))
            {
                var list = new System.Collections.Generic.List<string>()
                {
                Manifest.Permission.WriteExternalStorage,
                Manifest.Permission.ReadExternalStorage
                };
                req.AddRange(list);
            }
            else if (ctx.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
            {
                req.Add(Manifest.Permission.Camera);
            }

            if (req.Count > 0)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions((Activity)ctx, req.ToArray(), PERMISSION_REQUEST);
            }
            // Reached after a request too, so the caller never proceeds in the same call.
            return false;
        }

        /// <summary>
        /// CreateTempFile makes an empty file named from the prefix, random digits and ".3gp" in
        /// the app's external Pictures directory; any exception yields null, which
        /// PerformWebOpertation treats as having no video target.
        /// </summary>
        private File create_video()
        {
            try
            {
                string file_name = new SimpleDateFormat("yyyy_mm_ss").Format(new Date());
                string new_name = "file_" + file_name + "_";
                File sdDir = ctx.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
                return Java.IO.File.CreateTempFile(new_name, ".3gp", sdDir);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Wraps the file from getOutputMediaFile in a content URI under the package's FileProvider
        /// authority.
        /// </summary>
        private Android.Net.Uri getOutputMediaFileUri(int type, string suffix = "")
        {
            return AndroidX.Core.Content.FileProvider.GetUriForFile(ctx, Android.App.Application.Context.PackageName + ".fileprovider", getOutputMediaFile(type, suffix));
        }
        /// <summary>
        /// Creates the Pictures directory if needed and builds a File named
        /// IMG_&lt;yyyyMMdd&gt;_&lt;HHmmss&gt;&lt;suffix&gt;.jpg there without creating it on disk;
        /// it updates the static mediaStorageDir and mediaFile, and any type other than
        /// MEDIA_TYPE_IMAGE returns null.
        /// </summary>
        private File getOutputMediaFile(int type, string suffix = "")
        {
            mediaStorageDir = ctx.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            if (!mediaStorageDir.Exists())
            {
                mediaStorageDir.Mkdirs();
            }

            // Create the mediafile
            string timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
            if (type == MEDIA_TYPE_IMAGE)
            {
                mediaFile = new File(mediaStorageDir.Path + File.Separator + "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }

            return mediaFile;
        }
        /// <summary>
        /// Web content permission requests get the base WebChromeClient handling.
        /// </summary>
        public override void OnPermissionRequest(PermissionRequest request)
        {
            base.OnPermissionRequest(request);
        }
    }
}
