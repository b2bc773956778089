/*
 * Loads a catalog of PDFs through Akavache's user-account cache and a remote API, and splits it
 * into per-level shelves for a library page. InitializeAsync runs LoadAllCoursesCommand, whose
 * Initialize fills the banner list on the main thread and then forces a fetch through LoadPdfs and
 * GetPdfs. Each non-empty list that GetPdfs receives replaces the shared Pdfs collection, and
 * UpdateCollections rebuilds every shelf from it. Selecting an item or running the reader command
 * navigates to the reader page with that PDF. The search command passes a snapshot of the whole
 * catalog to the search page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using FFImageLoading.Transformations;
using Fusillade;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Services;
using RalroLin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = System.Drawing.Color;
using Image = RalroLin.Models.Image;

namespace RalroLin.ViewModels
{
    /// <summary>
    /// Pdfs is the single source for all shelves. Each shelf property is replaced by a new
    /// collection rather than edited, so bindings learn of the change through the [Reactive]
    /// setter.
    /// </summary>
    public class PDFLibraryPageViewModel : NavigationViewModelBase
    {
        [Reactive] public bool IsConnected { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> NewReleases { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> PrimaryReaders { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> UpperTeenReaders { get; set; }
        /// <summary>
        /// Not [Reactive]: the instance made in the constructor is kept and updated in place with
        /// ReplaceRange, so its own collection events notify bindings.
        /// </summary>
        public ObservableRangeCollection<Pdf> Pdfs { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> LowerTeenReaders { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> JHSReaders { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> SHSReaders { get; set; }
        [Reactive] public ObservableRangeCollection<Pdf> PreSchoolReaders { get; set; }
        [Reactive] public ObservableRangeCollection<Image> Backdrops { get; set; }
        [Reactive] public ObservableRangeCollection<string> Banners { get; set; }
        /// <summary>
        /// Works as a trigger: setting it opens the reader, and the subscription in the constructor
        /// resets it to null afterwards.
        /// </summary>
        [Reactive] public Pdf SelectedItem { get; set; }

        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IApiManager _apiManager;

        public PDFLibraryPageViewModel(IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IApiManager apiManager
        ) : base(deviceService, navigationService, pageDialogService)
        {
            Backdrops = new ObservableRangeCollection<Image>();
            Banners = new ObservableRangeCollection<string>();

            // Resetting to null after navigation lets the user pick the same PDF again and still
            // produce a change. The null from that reset is skipped by the check below.
            this.WhenAnyValue(x => x.SelectedItem)
                .Subscribe(async pdf =>
                {
                    if (pdf != null)
                    {
                        await ExecuteShowPDFReaderCommand(pdf)
                            .ConfigureAwait(false);

                        SelectedItem = null;
                    }
                });

            // Unlike the shelf commands, this one runs the full Initialize path, which adds
            // banners and loads PDFs.
            LoadAllCoursesCommand = new DelegateCommand(Initialize);
            LoadNewReleasesCommand = new DelegateCommand(ExecuteLoadNewReleasesCommand);
            LoadPrimaryReadersCommand = new DelegateCommand(ExecuteLoadPrimaryReadersCommand);
            LoadUpperTeenReadersCommand = new DelegateCommand(ExecuteLoadUpperTeenReadersCommand);
            LoadLowerTeenReadersCommand = new DelegateCommand(ExecuteLoadLowerTeenReadersCommand);
            LoadJHSReadersCommand = new DelegateCommand(ExecuteLoadJHSReadersCommand);
            LoadSHSReadersCommand = new DelegateCommand(ExecuteLoadSHSReadersCommand);
            LoadPreSchoolReadersCommand = new DelegateCommand(ExecuteLoadPreSchoolReadersCommand);
            ShowPdfReaderCommand = new DelegateCommand<Pdf>(async pdf => { await ExecuteShowPDFReaderCommand(pdf).ConfigureAwait(false); });
            ShowPdfSearchCommand = new DelegateCommand(async () => { await ExecuteShowSearchPDFsCommand().ConfigureAwait(false); });

            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _apiManager = apiManager;

            // Shelves start empty so bindings have a list before data arrives. Pdfs must exist
            // before GetPdfs, because both ReplaceRange and the offline fallback use it.
            NewReleases = new ObservableRangeCollection<Pdf>();
            JHSReaders = new ObservableRangeCollection<Pdf>();
            SHSReaders = new ObservableRangeCollection<Pdf>();
            LowerTeenReaders = new ObservableRangeCollection<Pdf>();
            PreSchoolReaders = new ObservableRangeCollection<Pdf>();
            PrimaryReaders = new ObservableRangeCollection<Pdf>();
            UpperTeenReaders = new ObservableRangeCollection<Pdf>();
            Pdfs = new ObservableRangeCollection<Pdf>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reloads only when the caller passes ReloadData as true. Without force, GetPdfs
            // fetches remotely only if the cached entry is older than 30 days.
            if (parameters.ContainsKey(Constants.ReloadData) && parameters.GetValue<bool>(Constants.ReloadData))
            {
                GetPdfs();
            }
        }
        
        public override Task InitializeAsync(INavigationParameters parameters)
        {
            // Initialize only queues its work on the main thread, so this task finishes once that
            // work is queued, not when the PDFs have loaded.
            return Task.Factory.StartNew(() => { LoadAllCoursesCommand.Execute(); }, TaskCreationOptions.LongRunning);
        }

        private void ExecuteLoadNewReleasesCommand()
        {
            // Keeps only items flagged as new releases, newest release date first.
            NewReleases = new ObservableRangeCollection<Pdf>(Pdfs.Where(x => x.IsNewRelease).OrderByDescending(x => x.ReleaseDate));
        }

        private void ExecuteLoadPrimaryReadersCommand()
        {
            // Lower-primary items come first, then upper-primary, each group in catalog order with
            // no sort.
            PrimaryReaders = new ObservableRangeCollection<Pdf>(
                Pdfs.Where(x => x.Level == Level.LowerPrimary.ToString())
                    .Concat(Pdfs.Where(x => x.Level == Level.UpperPrimary.ToString())));
        }

        private void ExecuteLoadUpperTeenReadersCommand()
        {
            UpperTeenReaders = new ObservableRangeCollection<Pdf>(
                Pdfs.Where(x => x.Level == Level.UpperTeens.ToString()).OrderByDescending(x => x.ReleaseDate));
        }

        private void ExecuteLoadLowerTeenReadersCommand()
        {
            LowerTeenReaders =
                new ObservableRangeCollection<Pdf>(Pdfs.Where(x => x.Level == Level.LowerTeens.ToString()));
        }

        private void ExecuteLoadJHSReadersCommand()
        {
            JHSReaders = new ObservableRangeCollection<Pdf>(Pdfs.Where(x => x.Level == Level.JuniorHigh.ToString()));
        }

        private void ExecuteLoadSHSReadersCommand()
        {
            // Matches the literal "SHS" rather than a Level enum name like the other shelves.
            SHSReaders = new ObservableRangeCollection<Pdf>(Pdfs.Where(x => x.Level == "SHS"));
        }

        private void ExecuteLoadPreSchoolReadersCommand()
        {
            PreSchoolReaders =
                new ObservableRangeCollection<Pdf>(Pdfs.Where(x => x.Level == Level.PreSchool.ToString()));
        }

        private async Task ExecuteShowSearchPDFsCommand()
        {
            // ToList hands the search page a copy, so later ReplaceRange calls do not change the
            // list it received.
            var parameters = new NavigationParameters
            {
                {Constants.Pdfs, Pdfs.ToList()}
            };

            await _navigationService.NavigateAsync("PDFSearchPage", parameters);
        }

        private async Task ExecuteShowPDFReaderCommand(object obj)
        {
            // A null or non-Pdf argument does nothing.
            if (!(obj is Pdf pdf))
            {
              return;
            }

            var parameters = new NavigationParameters()
            {
                {"pdf", pdf}
            };

            await _navigationService.NavigateAsync("PDFReaderPage", parameters).ConfigureAwait(false);
        }

        private void Initialize()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A non-empty banner list means Initialize has already run. Returning here
                    // also skips LoadPdfs, so running LoadAllCoursesCommand again does not
                    // refetch.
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
                    });
                    
                    // Runs inside the main-thread callback, after the banners are added.
                    LoadPdfs();
                });
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _pageDialogService.DisplayAlertAsync("Error", e.Message, "OK");
                });
            }
        }
        
        private void LoadPdfs()
        {
            GetPdfs(true);
        }

        private void GetPdfs(bool force = false)
        {
            // GetAndFetchLatest emits the cached list if one exists, then the fetched list when
            // the predicate holds, and stores that fetched result under Constants.Pdfs. The
            // predicate gets the time the entry was cached. For example, an entry cached 31 days
            // ago is refetched, while one cached 10 days ago is refetched only when force is true.
            BlobCache.UserAccount.GetAndFetchLatest(Constants.Pdfs,
                    () => GetRemotePdfsAsync(),
                    offset => (DateTimeOffset.Now - offset) > TimeSpan.FromDays(30) || force)
                .Subscribe(pdfs => Device.BeginInvokeOnMainThread(() =>
                {
                    // An empty result is ignored, so the current shelves stay as they are.
                    if (pdfs.Any())
                    {
                        // Pdfs is changed on the main thread, and the shelves are then rebuilt
                        // from the new contents.
                        Pdfs.ReplaceRange(pdfs);
                        UpdateCollections();
                    }
                }), e => Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("Error", e.Message, "OK")));
        }
        
        private async Task<IEnumerable<Pdf>> GetRemotePdfsAsync()
        {
            // When offline, returns a copy of the in-memory list, which GetAndFetchLatest then
            // stores as the latest value in the cache.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return new List<Pdf>(Pdfs);
            }
            
            using var response = await _apiManager.GetPdfs(Priority.UserInitiated);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var pdfs = JsonConvert.DeserializeObject<IEnumerable<Pdf>>(content);
                
                // Carries each existing item's LocalPath over to the item with the same Id in the
                // fresh list. For example, if Id 7 has a LocalPath in memory and the server's Id 7
                // has none, the path is copied across, so the reference to the saved file is kept.
                foreach (var pdf in Pdfs)
                {
                    if (!string.IsNullOrWhiteSpace(pdf.LocalPath) &&
                        pdfs.Any(p => p.Id == pdf.Id))
                    {
                        pdfs.FirstOrDefault(p => p.Id == pdf.Id).LocalPath = pdf.LocalPath;
                    }
                }
                
                return await Task.Run(() => pdfs);
            }
            else
            {
                // A failed response is logged as an analytics event named by the reason phrase,
                // with the status code mapped to the response body. Execution then falls through
                // to return the current list.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(response.ReasonPhrase, new Dictionary<string, string>{
                    { response.StatusCode.ToString() , await response.Content.ReadAsStringAsync() }
                });
            }

            return new List<Pdf>(Pdfs);
        }
        
        private void UpdateCollections()
        {
            // Each loader rebuilds its shelf from Pdfs, so this runs only after Pdfs has been
            // replaced.
            ExecuteLoadNewReleasesCommand();
            ExecuteLoadPrimaryReadersCommand();
            ExecuteLoadUpperTeenReadersCommand();
            ExecuteLoadLowerTeenReadersCommand();
            ExecuteLoadJHSReadersCommand();
            ExecuteLoadPreSchoolReadersCommand();
            ExecuteLoadSHSReadersCommand();
        }

        /// <summary>
        /// Bound from the page: the Load commands rebuild single shelves from Pdfs, and the Show
        /// commands navigate to other pages.
        /// </summary>
        public DelegateCommand LoadAllCoursesCommand { get; }
        public DelegateCommand LoadPrimaryReadersCommand { get; }
        public DelegateCommand LoadUpperTeenReadersCommand { get; }
        public DelegateCommand LoadLowerTeenReadersCommand { get; }
        public DelegateCommand LoadJHSReadersCommand { get; }
        public DelegateCommand LoadSHSReadersCommand { get; }
        public DelegateCommand LoadPreSchoolReadersCommand { get; }
        public DelegateCommand LoadNewReleasesCommand { get; }
        public DelegateCommand<Pdf> ShowPdfReaderCommand { get; }
        public DelegateCommand ShowPdfSearchCommand { get; set; }
    }
}
