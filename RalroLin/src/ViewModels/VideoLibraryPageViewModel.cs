/*
 * View model for the video library page. Navigation starts the load-all command on a long-running
 * task. That command fills the banner list once on the main thread and asks Akavache's user cache
 * for the videos, fetching from the API when forced or when the cached copy is over 30 days old.
 * Each list the cache emits replaces Videos and rebuilds DEXTVideos. Choosing a video or running
 * the player command opens the player page, and the search command hands a copy of Videos to the
 * search page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Akavache;
using Fusillade;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Image = RalroLin.Models.Image;

namespace RalroLin.ViewModels
{
    /// <summary>
    /// ViewModel for handling video library page.
    /// </summary>
    public class VideoLibraryPageViewModel : NavigationViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Source of the remote video list read by GetRemoteVideosAsync.
        /// </summary>
        private readonly IApiManager _apiManager;

        /// <summary>
        /// Reactive so the constructor's WhenAnyValue subscription sees each change, including the
        /// reset to null.
        /// </summary>
        [Reactive]
        public Video SelectedVideo { get; set; }

        /// <summary>
        /// Master list of loaded videos; the group collections and the search page's list are built
        /// from it.
        /// </summary>
        public ObservableRangeCollection<Video> Videos { get; set; }

        /// <summary>
        /// Reactive because the DEXT loader assigns a new collection instead of changing items, so
        /// bindings need the property change.
        /// </summary>
        [Reactive]
        public ObservableRangeCollection<Video> DEXTVideos { get; set; }

        public ObservableRangeCollection<Video> MathTutorialVideos { get; set; }

        public ObservableRangeCollection<Video> JHSCourses { get; set; }

        [Reactive]
        public ObservableRangeCollection<string> Banners { get; set; }

        public ObservableRangeCollection<Image> Backdrops { get; set; }

        #region Commands

        public DelegateCommand LoadAllCoursesCommand { get; }

        public DelegateCommand LoadDEXTVideosCommand { get; }

        public DelegateCommand LoadMathTutorialVideosCommand { get; }

        public DelegateCommand LoadJHSCoursesCommand { get; }

        public DelegateCommand LoadSHSCoursesCommand { get; }

        public DelegateCommand<Video> ShowVideoPlayerCommand { get; }

        public DelegateCommand ShowVideoSearchCommand { get; }

        #endregion

        #region Constructors

        public VideoLibraryPageViewModel(IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IApiManager apiManager
        ) : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _apiManager = apiManager;

            Videos = new ObservableRangeCollection<Video>();
            DEXTVideos = new ObservableRangeCollection<Video>();
            MathTutorialVideos = new ObservableRangeCollection<Video>();
            JHSCourses = new ObservableRangeCollection<Video>();
            Banners = new ObservableRangeCollection<string>();
            Backdrops = new ObservableRangeCollection<Image>();

            // Choosing a video opens the player, then the selection is cleared so the same video
            // can be chosen again.
            this.WhenAnyValue(x => x.SelectedVideo)
                .Subscribe(async video =>
                {
                    if (video != null)
                    {
                        await ExecuteShowVideoPlayerCommand(video).ConfigureAwait(false);

                        SelectedVideo = null;
                    }
                });

            // Calls the parameterless InitializeAsync, not the navigation override, which in turn
            // executes this command.
            LoadAllCoursesCommand = new DelegateCommand(async () => await InitializeAsync());
            LoadDEXTVideosCommand = new DelegateCommand(ExecuteLoadDEXTVideosCommand);
            LoadMathTutorialVideosCommand = new DelegateCommand(ExecuteLoadMathTutorialVideosCommand);
            ShowVideoPlayerCommand = new DelegateCommand<Video>(async video => { await ExecuteShowVideoPlayerCommand(video).ConfigureAwait(false); });
            ShowVideoSearchCommand = new DelegateCommand(async () => { await ExecuteShowSearchVideosCommand().ConfigureAwait(false); });
        }

        /// <summary>
        /// Prism calls this on navigation. The returned task ends when Execute returns, which
        /// happens at the command's first await, not when the videos arrive.
        /// </summary>
        public override Task InitializeAsync(INavigationParameters parameters)
        {
            return Task.Factory.StartNew(() => { 
                LoadAllCoursesCommand.Execute();                
            }, TaskCreationOptions.LongRunning);
            
        }

        #endregion

        #region Methods       

        void ExecuteLoadDEXTVideosCommand()
        {
            // Assigns a new collection each time; a video matches only if its Group string equals
            // the enum name exactly, case included.
            DEXTVideos = new ObservableRangeCollection<Video>(Videos.Where(x => x.Group == Group.DEXT.ToString()));          
        }
        
        /// <summary>
        /// Executes the command to load all Math Tutorial Videos.
        /// </summary>
        void ExecuteLoadMathTutorialVideosCommand()
        {
            // Same exact string match against the enum name as the DEXT filter.
            MathTutorialVideos = new ObservableRangeCollection<Video>(Videos.Where(x => x.Group == Group.MathTutorial.ToString()));
        }
        
        /// <summary>
        /// Executes the command to navigate to the video search page.
        /// </summary>
        async Task ExecuteShowSearchVideosCommand()
        {
            // ToList passes a snapshot, so later replacements of Videos do not change what the
            // search page searches.
            var navigationParameters = new NavigationParameters
            {
                { Constants.Videos, Videos.ToList() }
            };

            await _navigationService.NavigateAsync("VideoSearchPage", navigationParameters).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Executes the command to navigate to video player page.
        /// </summary>
        /// <param name="obj">The video to play.</param>
        async Task ExecuteShowVideoPlayerCommand(object obj)
        {
            // Taking object means a null or non-Video argument is ignored instead of navigated.
            if (!(obj is Video video))
            {
                return;
            }

            var navigationParameters = new NavigationParameters
            {
                { "video", video }
            };

            // The video goes under the "video" key, which the player's OnNavigatedTo reads.
            await _navigationService.NavigateAsync("VideoPlayerPage", navigationParameters).ConfigureAwait(false);
        }

        public async Task InitializeAsync()
        {
            try
            {
                IsBusy = true;

                // BeginInvokeOnMainThread only queues this work. The finally block therefore
                // clears IsBusy before it runs, and exceptions raised inside it do not reach the
                // catch below.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Once banners exist this returns before LoadVideos as well, so a repeat run
                    // neither re-adds banners nor reloads videos.
                    if (Banners.Any())
                    {
                        return;
                    }
                    
                    Banners.AddRange(new List<string>
                    {    
                        "banner_logo.json",                       
                        "banner_textbooks.json",
                        "banner_storybooks.json",
                        "banner_peterpiper_AR.json",
                        "banner_IL_AR.json",
                        "banner_protocode.json",
                        "banner_science_lab.json",
                        "banner_learn_anywhere.json"
                    }, NotifyCollectionChangedAction.Add);
                    
                    LoadVideos();
                });
            }
            catch (Exception exception)
            {
                Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Error", exception.Message, "OK"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        void LoadVideos()
        {
            // Always forces a fetch, so on this path the 30-day age check never decides.
            GetVideos(true);
        }

        void GetVideos(bool force = false)
        {
            // GetAndFetchLatest emits the cached list first when one exists. If the predicate asks
            // for a fetch, it then calls GetRemoteVideosAsync, stores the result under the same
            // key and emits again, so the subscriber can run twice.
            BlobCache.UserAccount.GetAndFetchLatest(Constants.Videos,
                GetRemoteVideosAsync,
                offset =>
                {
                    // Age of the cached entry; for example, one stored 31 days ago exceeds the
                    // 30-day limit and is refetched even without force.
                    TimeSpan elapsed = DateTimeOffset.Now - offset;
                    return force||  elapsed > TimeSpan.FromDays(30);
                }).Subscribe(videos => Device.BeginInvokeOnMainThread(() =>//Fires immediately if newer or fetchs then fires if older
                {
                    Videos.ReplaceRange(videos);
                    UpdateCollections();
                }), exception => Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Error", exception.Message, "OK")));

        }

        async Task<IEnumerable<Video>> GetRemoteVideosAsync()
        {
            // Offline, the current list is returned, and the cache then stores whatever is already
            // shown, even an empty list.
            if (IsNotConnected)
            {
                return new List<Video>(Videos);
            }

            // The response is disposed when the block ends; Fusillade's UserInitiated priority
            // ranks this request above background ones.
            using (var response = await _apiManager.GetVideos(Priority.UserInitiated))
            {
                if (response.IsSuccessStatusCode)
                {
                   string content = await response.Content.ReadAsStringAsync();
                    
                   IEnumerable<Video> videos = JsonConvert.DeserializeObject<IEnumerable<Video>>(content);
                   
                   return await Task.Run(() => videos);
                }

                // On a failed status the reason phrase becomes the event name and the body is
                // logged under the status code; the current list is then returned, as when
                // offline.
                Analytics.TrackEvent(response.ReasonPhrase, new Dictionary<string, string>
                {                                
                    { response.StatusCode.ToString(), await response.Content.ReadAsStringAsync() }
                });               
            }
            
            return new List<Video>(Videos);
        }

        /// <summary>
        /// Updates the collections.
        /// </summary>
        void UpdateCollections()
        {
           ExecuteLoadDEXTVideosCommand();
        }

        #endregion
    }
}
