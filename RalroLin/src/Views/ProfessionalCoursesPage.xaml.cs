/*
 * Code-behind for a Xamarin.Forms page; the constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfessionalCoursesPage: ContentPage
    {
        public ProfessionalCoursesPage()
        {
            InitializeComponent();
        }
    }
}
