/*
 * Opens a PDF passed in by navigation and chooses the source the page's viewer loads.
 * OnNavigatedTo takes the "pdf" parameter, starts a reading timer and calls SetupPdfAsync. On
 * Android, SetupPdfAsync reuses a saved copy or downloads the file, asks for storage permission,
 * saves the file and records its local path in the PDF data store. It then points PdfViewSource at
 * a viewer page bundled in the app's assets. On other platforms PdfViewSource is the remote URL.
 * OnNavigatedFrom stops the timer and reports whole minutes read, GoBack tells the previous page
 * whether to reload, and SetUpCommand reruns setup after a failure flagged by ShouldRetry.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RalroLin.Infrastructure;
using RalroLin.Interfaces;
using RalroLin.Models;
using RalroLin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace RalroLin.ViewModels
{
    public class PDFReaderPageViewModel : NavigationViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ILocalFileProvider _localFileProvider;
        private readonly IDataStore<Pdf> _pdfDataStore;
        private readonly Stopwatch _stopwatch;

        public PDFReaderPageViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ILocalFileProvider localFileProvider,
            IDataStore<Pdf> pdfDataStore)
            : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _localFileProvider = localFileProvider;
            _pdfDataStore = pdfDataStore;
            
            // The store is initialized only when it is not already, under the Constants.Pdfs key,
            // so later view models share the existing state.
            if (!_pdfDataStore.IsInitialized)
            {
                _pdfDataStore.Initialize(Constants.Pdfs, false);
            }

            _stopwatch = new Stopwatch();

            ShareCommand = new DelegateCommand(Share);
            // SetUpCommand reruns the same setup as navigation; the view can offer it once a
            // failed attempt sets ShouldRetry.
            SetUpCommand = new DelegateCommand(async () => await SetupPdfAsync().ConfigureAwait(false));
        }

        public DelegateCommand PdfLoadedCommand { get; }

        public DelegateCommand SetUpCommand { get; }

        public DelegateCommand ShareCommand { get; }

        public Pdf PDF { get; private set; }
        [Reactive]
        public string PdfViewSource { get; set; }
        [Reactive]
        public bool ShouldRetry { get; set; }

        /// <summary>
        /// IsBusy is set before setup so the view shows loading at once; SetupPdfAsync clears it in
        /// its finally block.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("pdf"))
                return;

            _stopwatch.Start();
            IsBusy = true;

            PDF = (Pdf)parameters["pdf"];

            Title = PDF.Title;

            await SetupPdfAsync();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // The elapsed time is truncated to whole minutes, so 90 seconds of reading is reported
            // as "1 Mins".
            _stopwatch.Stop();
            Analytics.TrackEvent(Constants.EndReadingSession, new Dictionary<string, string>
            {
                {"Book Name", PDF.Title},{"Read Duration", $"{(int) _stopwatch.Elapsed.TotalMinutes} Mins"}
            });
        }

        protected override Task GoBack()
        {
            // ReloadData is true when the PDF has a non-blank local path, which SetupPdfAsync sets
            // after finding or saving the file on Android.
            var returnParams = new NavigationParameters { { Constants.ReloadData, !string.IsNullOrWhiteSpace(PDF.LocalPath) } };
            return _navigationService.GoBackAsync(returnParams);
        }

        private async Task SetupPdfAsync()
        {
            try
            {
                // Clearing ShouldRetry first hides the retry option while a new attempt runs; the
                // catch block sets it again on failure.
                ShouldRetry = false;

                if (!IsBusy)
                {
                    IsBusy = true;
                }

                // localPath stays empty on platforms other than Android, where the remote URL is
                // used instead.
                var localPath = string.Empty;
                
                if (Device.RuntimePlatform == Device.Android)
                {
                    var fileName = PDF.OriginalTitle;
                    // The name is OriginalTitle plus ".pdf" both here and when saving, so a copy
                    // saved earlier is found again and the download is skipped.
                    var (fileExists, path) = await _localFileProvider.FileExists($"{fileName}.pdf");
                    if (fileExists)
                    {
                        PDF.LocalPath = localPath = path;
                        await _pdfDataStore.UpdateItemAsync(Constants.Pdfs, PDF);
                    }
                    else
                    {
                        // Without internet there is nothing to fetch, so the method alerts and
                        // returns before the request; the finally block still runs.
                        if(Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            IsBusy = false;
                            Device.BeginInvokeOnMainThread( async () => await _pageDialogService.DisplayAlertAsync("Error loading PDF", "No Internet Access", "OK"));
                            return;
                        }
                        using (var httpClient = new HttpClient())
                        {
                            // ConfigureAwait(false) lets the rest run off the UI thread, which is
                            // why every alert below goes through BeginInvokeOnMainThread. The
                            // bytes are fetched before the permission check.
                            var pdfBytes = await httpClient.GetByteArrayAsync(PDF.Url).ConfigureAwait(false);

                            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                            if (status != PermissionStatus.Granted)
                            {
                                // The rationale alert is queued, not awaited, so the permission
                                // request below starts without waiting for it to be dismissed.
                                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                                {
                                    IsBusy = false;
                                    Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Storage Access", "Storage access is required.", "OK"));
                                }

                                status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                            }

                            // Only a granted status saves the bytes and stores the returned path.
                            // A status of Unknown shows no alert, and every status other than
                            // granted leaves localPath empty, so the check below ends the method.
                            if (status == PermissionStatus.Granted)
                            {
                                PDF.LocalPath = localPath = await _localFileProvider.SaveFileToDisk(pdfBytes, $"{fileName}.pdf");
                                await _pdfDataStore.UpdateItemAsync(Constants.Pdfs, PDF);
                            }
                            else if (status != PermissionStatus.Unknown)
                            {
                                //permission denied
                                IsBusy = false;
                                Device.BeginInvokeOnMainThread( async () => await _pageDialogService.DisplayAlertAsync("Storage Access Denied", "Cannot continue. Try again later.", "OK"));
                            }
                        }
                    }

                    // Any Android path that did not find or save a file ends here before
                    // PdfViewSource is set.
                    if (string.IsNullOrWhiteSpace(localPath))
                    {
                        IsBusy = false;
                        Device.BeginInvokeOnMainThread(async () =>
                            await _pageDialogService.DisplayAlertAsync("Error loading PDF", "Computer says no", "OK"));
                        return;
                    }

                }
                
                // On Android the local path is URL-encoded into the viewer page's file query
                // parameter; elsewhere the remote URL goes straight to the view.
                PdfViewSource = Device.RuntimePlatform == Device.Android
                                ? $"file:///android_asset/pdfjs/web/viewer.html?file={WebUtility.UrlEncode(localPath)}"
                                : PDF.Url;
            }
            catch (Exception e)
            {
                // Failures from the download, permission calls, save or store update land here;
                // the error goes to crash reporting and ShouldRetry lets the view offer
                // SetUpCommand again.
                IsBusy = false;
                Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Error", 
                    "An error occurred fetching your content. Please try again.","OK"));
                ShouldRetry = true;
                Crashes.TrackError(e);
            }
            finally
            {
                // The finally block also runs after the early returns above, so IsBusy is false
                // however the method ends.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shares text naming the current PDF's title; a store link is set as Uri only on Android,
        /// and other platforms pass an empty string.
        /// </summary>
        private async void Share()
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Text =
                    $"Hi! I'm learning so much reading '{PDF.Title}' on the PRILENO Learn App. Download from the Google Play Store or Apple App Store and enjoy the amazing content.{Environment.NewLine}",
                Uri = Device.RuntimePlatform == Device.Android
                    ? "https://play.google.com/store/apps/details?id=com.prileno.digitallibrary"
                    : "",
                Title = "Download the PRILENO Learn App"
            });
        }

    }

}
