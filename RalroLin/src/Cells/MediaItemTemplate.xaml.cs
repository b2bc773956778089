/*
 * A content view compiled from XAML, with its whole layout defined in markup.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaItemTemplate : ContentView
    {
        public MediaItemTemplate()
        {
            // Builds the XAML-declared child views; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
