/*
 * Code-behind of a XAML page with no logic; InitializeComponent builds the compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
