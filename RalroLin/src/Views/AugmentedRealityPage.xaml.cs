/*
 * Code-behind for a Xamarin.Forms page built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AugmentedRealityPage : ContentPage
    {
        public AugmentedRealityPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
