/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class VideoLibraryPage : ContentPage
    {
        public VideoLibraryPage()
        {
            InitializeComponent();
        }
    }
}
