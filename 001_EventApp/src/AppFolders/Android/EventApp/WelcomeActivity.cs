/*
 * Lists the apps saved in the local subscription database and lets the user add more by code,
 * either from an inline text box with a search icon or from a dialog opened by the continue
 * button. Both add paths check connectivity, turn the code into an identifier through
 * LauncherAPIClient, fetch the app's info, and store it with LauncherApp.AddAppToMyApps. They then
 * reload the list and report the outcome in an OK dialog. Tapping a row makes that app current,
 * awaits database setup and an info request, then starts AppSplachActivity. tableItems is shared:
 * reloadApps replaces it, and the row tap and the chat-push start index into it by list position.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Widget;
using EventApp.Adapter;
using Android.Content.PM;
using System;
using EventApp.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using RenleDex.LauncherLib.Models;
using System.Linq;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.API;
using EventApp.Core.HelperClasses;
using EventApp.Core;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using EventApp.CustomAndHud;
using RenleDex.LauncherLib.DB;
using Android.Net;
using Android.Runtime;
using System.Net.Sockets;
using Android.Views.InputMethods;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait,
      Theme = "@style/Theme.NoOverlay", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class WelcomeActivity : Activity
    {
        TextView lblAddEvent_Subheader, emptyList, imageSearchIcon;
        Button BtnContinue;
        ListView listView;
        WelcomeListAdapter adapter;
        LinearLayout LinearHeaderLayout, RelativeMainLayout;
        /// <summary>
        /// Refreshed inside each add-by-code handler just before its connectivity check, so the
        /// check reflects the network at the moment of the tap.
        /// </summary>
        ConnectivityManager connectivityManager;
        NetworkInfo activeConnection;
        /// <summary>
        /// Holds the rows in the same order the adapter shows them, so a list position indexes
        /// straight into it; reloadApps swaps in a fresh list from the database.
        /// </summary>
        List<MySubscribedApp> tableItems = new List<MySubscribedApp>();
        EditText mTxtAppCode;
        RelativeLayout relativeLaterLayout;
        /// <summary>
        /// Builds the screen, wires every handler and loads the list; when started from a chat push
        /// that names an app, it then simulates a tap on that app's row.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Android requires window features to be requested before content is set, so this must
            // stay ahead of SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Runs before the layout is inflated so that text sizes resolved during inflation
            // already see the capped font scale.
            SetTabletFontScaling();

            SetContentView(Resource.Layout.activity_welcome);

            Util.StatusBarColor(this);

            var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;

            lblAddEvent_Subheader = FindViewById<TextView>(Resource.Id.lblAddEvent_Subheader);
            BtnContinue = FindViewById<Button>(Resource.Id.BtnContinue);
            imageSearchIcon = FindViewById<TextView>(Resource.Id.imageSearchIcon);
            mTxtAppCode = FindViewById<EditText>(Resource.Id.mTxtAppCode);
            listView = FindViewById<ListView>(Resource.Id.listView);
            emptyList = FindViewById<TextView>(Resource.Id.emptyList);
            emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Italic);

            LinearHeaderLayout = FindViewById<LinearLayout>(Resource.Id.LinearHeaderLayout);
            RelativeMainLayout = FindViewById<LinearLayout>(Resource.Id.RelativeMainLayout);

            relativeLaterLayout = FindViewById<RelativeLayout>(Resource.Id.relativeLaterLayout);
            // This private-use code point shows as an icon only because the icon typeface is
            // applied to the view two lines below.
            imageSearchIcon.Text = "\uf002";
            imageSearchIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.text_color_primary));
            imageSearchIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

            // Tapping the header hides the soft keyboard, using the root view's window token with
            // no flags.
            LinearHeaderLayout.Click += delegate
            {
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
            };

            // Starts hidden; its click handler still hides the keyboard whenever the layout is
            // made visible.
            relativeLaterLayout.Visibility = ViewStates.Gone;

            relativeLaterLayout.Click += delegate
            {
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
            };

            lblAddEvent_Subheader.SetTextColor(Util.GetColorEx(this, Resource.Color.text_color_primary));
            lblAddEvent_Subheader.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);


            BtnContinue.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

            // Fills tableItems before the chat-push lookup at the end of this method, which
            // searches that list.
            reloadApps();

            // When the user's font scale is above Util.FontScaleFactor, the subheader gets 15 px
            // side margins to leave room for larger text; this requires the subheader's parent to
            // be a RelativeLayout.
            float currentScale = Resources.Configuration.FontScale;
            if (currentScale > Util.FontScaleFactor)
            {
                RelativeLayout.LayoutParams sldHeaderLP = lblAddEvent_Subheader.LayoutParameters as RelativeLayout.LayoutParams; // depends on your layout type
                sldHeaderLP.RightMargin = 15;
                sldHeaderLP.LeftMargin = 15;
            }
            // Each tap hides the keyboard and shows a loading overlay, then makes the tapped app
            // current and navigates to its splash screen.
            listView.ItemClick += (s, e) =>
            {
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

                // A failure to show the loading overlay is ignored, so navigation still goes
                // ahead.
                try
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black);
                }
                catch(Exception)
                {

                }

                // The async lambda runs on the main thread and awaits database setup and the info
                // request in turn, so the splash screen opens only after both finish.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    // The current app record and its numeric id both come from the tapped row;
                    // Convert.ToInt32 needs EncryptedAppId to be a plain integer string, for
                    // example "42" gives 42.
                    LauncherPreferences.getInstance().CurrentApp = new MySubscribedApp(tableItems.ElementAt(e.Position).EncryptedAppId.ToString(), tableItems.ElementAt(e.Position).Name, tableItems.ElementAt(e.Position).IconUrl);
                    LauncherPreferences.getInstance().SetCurrentAppId(Convert.ToInt32(tableItems.ElementAt(e.Position).EncryptedAppId));
                    await DBFactory.Database();
                    Utils.ShowProgramsInLocalTimeZone = false;

                    var result = await APIClient.getInstance().GetApplicationInfo(tableItems.ElementAt(e.Position).EncryptedAppId);

                    // The splash activity receives the row's EncryptedAppId under the
                    // "activeAppId" extra.
                    Intent i = new Intent(this, typeof(AppSplachActivity));
                    i.SetFlags(ActivityFlags.ClearTask);
                    i.PutExtra("activeAppId", tableItems.ElementAt(e.Position).EncryptedAppId);
                    StartActivity(i);
                });
            };

            // The lookup runs on a pool thread through Task.Run, where blocking on .Result does
            // not stall the UI; every dialog is marshalled back with RunOnUiThread.
            imageSearchIcon.Click += async (s, e) =>
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black);

                await Task.Run(async () =>
                {
                    connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                    activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null && activeConnection.IsConnected)
                    {
                        // An empty code skips the network and prompts the user to enter one.
                        if (!string.IsNullOrEmpty(mTxtAppCode.Text.ToString()))
                        {
                            // Two-step lookup: the code maps to an identifier string, and a null
                            // or empty identifier means no app has that code; the identifier then
                            // yields the app's id, name and icon.
                            var result = LauncherAPIClient.GetContainerAppByCode(mTxtAppCode.Text.ToString()).Result;
                            if (!string.IsNullOrEmpty(result))
                            {
                                var appResult = LauncherAPIClient.GetContainerAppInfo(result).Result;
                                if (appResult != null)
                                {
                                    var app = new MySubscribedApp();
                                    app.EncryptedAppId = appResult.AppId.ToString();
                                    app.IconUrl = appResult.IconUrl;
                                    app.Name = appResult.AppName;
                                    // A true result reloads the list and announces the app by
                                    // name; a false result is reported with the already-exists
                                    // message.
                                    if (LauncherApp.getInstance().AddAppToMyApps(app))
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            reloadApps();
                                            ShowOkDialog((app.Name + " " + Resources.GetString(Resource.String.alert_appAdded)));
                                        });
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                   {
                                       ShowOkDialog(Resources.GetString(Resource.String.unable_to_add_app_exist));
                                   });
                                    }

                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        ShowOkDialog(Resources.GetString(Resource.String.unable_to_find_app));
                                    });
                                }
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    ShowOkDialog(Resources.GetString(Resource.String.app_not_exist));
                                });
                            }
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                ShowOkDialog(Resources.GetString(Resource.String.please_enter_app_code));
                            });
                        }
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowOkDialog(Resources.GetString(Resource.String.mobile_not_connected_internet));
                        });
                    }

                    // Every branch above only queues its dialog, so the overlay is dismissed here
                    // after all outcomes.
                    RunOnUiThread(() =>
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                });

                // This runs after the background task completes, so the code box is cleared
                // whatever the outcome.
                mTxtAppCode.Text = string.Empty;
            };

            // Opens a non-cancelable dialog with its own code box and forces the keyboard open;
            // Yes runs the same lookup as the search icon using that box, and No just closes it.
            BtnContinue.Click += (sender, e) =>
            {
                // Declared outside the closure so the Yes and No callbacks can close the same
                // dialog.
                AlertDialog adDialog = null;
                // The click already arrives on the UI thread, so RunOnUiThread runs this block at
                // once.
                RunOnUiThread(() =>
                {
                    adDialog = new AlertDialog.Builder(this).Create();
                    var myView = LayoutInflater.From(this).Inflate(Resource.Layout.view_myapp_code_input, null);
                    var tdb = myView.FindViewById<EditText>(Resource.Id.tbvMyUrl);
                    tdb.Hint = Resources.GetString(Resource.String.hint_add_app_by_code_textbox_placeholder);
                    (this.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).ToggleSoftInputFromWindow(tdb.ApplicationWindowToken, Android.Views.InputMethods.ShowSoftInputFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.None);

                    adDialog.SetTitle(Resources.GetString(Resource.String.alert_download));
                    adDialog.SetView(myView);
                    // Being non-cancelable, the dialog closes only through Yes or No.
                    adDialog.SetCancelable(false);
                    // Shows the loading overlay, then checks connectivity and resolves the code
                    // off the UI thread.
                    adDialog.SetButton(Resources.GetString(Resource.String.yes), async (object s, DialogClickEventArgs args) =>
                    {
                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black);

                        await Task.Run(async () =>
                        {
                            connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                            activeConnection = connectivityManager.ActiveNetworkInfo;
                            if (activeConnection != null && activeConnection.IsConnected)
                            {
                                // Unlike the search-icon path, an empty code here shows no
                                // message; the dialog and overlay simply close.
                                if (!string.IsNullOrEmpty(tdb.Text.ToString()))
                                {
                                    var result = LauncherAPIClient.GetContainerAppByCode(tdb.Text.ToString()).Result;
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        // Same flow as the search icon: the identifier fetches the
                                        // app's info, and a null result is reported as an app that
                                        // can't be found.
                                        var appResult = LauncherAPIClient.GetContainerAppInfo(result).Result;
                                        if (appResult != null)
                                        {
                                            var app = new MySubscribedApp();
                                            app.EncryptedAppId = appResult.AppId.ToString();
                                            app.IconUrl = appResult.IconUrl;
                                            app.Name = appResult.AppName;
                                            if (LauncherApp.getInstance().AddAppToMyApps(app))
                                            {
                                                RunOnUiThread(() =>
                                                {
                                                    reloadApps();
                                                    ShowOkDialog((app.Name + " " + Resources.GetString(Resource.String.alert_appAdded)));
                                                });
                                            }
                                            else
                                            {
                                                RunOnUiThread(() =>
                                                {
                                                    ShowOkDialog(Resources.GetString(Resource.String.unable_to_add_app_exist));
                                                });
                                            }

                                        }
                                        else
                                        {
                                            RunOnUiThread(() =>
                                            {
                                                ShowOkDialog(Resources.GetString(Resource.String.unable_to_find_app));
                                            });
                                        }
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            ShowOkDialog(Resources.GetString(Resource.String.app_not_exist));
                                        });
                                    }
                                }
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    ShowOkDialog(Resources.GetString(Resource.String.mobile_not_connected_internet));
                                });
                            }

                            // Runs after every outcome, closing both the input dialog and the
                            // loading overlay.
                            RunOnUiThread(() =>
                            {
                                adDialog.Hide();
                                adDialog.Cancel();
                                CustomAndHudDialog.Shared.Dismiss();
                            });
                        });
                    });
                    // The negative button only closes the dialog, with no lookup.
                    adDialog.SetButton2(Resources.GetString(Resource.String.no), (object s, DialogClickEventArgs args) =>
                    {
                        RunOnUiThread(() =>
                        {
                            adDialog.Hide();
                            adDialog.Cancel();
                        });
                    });


                    adDialog.Show();
                });
            };
            // A chat push starts this screen with "cameFromChatPush" set to "true" and
            // "changeAppId" naming the app to switch to.
            Intent intent = this.Intent;
            var cameFromChat = intent.GetStringExtra("cameFromChatPush");
            var changeAppId = intent.GetStringExtra("changeAppId");

            if (!string.IsNullOrEmpty(cameFromChat) && !string.IsNullOrEmpty(changeAppId) && cameFromChat == "true")
            {
                // Both chat flags are reset before switching apps.
                ChatHelperDroid.IsChatInitialized = false;
                ChatHelperDroid.IsChatInitializing = false;
                // FindIndex returns -1 when no stored app matches, and then nothing further
                // happens.
                int position = tableItems.FindIndex(c => c.EncryptedAppId == changeAppId);
                if (position >= 0)
                {
                    // PerformItemClick fires the ItemClick handler above as if the row were
                    // tapped; GetView with null arguments builds a fresh row view just to pass
                    // along.
                    listView.PerformItemClick(listView.Adapter.GetView(position, null, null), position, listView.Adapter.GetItemId(position));
                }
            }
        }


        /// <summary>
        /// Applies only before Android N, on tablets whose scale exceeds 1.5. It caps the scale at
        /// 1.5 and recomputes ScaledDensity as FontScale times Density, so a density of 2.0 gives
        /// 3.0, then pushes both into the base context's resources.
        /// </summary>
        void SetTabletFontScaling()
        {
            var configuration = Resources.Configuration;
            float currentScale = Resources.Configuration.FontScale;
            if (Build.VERSION.SdkInt < BuildVersionCodes.N && Util.IsTablet(this) && currentScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                var metrics = Resources.DisplayMetrics;
                var wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }
        /// <summary>
        /// Reloads on every return to this screen, so apps stored while it was in the background
        /// appear.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            reloadApps();
        }
        /// <summary>
        /// Empties the old list before replacing the reference with the database result. A null or
        /// empty result shows the empty label and returns early, leaving the current adapter
        /// attached.
        /// </summary>
        public void reloadApps()
        {
            if (tableItems != null)
            {
                tableItems.Clear();
            }
            tableItems = LauncherSQLClient.getInstance().GetMyAllApps();
            if (tableItems == null || tableItems.Count == 0)
            {
                emptyList.Visibility = ViewStates.Visible;
                return;
            }
            emptyList.Visibility = ViewStates.Gone;
            // A new adapter is built over the fresh list on every reload that finds apps.
            adapter = new WelcomeListAdapter(this, Resource.Layout.item_welcome, tableItems);
            listView.Adapter = adapter;
        }

        /// <summary>
        /// Shows a non-cancelable alert with the given message and one Yes button. Callers here run
        /// it on the UI thread, via RunOnUiThread from background work.
        /// </summary>
        void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(this).Create();
            adDialog.SetTitle(Resources.GetString(Resource.String.alert_title));
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.yes), (object s, DialogClickEventArgs args) =>
            {
                // RunOnUiThread runs at once here because button callbacks arrive on the UI
                // thread, so the overlay shown above is dismissed together with the alert.
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black);

                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss();

                });
            });

            adDialog.Show();
        }

        /// <summary>
        /// The base context is wrapped with the capped font configuration before the activity reads
        /// any resources.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor. A scale of 1.3 against a cap of 1.1 yields a context at
        /// 1.1. The new Configuration sets only FontScale, so every other setting keeps the
        /// context's value.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, metrics))
            {
                float currentScale = context.Resources.Configuration.FontScale;
                if (currentScale > Util.TabFontScaleFactor)
                {
                    var conf = new Configuration();
                    conf.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(conf);
                }
            }
            else
            {
                float currentScale = context.Resources.Configuration.FontScale;
                if (currentScale > Util.MobileThresholdScaleFactor)
                {
                    var conf = new Configuration();
                    conf.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(conf);
                }
            }
            // At or below the cap, the context is rebuilt from its own current configuration,
            // leaving the font scale unchanged.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
