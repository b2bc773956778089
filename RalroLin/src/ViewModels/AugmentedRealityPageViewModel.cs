/*
 * Backs the augmented reality page with four commands that reach the page only through
 * MessagingCenter messages or leave it by absolute navigation. Both leaving commands send
 * CancelSpeech before navigating, and RestartGame sends it before RestartGame. Navigating away
 * from the page sends Destroy so that subscribers can tear down.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RalroLin.Infrastructure;
using System;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    public class AugmentedRealityPageViewModel : NavigationViewModelBase
    {
        public DelegateCommand GoToDefaultPageCommand { get; set; }
        public DelegateCommand RestartTrackingCommand { get; set; }
        public DelegateCommand RestartGameCommand { get; set; }
        public DelegateCommand GoToScanPageCommand { get; set; }
        public AugmentedRealityPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) : base(deviceService, navigationService, pageDialogService)
        {
            GoToDefaultPageCommand = new DelegateCommand(() =>
            {
                MessagingCenter.Send(this, Constants.CancelSpeech);
                // A leading slash makes this an absolute route, so the stack is rebuilt from the
                // master page rather than pushed on top of this page.
                NavigateAbsoluteCommand.Execute("/CustomMasterPage/NavigationPage/PDFLibraryPage");
            });

            RestartTrackingCommand = new DelegateCommand(() =>
            {
                MessagingCenter.Send(this, Constants.RestartTracking);
            });

            RestartGameCommand = new DelegateCommand(() =>
            {
                // An exception from either send goes to App Center error tracking instead of
                // escaping the command.
                try
                {
                    MessagingCenter.Send(this, Constants.CancelSpeech);
                    MessagingCenter.Send(this, Constants.RestartGame);
                }
                catch(Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            });

            GoToScanPageCommand = new DelegateCommand(() =>
            {
                MessagingCenter.Send(this, Constants.CancelSpeech);
                NavigateAbsoluteCommand.Execute("/CustomMasterPage/NavigationPage/ScannerPage");
            });
        }

        public override void Destroy()
        {
            base.Destroy();
        }
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Sent after the base handling; the message carries only the sender.
            MessagingCenter.Send(this, Constants.Destroy);
        }
    }
}
