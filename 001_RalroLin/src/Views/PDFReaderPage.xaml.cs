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
    }
}
