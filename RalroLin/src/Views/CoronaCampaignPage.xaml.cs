/*
 * Code-behind for a Xamarin.Forms page whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class CoronaCampaignPage : ContentPage
    {
        public CoronaCampaignPage()
        {
            // Loads the XAML layout, so named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
