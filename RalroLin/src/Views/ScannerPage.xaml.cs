/*
 * Barcode scanning page. The constructor asks for the scanner's required permission. On detection,
 * each result becomes a numbered line of text. That text is shown in an alert, the page is popped,
 * and the text is then sent through MessagingCenter under Constants.ScanResult. Each time the page
 * appears, it may show an augmented reality notice that the user can turn off permanently through
 * Preferences.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : ContentPage
    {
        public ScannerPage()
        {
            InitializeComponent();
            GoogleVisionBarCodeScanner.Methods.AskForRequiredPermission();
        }

        void CameraView_OnDetected(object sender, GoogleVisionBarCodeScanner.OnDetectedEventArg e)
        {
            var barCodeResults = e.BarcodeResults;
            string result = string.Empty;
            // Builds one line per barcode, numbered from 1: for two codes the text is "1. Type :
            // …, Value : …" then "2. …", each ending in a newline; with no results it stays empty.
            for (int i = 0; i < barCodeResults.Count; i++)
                result = result +
                    string.Format("{0}. Type : {1}, Value : {2}{3}",
                    i + 1, barCodeResults[i].BarcodeType, barCodeResults[i].DisplayValue, System.Environment.NewLine);

            // The message is sent only after the alert is dismissed and the page is popped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Result", result, "OK");
                await Navigation.PopAsync();
                MessagingCenter.Send(this, Constants.ScanResult, result);
            });
        }

        void Overlay_OnFlashButtonClicked(Button sender, EventArgs e)
        {
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // A missing key reads as false, so the notice shows until the flag is stored.
            if (!Preferences.Get(Constants.HideARDialogPrompt, false))
            {
                // "Don't Show Again" is passed as the OK text, so choosing it makes ConfirmAsync
                // return true.
                if (await UserDialogs.Instance.ConfirmAsync(
                                $"Augmented Reality is only supported on selected devices however, the rest of our Interactive Learning experience works on all our supported devices." +
                                Environment.NewLine + Environment.NewLine +
                                $"On Android Augmented Reality works on devices with Android version 8 and later. You'll need to additionally download Google Play Services for AR from the Google Play Store.",
                                "Attention", "Don't Show Again", "Ok"))
                {
                    Preferences.Set(Constants.HideARDialogPrompt, true);
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        void ToggleTorch_Clicked(object sender, System.EventArgs e)
        {
            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
        }
    }
}
