/*
 * View model for the video search page. OnNavigatedTo takes the list passed under the Videos key.
 * The search command fills SearchResults with videos whose titles contain the term, ignoring case,
 * and shows an alert when nothing matches. Choosing a result opens the player page with that
 * video.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    /// <summary>
    /// ViewModel for video search page.
    /// </summary>
    public class VideoSearchPageViewModel : NavigationViewModelBase
    {
        readonly INavigationService _navigationService;
        readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Starts empty, so a search before any list arrives finds nothing.
        /// </summary>
        public List<Video> Videos { get; set; } = new List<Video>();

        public string SearchTerm { get; set; }

        public ObservableRangeCollection<Video> SearchResults { get; set; }

        public DelegateCommand SearchCommand { get; }

        public DelegateCommand<Video> ShowVideoPlayerCommand { get; }

        #region Constructors

        public VideoSearchPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) 
            : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;

            SearchResults = new ObservableRangeCollection<Video>();

            SearchCommand = new DelegateCommand(async () =>
                await ExecuteSearchCommand().ConfigureAwait(false));

            ShowVideoPlayerCommand = new DelegateCommand<Video>(async (Video video) =>
                await ExecuteShowVideoPlayerCommand(video).ConfigureAwait(false));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey(Constants.Videos))
            {
                return;
            }

            // The cast needs a List<Video>; the library page passes Videos.ToList(), which fits.
            Videos = (List<Video>)parameters[Constants.Videos];
        }

        #endregion

        #region Methods


        async Task ExecuteSearchCommand()
        {
            // The busy flag drops a search started while another is still running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                SearchResults.Clear();

                // Both sides are lower-cased with the invariant culture, and a null or empty term
                // matches every title, so it returns the whole list.
                SearchResults.AddRange(Videos?.Where(x => x.Title.ToLowerInvariant().Contains((SearchTerm ?? string.Empty).ToLowerInvariant())), NotifyCollectionChangedAction.Add);
            }
            finally
            {
                IsBusy = false;
            }

            // Checked after the busy flag is cleared; the alert covers both an empty source list
            // and a term with no match.
            if (SearchResults.Count == 0)
            {
                Device.BeginInvokeOnMainThread(async ()=> await _pageDialogService.DisplayAlertAsync("PRILENO Digital Library", "No results found.", "Ok").ConfigureAwait(false));

            }
        }

        async Task ExecuteShowVideoPlayerCommand(Video video)
        {
            var navigationParameters = new NavigationParameters
            {
                { "video", video }
            };

            // The video goes under the "video" key that the player's OnNavigatedTo reads.
            await _navigationService.NavigateAsync("VideoPlayerPage", navigationParameters).ConfigureAwait(false);
        }

        #endregion
    }
}
