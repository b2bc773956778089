/*
 * Code-behind for the video search page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class VideoSearchPage : ContentPage
    {
        public VideoSearchPage()
        {
            InitializeComponent();
        }
    }
}
