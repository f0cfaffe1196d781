/*
 * Defines a keyed observable collection and a page that scans a QR code and submits it as a web
 * access request. The page starts on a loading panel. OnAppearing takes the WebAccessPageModel
 * from the binding context, builds the camera scanner and overlay on the main thread, sets the
 * static showSettingString flag from the model's module name, and then shows the scanner. Each
 * scan pauses analysis, checks connectivity, and posts the raw scanned text together with the
 * model's entity, event and module values to the scan API. A response of exactly "true" sends
 * OnWebScanSuccess through MessagingCenter; any other outcome shows an alert and resumes analysis.
 */
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using System.Threading.Tasks;
using RenleDex.Forms.Controls;
using RenleDex.Forms.PageModels;
using Plugin.Connectivity;
using ZXing;
using ZXing.Mobile;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// Items are added through the inner Items list, so construction raises no CollectionChanged
    /// notifications.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        /// <summary>
        /// The key is assigned only by the constructor.
        /// </summary>
        public K Key { get; private set; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
    public class WebAccessScannerPage : TemplatedBasePage
    {
        StackLayout scannerStack, outputStack, resultStack;
        Grid grid;
        ZXingScannerView scanner;
        ZXingCustomizeOverlay overlay;
        Label resultLabel;
        FontAwesomeLabel resultCheck;
        string AppID, EventID;
        /// <summary>
        /// Read from BindingContext on each appearance; it is null when the context is not a
        /// WebAccessPageModel.
        /// </summary>
        private WebAccessPageModel webAccess;
        /// <summary>
        /// Static, so all instances share one value. It is true only for the PrivateEvent and
        /// PublicEvent modules.
        /// </summary>
        public static bool showSettingString;
        public WebAccessScannerPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // The panel shows the loading text only until OnAppearing swaps in the scanner.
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

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This is read before the background work because the scanner setup below dereferences
            // it.
            webAccess = BindingContext as WebAccessPageModel;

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

                    // Only QR codes are decoded, because QR_CODE is the single format added below.
                    scanner = new ZXingScannerView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        AutomationId = "zxingScannerView",
                        IsScanning = true,
                        Options = new MobileBarcodeScanningOptions
                        {
                            UseFrontCameraIfAvailable = false,
                            PossibleFormats = new List<BarcodeFormat>(),
                            TryHarder = true
                        }
                    };

                    if(webAccess.WebAccessModule == "PrivateEvent" || webAccess.WebAccessModule == "PublicEvent")
                    {
                        showSettingString = true;
                    }
                    else
                    {
                        showSettingString = false;
                    }

                    overlay = new ZXingCustomizeOverlay("webaccess");
                    scanner.Options.PossibleFormats.Add(ZXing.BarcodeFormat.QR_CODE);

                    scanner.OnScanResult += Scanner_OnScanResult;

                    grid.Children.Add(scanner);
                    grid.Children.Add(overlay);
                    scannerStack.Children.Add(grid);
                });
            });

            // Queued after the build step, so scannerStack has already been assigned when it
            // becomes the page content.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.Content = scannerStack;
            });
        }

        async void Scanner_OnScanResult(Result result)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    scanner.IsAnalyzing = false;
                });

                // The whole decoded text becomes the GUID without any format check; a null result
                // gives a null GUID.
                var resultString = result?.ToString();
         
                    // The async lambda runs as an Action, so the outer await does not wait for the
                    // API call.
                    await Task.Run(new Action(async () =>
                    {


                        var webAccessModel = new WebAccessModel()
                        {
                            EntityId = webAccess.EntityId,
                            EventCode = webAccess.EventCode,
                            EventId = webAccess.EventId,
                            GUID = resultString,
                            WebAccessModule = webAccess.WebAccessModule,
                        };

                        string resp = null;
                        // Any exception from the call becomes a null response, which takes the
                        // same alert path as a reply other than "true".
                        try
                        {
                            resp = await DependencyService.Get<IApiClient>().ParticipantScan(DependencyService.Get<IUserSettingsManager>().GetMyAuthToken(), webAccessModel);
                        }
                        catch (Exception)
                        {
                            resp = null;
                        }

                        // This is an exact, case-sensitive comparison, so "True" or "true " counts
                        // as a failure.
                        if (resp == "true")
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Nothing in this page turns analysis back on after success; what
                                // happens next is left to receivers of the OnWebScanSuccess
                                // message.
                                scanner.IsAnalyzing = false;

                                MessagingCenter.Send<WebAccessScannerPage>(this, "OnWebScanSuccess");

                            });

                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ConnectErrorLabel"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                                scanner.IsAnalyzing = true;
                            });

                        }


                      
                    }));


                
            }
            else
            {
                // Without a connection, no request is made; the alert is shown and analysis
                // resumes once it is dismissed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("NoInternet"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                    scanner.IsAnalyzing = true;
                });
            }
        }
    }
}
