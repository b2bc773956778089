/*
 * Splash page view model that picks the first page. Its command reads a stored access token and
 * its expiry time. A non-blank, unexpired token leads to the PDF library page. Otherwise, and on
 * any exception, iOS goes to LoginPage and other platforms to CoronaCampaignPage.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RalroLin.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    public class SplashPageViewModel : NavigationViewModelBase
    {
        public SplashPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) 
            : base(deviceService, navigationService, pageDialogService)
        {
            // The DelegateCommand runs the async method fire-and-forget, so callers that execute
            // the command cannot await it or see its exceptions.
            GoToMainPageCommand = new DelegateCommand(async () =>
                await ExecuteGoToMainPageAsync());
        }
        
        public async Task ExecuteGoToMainPageAsync()
        {
            try
            {
                // SecureStorage.GetAsync can throw on some devices; the catch below then asks for a
                // sign-in, as when no token is stored.
                var oauthToken = await SecureStorage.GetAsync(Constants.AccessToken);
               
                // With no stored expiry the default is the current time, which is earlier than the
                // second UtcNow read below. The strictly-greater check then fails, so a token
                // without an expiry counts as expired.
                var oauthTokenExpiry = Preferences.Get(Constants.TokenExpiry, DateTime.UtcNow);
                
                if (!string.IsNullOrWhiteSpace(oauthToken) && oauthTokenExpiry > DateTime.UtcNow)
                {
                    NavigateAbsoluteCommand.Execute("/CustomMasterPage/NavigationPage/PDFLibraryPage");
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.BeginInvokeOnMainThread(async () => await NavigationService.NavigateAsync("/LoginPage"));
                }
                else
                {
                    NavigateAbsoluteCommand.Execute("/CoronaCampaignPage");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NavigateAbsoluteCommand.Execute(Device.RuntimePlatform == Device.iOS ? "/LoginPage" : "/CoronaCampaignPage");
            }
        }

        public DelegateCommand GoToMainPageCommand { get; }
    }
}
