/*
 * Searches a list of PDFs handed in by navigation and opens the reader for a chosen one.
 * OnNavigatedTo keeps the list passed under Constants.Pdfs. SearchCommand refills SearchResults
 * with the entries whose titles contain SearchTerm and alerts when none match.
 * ShowPDFReaderCommand passes the chosen PDF to the reader page under the "pdf" key, the key the
 * reader's OnNavigatedTo looks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Views;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    
    public class PDFSearchPageViewModel : NavigationViewModelBase
    {
        private string _searchTerm;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;

        public PDFSearchPageViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService)
            : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
                _pageDialogService = pageDialogService;
            SearchResults = new ObservableRangeCollection<Pdf>();

            SearchCommand = new DelegateCommand(async () => await ExecuteSearchCommand().ConfigureAwait(false));
            ShowPDFReaderCommand = new DelegateCommand<Pdf>(async (pdf) => await ExecuteShowPDFReaderCommand(pdf).ConfigureAwait(false));
        }
        public List<Pdf> PDFS { get; private set; }

        /// <summary>
        /// SearchTerm raises no change notification; the search reads the backing field only when
        /// the command runs.
        /// </summary>
        public string SearchTerm
        {
            get => _searchTerm;
            set => _searchTerm = value;
        }

        public ObservableRangeCollection<Pdf> SearchResults { get; set; }

        public DelegateCommand SearchCommand { get; }

        public DelegateCommand<Pdf> ShowPDFReaderCommand { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if(!parameters.ContainsKey(Constants.Pdfs))
                return;

            PDFS = (List<Pdf>)parameters[Constants.Pdfs];
        }

        private async Task ExecuteSearchCommand()
        {
            // The IsBusy guard drops a second search started while one is still running.
            if(IsBusy)
                return;

            IsBusy = true;

            try
            {
                SearchResults.Clear();
                // Both sides are lower-cased with the invariant culture, so "math" matches
                // "Applied MATHEMATICS". A null term becomes empty, which every title contains, so
                // every PDF is listed.
                SearchResults.AddRange(PDFS?.Where(x => x.Title.ToLowerInvariant().Contains((_searchTerm ?? string.Empty).ToLowerInvariant())));
            }
            finally
            {
                IsBusy = false;
            }

            // The count is checked after the finally block, so IsBusy is already false when the
            // alert is queued.
            if (SearchResults.Count == 0)
            {
                Device.BeginInvokeOnMainThread(async () => await _pageDialogService.DisplayAlertAsync("PRILENO Digital Library", "No results found.", "Ok").ConfigureAwait(false));
            }
        }

        private async Task ExecuteShowPDFReaderCommand(Pdf pdf)
        {
            var parameters = new NavigationParameters
            {
                {"pdf", pdf}
            };

            await _navigationService.NavigateAsync(nameof(PDFReaderPage), parameters).ConfigureAwait(false);
        }
    }
}
