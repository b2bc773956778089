using RalroLin.Infrastructure;
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class PDFReaderPage : ContentPage
    {
        /// <summary>
        /// Markup only; loading and retry overlays are driven by IsBusy and ShouldRetry bindings.
        /// </summary>
        public PDFReaderPage()
            => InitializeComponent();

        /// <summary>
        /// Going back runs the view model's GoBack, which tells the library whether to reload.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as NavigationViewModelBase)?.GoBackCommand.Execute();
            return true;
        }
    }
}
