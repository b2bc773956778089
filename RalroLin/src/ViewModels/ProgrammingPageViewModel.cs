/*
 * Fills a programming page with videos and a manual, and navigates to the player, reader or video
 * search. InitializeAsync runs LoadAllCoursesCommand on a long-running task. That command queues
 * main-thread work which fills Banners once, starts the video load and reads the manual from the
 * user account cache. Videos come from Akavache's GetAndFetchLatest under Constants.Videos. Each
 * result replaces Videos and rebuilds ProtocodeVideos from it. Picking a video or PDF, through the
 * selection properties or the show commands, navigates with the item under "video" or "pdf".
 */
using Akavache;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Services;
using RalroLin.Views;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    public class ProgrammingPageViewModel : NavigationViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IApiManager _apiManager;

        public ProgrammingPageViewModel(IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IApiManager apiManager
        ) : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _apiManager = apiManager;

            Videos = new ObservableRangeCollection<Video>();
            ProtocodeVideos = new ObservableRangeCollection<Video>();
            ProtocodeResources = new ObservableRangeCollection<Pdf>();
            Banners = new ObservableRangeCollection<string>();
            Backdrops = new ObservableRangeCollection<Models.Image>();

            // Choosing a video or the manual opens the player or the reader, then the selection is
            // cleared so the same item can be chosen again.
            this.WhenAnyValue(x => x.SelectedVideo)
                .Subscribe(async video =>
                {
                    if (video != null)
                    {
                        await ExecuteShowVideoPlayerCommand(video).ConfigureAwait(false);

                        SelectedVideo = null;
                    }
                });
            this.WhenAnyValue(x => x.SelectedPdf)
                .Subscribe(async pdf =>
                {
                    if (pdf != null)
                    {
                        await ExecuteShowPDFReaderCommand(pdf).ConfigureAwait(false);

                        SelectedPdf = null;
                    }
                });

            // LoadAllCoursesCommand wraps the parameterless InitializeAsync below, not the
            // navigation override.
            LoadAllCoursesCommand = new DelegateCommand(async () => await InitializeAsync());
            LoadProtocodeVideosCommand = new DelegateCommand(ExecuteLoadProtocodeVideosCommand);
            LoadProtocodeResourcesCommand = new DelegateCommand(ExecuteLoadProtocodeResourcesCommand);
            ShowPdfReaderCommand = new DelegateCommand<Pdf>(async pdf => { await ExecuteShowPDFReaderCommand(pdf).ConfigureAwait(false); });
            ShowVideoPlayerCommand = new DelegateCommand<Video>(async video => { await ExecuteShowVideoPlayerCommand(video).ConfigureAwait(false); });
            ShowVideoSearchCommand = new DelegateCommand(async () => { await ExecuteShowSearchVideosCommand().ConfigureAwait(false); });
        }

        public override Task InitializeAsync(INavigationParameters parameters)
        {
            // The returned task finishes once Execute returns; the work queued on the main thread
            // by InitializeAsync may still be pending.
            return Task.Factory.StartNew(() => LoadAllCoursesCommand.Execute(), TaskCreationOptions.LongRunning);
        }

        [Reactive]
        public ObservableRangeCollection<Video> Videos { get; set; }

        [Reactive]
        public ObservableRangeCollection<Video> ProtocodeVideos { get; set; }

        public ObservableRangeCollection<Pdf> ProtocodeResources { get; set; }

        [Reactive]
        public Pdf SelectedPdf { get; set; }

        [Reactive]
        public Video SelectedVideo { get; set; }

        [Reactive]
        public ObservableRangeCollection<string> Banners { get; set; }
        public ObservableRangeCollection<Models.Image> Backdrops { get; set; }

        public DelegateCommand LoadAllCoursesCommand { get; }

        public DelegateCommand LoadProtocodeVideosCommand { get; }

        public DelegateCommand LoadProtocodeResourcesCommand { get; }

        public DelegateCommand<Pdf> ShowPdfReaderCommand { get; }

        public DelegateCommand<Video> ShowVideoPlayerCommand { get; }
        public DelegateCommand ShowVideoSearchCommand { get; }

        /// <summary>
        /// ToList hands the search page a copy of ProtocodeVideos taken when search opens, so a
        /// later rebuild of the collection does not change that list.
        /// </summary>
        private async Task ExecuteShowSearchVideosCommand()
        {
            var parameters = new NavigationParameters
            {
                {Constants.Videos, ProtocodeVideos.ToList()}
            };

            await _navigationService.NavigateAsync(nameof(VideoSearchPage), parameters).ConfigureAwait(false);
        }

        private async Task ExecuteShowVideoPlayerCommand(object obj)
        {
            // Any argument that is not a Video, null included, returns without navigating.
            if(!(obj is Video video))
                return;

            var parameters = new NavigationParameters
            {
                {"video", video}
            };

            await _navigationService.NavigateAsync(nameof(VideoPlayerPage), parameters).ConfigureAwait(false);
        }
        private async Task ExecuteShowPDFReaderCommand(object obj)
        {
            // Any argument that is not a Pdf, null included, returns without navigating.
            if (!(obj is Pdf pdf))
                return;

            var parameters = new NavigationParameters
            {
                {"pdf", pdf}
            };

            await _navigationService.NavigateAsync(nameof(PDFReaderPage), parameters).ConfigureAwait(false);
        }


        /// <summary>
        /// The try only covers queueing the work. Exceptions inside the main-thread callback are
        /// not caught here, and IsBusy is cleared before that work runs.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                IsBusy = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Banners act as a first-run marker. Once filled, later calls add no banners
                    // and also skip the video and manual loads below.
                    if (Banners.Any())
                        return;

                    Banners.AddRange(new List<string>
                    {
                        "banner_logo.json",
                        "banner_textbooks.json",
                        "banner_storybooks.json",
                        

                        "banner_peterpiper_AR.json",
                        "banner_IL_AR.json",
                        
                        "banner_protocode.json",
                        
                        "banner_science_lab.json",

                        "banner_learn_anywhere.json",
                    });

                    LoadVideos();
                    ExecuteLoadProtocodeResourcesCommand();
                });
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(async() => await _pageDialogService.DisplayAlertAsync("Error", e.Message, "OK"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteLoadProtocodeVideosCommand()
        {
            // A new collection is assigned, not refilled, so the [Reactive] setter notifies
            // bindings of the new instance. Only videos whose Group equals the Protocode name are
            // kept, ordered by VideoNumber; numbers 3, 1, 2 come out as 1, 2, 3.
            ProtocodeVideos = new ObservableRangeCollection<Video>(Videos.Where(x => x.Group == Group.Protocode.ToString()).OrderBy(x => x.VideoNumber));
        }

        private async void ExecuteLoadProtocodeResourcesCommand()
        {
            // Reads the book list cached under "pdfs" in the user account cache. The manual is
            // found by its OriginalTitle, and nothing is added when it is missing from the list.
            var data = await BlobCache.UserAccount.GetObject<List<Pdf>>(Constants.Pdfs);

            // ProtocodeResources is not cleared first, so each call adds the manual when it is
            // found.
            var manual = data.FirstOrDefault(x => x.OriginalTitle == "ProtocodeManual");
            if (manual != null)
            {
                ProtocodeResources.Add(manual);
            }
        }


        private void LoadVideos()
        {
            // Passing true makes the freshness check below always fetch, so each load asks the
            // server even when the cache is recent.
            GetVideos(true);
        }
        private void GetVideos(bool force = false)
        {
            // GetAndFetchLatest can deliver the cached list first and then the fetched one; each
            // delivery replaces Videos on the main thread, and an error shows an alert instead.
            BlobCache.UserAccount.GetAndFetchLatest(
                    Constants.Videos,
                    GetRemoteVideosAsync,
                    offset =>
                    {
                        // The offset is when the cached list was stored. Without force, a list
                        // cached 31 days ago is fetched again, while one cached 10 days ago is
                        // kept.
                        var elapsed = DateTimeOffset.Now - offset;
                        return force || (elapsed > TimeSpan.FromDays(30));
                    })
                .Subscribe(videos => Device.BeginInvokeOnMainThread(() =>
                {
                    // ReplaceRange swaps the contents in one change on the main thread, and
                    // ProtocodeVideos is rebuilt from the new list right after.
                    Videos.ReplaceRange(videos);

                    UpdateCollections();
                }), e => Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Error", e.Message, "OK")));

        }
        private async Task<IEnumerable<Video>> GetRemoteVideosAsync()
        {
            // Offline, the list already shown is returned as a copy, so the cache and Videos keep
            // those same items.
            if (IsNotConnected)
            {
                return new List<Video>(Videos);
            }

            using (var response = await _apiManager.GetVideos())
            {
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var videos = JsonConvert.DeserializeObject<IEnumerable<Video>>(json);

                    // The already deserialized sequence is returned through Task.Run.
                    return await Task.Run(() => videos);
                }

                // A failed response is logged with its reason phrase as the event name and the
                // status code mapped to the body text, then the current list is returned as the
                // fallback.
                Analytics.TrackEvent(response.ReasonPhrase, new Dictionary<string, string>
                {
                    {response.StatusCode.ToString(), await response.Content.ReadAsStringAsync() }
                });
            }

            return new List<Video>(Videos);
        }

        private void UpdateCollections()
        {
            // ProtocodeVideos is the only collection rebuilt from Videos here.
            ExecuteLoadProtocodeVideosCommand();
        }
    }
}
