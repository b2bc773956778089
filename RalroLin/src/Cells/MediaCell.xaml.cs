/*
 * A Xamarin.Forms view whose layout comes from its XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaCell : ContentView
    {
        public MediaCell()
        {
            // Builds the controls declared in the XAML, so run this before using any of them.
            InitializeComponent();
        }
    }
}
