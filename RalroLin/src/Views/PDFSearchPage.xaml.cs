/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFSearchPage: ContentPage
    {
        public PDFSearchPage()
        {
            InitializeComponent();
        }
    }
}
