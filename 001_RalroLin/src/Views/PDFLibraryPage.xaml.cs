namespace RalroLin.Views
{
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/PDFLibraryPage.xaml")]
    public partial class PDFLibraryPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// The XAML layout must be loaded here, before any named element is used.
        /// </summary>
        public PDFLibraryPage()
        {
            InitializeComponent();
        }
    }
}
