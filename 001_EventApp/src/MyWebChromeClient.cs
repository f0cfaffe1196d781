/*
 * Handles file inputs in a WebView. When a page asks for files, OnShowFileChooser records the
 * request and, if camera and storage permissions are granted, PerformWebOpertation opens a system
 * chooser that offers document picking plus, where possible, a camera capture. Captured output
 * goes to a file in the app's external pictures directory, exposed through a FileProvider URI. The
 * pending callback and the capture URI sit in static fields, so every instance shares them and the
 * latest request overwrites them. When permissions are missing, the fragment is asked for them and
 * no chooser opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Provider;
using Android.Webkit;
using Android.Net;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using Java.Util;
using EventApp.HelperClasses;
using Environment = Android.OS.Environment;
using Activity = Android.App.Activity;
using AndroidX.Fragment.App;
using ResourcesApp = Android.Content.Res;

namespace EventApp
{
    #region MyWebChromeClient
    public class MyWebChromeClient : WebChromeClient
    {
        private  Context ctx;
        Fragment mFrag;
        /// <summary>
        /// MIME filter for the document picker, applied whatever types the page accepts.
        /// </summary>
        private static string file_type = "image/*";
        

        /// <summary>
        /// The chooser is launched with file_req_code, which holds 1 by default and is set from
        /// this value on the image path.
        /// </summary>
        public static int CAMERA_REQUEST = 1;
        public static int file_req_code = 1;
        public static int PERMISSION_REQUEST = 3;
        public  static  Android.Net.Uri picUri = null;
        private string cam_file_data = null;
        private const int STORAGE_REQUEST = 2;

        private const int MEDIA_TYPE_IMAGE = 1;
        private const int PIC_CROP = 12;
        public  static  Android.Webkit.IValueCallback file_data;
        public  static  Android.Webkit.IValueCallback file_path;

        public static Java.IO.File mediaStorageDir { get; set; }
        private static Java.IO.File mediaFile;
        public Android.Webkit.WebView _webView;
        public Android.Webkit.IValueCallback _filePathCallback;
        public WebChromeClient.FileChooserParams _fileChooserParams;
        bool multiple_files = true;

        public MyWebChromeClient(Context ctx , Fragment frag)
        {
            this.ctx = ctx;
            this.mFrag = frag;
        }
        public void PerformWebOpertation(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            Intent takePictureIntent = null;
            Intent takeVideoIntent = null;
            bool acceptsVideo = false;
            bool acceptsImages = false;

            file_path = filePathCallback;
            var acceptTypes = fileChooserParams.GetAcceptTypes();
            foreach (string item in acceptTypes)
            {
                var splitTypes = item.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var AcceptTypeValue in splitTypes)
                {
                    switch (AcceptTypeValue)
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

            // An input with no accept attribute yields an empty array, which is treated as
            // accepting everything.
            if (fileChooserParams.GetAcceptTypes().Length == 0)
            {
                acceptsImages = true;
                acceptsVideo = true;
            }

            // Video capture is only prepared when images are not accepted, so a page that accepts
            // both gets only a photo-capture option.
            if (acceptsImages)
            {
                file_req_code = CAMERA_REQUEST;
                takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                if (takePictureIntent.ResolveActivity(ctx.PackageManager) != null)
                {
                    try
                    {
                        // Creating the output URI can throw. On failure the capture intent is
                        // dropped below, and only the document picker is offered.
                        picUri = getOutputMediaFileUri(MEDIA_TYPE_IMAGE, "");
                        takePictureIntent.PutExtra("PhotoPath", cam_file_data);
                    }
                    catch (Java.Lang.Exception ex)
                    {
                        picUri = null;
                        Android.Util.Log.Error("TAG", "Image file creation failed", ex);
                    }
                    if (picUri != null)
                    {
                        // Keeps a file: form of the capture path on this instance.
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
                    Java.IO.File videoFile = null;
                    try
                    {
                        videoFile = create_video();
                    }
                    catch (Java.IO.IOException ex)
                    {
                        Android.Util.Log.Error("Video", "Video file creation failed", ex);
                    }
                    if (videoFile != null)
                    {
                        cam_file_data = "file:" + videoFile.AbsolutePath;
                        // The authority must match a provider declared for the package, otherwise
                        // GetUriForFile throws.
                        picUri = FileProvider.GetUriForFile(ctx, Android.App.Application.Context.PackageName + ".fileprovider", videoFile);
                        takeVideoIntent.PutExtra(MediaStore.ExtraOutput, picUri);
                    }
                    else
                    {
                        cam_file_data = null;
                        takeVideoIntent = null;
                    }
                }
            }
            // ACTION_GET_CONTENT with CATEGORY_OPENABLE limits results to content that can be
            // opened as a stream.
            Intent contentSelectionIntent = new Intent(Intent.ActionGetContent);
            contentSelectionIntent.AddCategory(Intent.CategoryOpenable);
            contentSelectionIntent.SetType(file_type);
            if (multiple_files)
            {
                contentSelectionIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            }
            // An empty array is passed when no capture intent was kept, so the chooser then lists
            // only the picker.
            Intent[] intentArray;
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
            // Capture intents appear in the chooser as extra entries next to the document picker.
            chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentArray);

            (ctx as Activity).StartActivityForResult(chooserIntent, file_req_code);
        }
        /// <summary>
        /// Returning true tells the WebView that the app has taken the callback and will answer it.
        /// On an exception the callback is answered with null, which releases the page's input so
        /// it can be used again. When permissions are missing, nothing answers the callback here;
        /// it stays in _filePathCallback together with the params.
        /// </summary>
        public override bool OnShowFileChooser(Android.Webkit.WebView webView, Android.Webkit.IValueCallback filePathCallback, Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            try
            {
                _webView = webView;
                _filePathCallback = filePathCallback;
                _fileChooserParams = fileChooserParams;
                if (File_Permissions())
                {
                    PerformWebOpertation(webView, filePathCallback, fileChooserParams);
                }
                return true;
            }
            catch (Exception ex)
            {
                filePathCallback?.OnReceiveValue(null);
                return true;
            }
        }

        /// <summary>
        /// Returns true only when camera, read-storage and write-storage are all granted. If a
        /// rationale should be shown (for camera, or for both storage permissions), the user is
        /// sent to settings instead. Otherwise one group is requested, storage first. If all three
        /// are missing, this call requests only the two storage permissions, and camera waits for a
        /// later call. Whenever a request is made, the method returns false.
        /// </summary>
        private bool File_Permissions()
        {
            if (ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted && (ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted && ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted))
            {
                return true;
            }
            else if (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Android.Manifest.Permission.Camera) || (ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Android.Manifest.Permission.ReadExternalStorage) && ActivityCompat.ShouldShowRequestPermissionRationale((Activity)ctx, Android.Manifest.Permission.WriteExternalStorage)))
            {
                SettingHelper.GotoSetting((Activity)ctx, ctx.Resources.GetString(Resource.String.permission_denied_string));
                return false;
            }
            List<string> listPermissionsNeeded = new List<string>();
            if (ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted || ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                listPermissionsNeeded.AddRange(new List<string>() { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage });
            }
            else if (ctx.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                listPermissionsNeeded.Add(Android.Manifest.Permission.Camera);

            }
            if (listPermissionsNeeded.Count > 0)
            {
                // The request goes through the fragment, so its result arrives in that fragment's
                // permission callback with code 3.
                mFrag.RequestPermissions(listPermissionsNeeded.ToArray(), PERMISSION_REQUEST);
            }
            return false;
        }
        private Java.IO.File create_video()
        {
            try
            {
                string file_name = new Java.Text.SimpleDateFormat("yyyy_mm_ss").Format(new Java.Util.Date());

                string new_name = "file_" + file_name + "_";
                Java.IO.File sd_directory = ctx.GetExternalFilesDir(Environment.DirectoryPictures);
                // CreateTempFile adds a generated part to the prefix, which keeps names unique
                // even when the formatted time repeats. Any failure returns null.
                return Java.IO.File.CreateTempFile(new_name, ".3gp", sd_directory);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private Android.Net.Uri getOutputMediaFileUri(int type, String suffix = "")
        {
            return FileProvider.GetUriForFile(ctx,
            Android.App.Application.Context.PackageName + ".fileprovider", getOutputMediaFile(type, suffix));
        }

        /// <summary>
        /// Creates the pictures directory if needed and returns a File named "IMG_" plus a
        /// yyyyMMdd_HHmmss timestamp, the suffix and ".jpg". The file itself is not created on disk
        /// here. Types other than MEDIA_TYPE_IMAGE give null.
        /// </summary>
        private Java.IO.File getOutputMediaFile(int type, String suffix = "")
        {
            mediaStorageDir = ctx.GetExternalFilesDir(Environment.DirectoryPictures);
            if (!mediaStorageDir.Exists())
            {
                mediaStorageDir.Mkdirs();
            }
            string timeStamp = new Java.Text.SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Java.Util.Date());
            if (type == MEDIA_TYPE_IMAGE)
            {
                mediaFile = new Java.IO.File(mediaStorageDir.Path + Java.IO.File.Separator +
                "IMG_" + timeStamp + suffix + ".jpg");
            }
            else
            {
                return null;
            }
            return mediaFile;
        }

        public override void OnPermissionRequest(PermissionRequest request)
        {
            // Page permission requests are passed on to the base WebChromeClient unchanged.
            base.OnPermissionRequest(request);
        }

    }
    #endregion
}
