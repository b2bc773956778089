/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionView
    {
        public ConnectionView()
        {
            // Loads the compiled XAML, creating the view's declared elements.
            InitializeComponent();
        }
    }
}
