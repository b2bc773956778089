/*
 * Master-detail page that clears the menu's selection after each tap and shows the stored username
 * each time the page appears.
 */
using System;
using RalroLin.ViewModels;
using RalroLin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMasterPage : MasterDetailPage
    {
        public CustomMasterPage()
        {
            InitializeComponent();

            // Clearing the selection lets the same menu item be tapped again.
            MenuListView.ItemSelected += (sender, e) => ((ListView)sender).SelectedItem = null;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // GetAsync yields null when no username is stored, leaving the label empty.
            userName.Text = await SecureStorage.GetAsync(Constants.Username);
        }
    }
}
