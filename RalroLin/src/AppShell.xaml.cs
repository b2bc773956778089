/*
 * A Shell subclass whose paired XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // Loads the XAML-declared content into this instance.
            InitializeComponent();
        }
    }
}
