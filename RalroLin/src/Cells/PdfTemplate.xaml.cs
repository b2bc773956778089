/*
 * A Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfTemplate : ContentView
    {
        public PdfTemplate()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
