/*
 * Defines a Xamarin.Forms page whose layout comes from its XAML, compiled ahead of time and built
 * at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PanCardView;
using PanCardView.Processors;

using RalroLin.Cells;
using RalroLin.Converters;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgrammingPage : ContentPage
    {
        public ProgrammingPage()
        {
            // Builds the XAML-declared elements; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
