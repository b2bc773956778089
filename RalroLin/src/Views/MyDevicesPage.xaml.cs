/*
 * Xamarin.Forms page whose constructor only loads the layout declared in its paired XAML.
 */
using System.Reactive.Linq;
using RalroLin.Views;
using Xamarin.Forms;

namespace RalroLin.Views
{
    public partial class MyDevicesPage : ContentPage
    {
        public MyDevicesPage()
        {
            InitializeComponent();
        }
    }
}
