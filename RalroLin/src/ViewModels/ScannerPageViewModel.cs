/*
 * View model for the scanner page. A skip command goes straight to the augmented reality page. A
 * scan result message from the scanner page leads to the same page, carrying the scanned text as a
 * navigation parameter.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services;
using RalroLin.Infrastructure;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    public class ScannerPageViewModel : NavigationViewModelBase
    {
        public ICommand SkipCommand { get; set; }

        public ScannerPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) 
            : base(deviceService, navigationService, pageDialogService)
        {
            SkipCommand = new Command(async () => await navigationService.NavigateAsync("/AugmentedRealityPage"));
            
            MessagingCenter.Subscribe<Views.ScannerPage, string>(this, Constants.ScanResult, (sender, text) =>
            {
                // Subscribers run on the sending thread, so the navigation is posted to the main
                // thread.
                Device.BeginInvokeOnMainThread(async () => await navigationService.NavigateAsync("/AugmentedRealityPage",
                    new NavigationParameters { { Constants.ScanResult, text } }));
            });
        }
    }
}
