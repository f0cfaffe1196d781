/*
 * Lets a participant check in to the current event by scanning a QR code. The constructor shows a
 * result panel with a loading message. OnAppearing then builds the camera scanner with its overlay
 * on the main thread, reads the app and event identifiers from user settings, and chooses a panel
 * from a per-event setting that records whether check-in has happened. Each scan pauses analysis,
 * requires a network connection, and accepts only a code of the form AppID||EventID that matches
 * the stored values before calling the self check-in API. Success writes a setting and switches to
 * the result panel; every failure path shows an alert and resumes analysis.
 */
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using System.Linq;
using System.Threading.Tasks;
using RenleDex.Forms.Controls;
using Plugin.Connectivity;

namespace RenleDex.Forms.Pages
{
    public class CheckInScannerPage : TemplatedBasePage
    {
        /// <summary>
        /// scannerStack holds the camera view and exists only once OnAppearing has run; outputStack
        /// holds the check mark and message and is shown first and after a check-in.
        /// </summary>
        StackLayout scannerStack, outputStack, resultStack;
        Grid grid;
        ZXingScannerView scanner;
        ZXingCustomizeOverlay overlay;
        Label resultLabel;
        FontAwesomeLabel resultCheck;
        /// <summary>
        /// Set in OnAppearing and compared as strings against the two halves of a scanned code;
        /// they stay null until then.
        /// </summary>
        string AppID, EventID;

        public CheckInScannerPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // The result panel also serves as the loading screen, because the scanner is not built
            // until the page appears.
            outputStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            outputStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

            resultStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // Hidden until a check-in is confirmed, either by the API or by the stored setting.
            resultCheck = new FontAwesomeLabel()
            {
                Text = "\uF058",
                FontSize = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
            };
            resultCheck.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            resultLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = DependencyService.Get<ITranslationManager>().GetText("Loading"),
            };
            resultLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            resultStack.Children.Add(resultCheck);
            resultStack.Children.Add(resultLabel);

            outputStack.Children.Add(resultStack);

            this.Content = outputStack;
        }

        /// <summary>
        /// The Task.Run body only queues the UI construction to the main thread and then reads
        /// settings in the background. UI elements are built inside the queued block because they
        /// must be created on the main thread.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {

                    grid = new Grid()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    scannerStack = new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // IsScanning starts the camera at once. PossibleFormats starts empty and
                    // QR_CODE is added below, so only QR codes are decoded. TryHarder favours
                    // accuracy over speed.
                    scanner = new ZXingScannerView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        AutomationId = "zxingScannerView",
                        IsScanning = true,
                        Options = new ZXing.Mobile.MobileBarcodeScanningOptions
                        {
                            UseFrontCameraIfAvailable = false,
                            PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat>(),
                            TryHarder = true
                        }
                    };

                    overlay = new ZXingCustomizeOverlay("checkin");
                    overlay.TopText = DependencyService.Get<ITranslationManager>().GetText("ScanEventCode");

                    scanner.Options.PossibleFormats.Add(ZXing.BarcodeFormat.QR_CODE);

                    // Each appearance subscribes the handler on a newly created scanner instance.
                    scanner.OnScanResult += Scanner_OnScanResult;

                    grid.Children.Add(scanner);
                    grid.Children.Add(overlay);
                    scannerStack.Children.Add(grid);
                });

                AppID = DependencyService.Get<IUserSettingsManager>().GetAppID();
                // The event id is converted to a string so it can be compared directly with the
                // scanned text.
                EventID = DependencyService.Get<IUserSettingsManager>().GetEventId().ToString();
            });

            // This runs after the await, so EventID is already set when the setting key is built.
            // It is also queued behind the scanner build step.
            Device.BeginInvokeOnMainThread(ShowContentForCheckInState);
        }

        /// <summary>
        /// UI changes in this handler are always made through BeginInvokeOnMainThread.
        /// </summary>
        async void Scanner_OnScanResult(ZXing.Result result)
        {
            if (CrossConnectivity.Current.IsConnected)
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Pausing analysis stops further results while this one is handled. Each
                    // failure branch turns analysis back on after its alert is dismissed.
                    scanner.IsAnalyzing = false;
                });

                var resultString = result?.ToString();
                var codeParts = resultString?.Split(new string[] { "||" }, System.StringSplitOptions.None);

                // Example: "A1||42" splits into "A1" and "42" and is accepted only if AppID is
                // "A1" and EventID is "42". A code with no separator gives one part, and a code
                // with extra separators gives more than two, so both are rejected. A null result
                // also fails here.
                if (codeParts != null && codeParts.Count() == 2 && codeParts.ElementAt(0) == AppID && codeParts.ElementAt(1) == EventID)
                {
                    // The async lambda runs as an Action, so the outer await completes at the
                    // lambda's first await, not when the API call finishes.
                    await Task.Run(new System.Action(async () =>
                    {
                        // The request sends only the auth token; the scanned code serves purely as
                        // a gate before this call.
                        var resp = await DependencyService.Get<IApiClient>().ParticipantSelfCheckIn(DependencyService.Get<IUserSettingsManager>().GetMyAuthToken());

                        if (resp != null && resp.Success)
                        {
                            // save to preference
                            if(Device.RuntimePlatform == "iOS")
                            {
                                DependencyService.Get<IUserSettingsManager>().SetString("true", "IsCheckedIn_" + EventID);
                            }
                            else
                            {
                                DependencyService.Get<IUserSettingsManager>().SetString("IsCheckedIn_" + EventID, "true");
                            }
                            



                            // show output
                            
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                resultCheck.IsVisible = true;
                                // Only the message differs between a new check-in and one the API
                                // reports as already done.
                                if (resp.IsAlreadyCheckIn)
                                {
                                    resultLabel.Text = DependencyService.Get<ITranslationManager>().GetText("AlreadyCheckdIn");
                                }
                                else
                                {
                                    resultLabel.Text = DependencyService.Get<ITranslationManager>().GetText("SuccessCheckdIn");
                                }
                                // Replacing the content hides the scanner. Analysis stays paused
                                // on this path.
                                this.Content = outputStack;
                            });

                        }
                        else
                        {
                            // This branch covers both a null response and a response with Success
                            // set to false.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await PopUpHelper.DisplayCustomAlert(this, "Error", "Please Try Again", DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                scanner.IsAnalyzing = true;
                            });
                           
                        }



                    }));
                }
                else
                {
					Device.BeginInvokeOnMainThread(async () =>
					{
						await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("InvalidQRCode"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						scanner.IsAnalyzing = true;
					});
                }
            }
            else
            {
				Device.BeginInvokeOnMainThread(async () =>
				{
                    await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("NoInternet"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                    scanner.IsAnalyzing = true;
				}) ;
            }
        }

        /// <summary>
        /// A stored value equal to "true", in any letter case, for this event's key counts as
        /// already checked in, and the scanner is not shown. Any other value, including the empty
        /// default, shows the scanner.
        /// </summary>
        void ShowContentForCheckInState()
        {
            if(DependencyService.Get<IUserSettingsManager>().GetString("IsCheckedIn_" + EventID, "") != null && DependencyService.Get<IUserSettingsManager>().GetString("IsCheckedIn_" + EventID, "").ToLower() == "true".ToLower())
            {
                resultCheck.IsVisible = true;
                resultLabel.Text = DependencyService.Get<ITranslationManager>().GetText("AlreadyCheckdIn");
                this.Content = outputStack;
            }
            else
            {
                this.Content = scannerStack;
            }
        }
    }
}
