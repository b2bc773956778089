/*
 * Drives the sign-in screen: it validates the entered credentials, posts them with device details
 * through IApiManager, and on success saves the returned session data before navigating into the
 * app. The access token, user name and password go to SecureStorage, while package, level, expiry
 * and user id go to Preferences. Principal users also get their device list cached in Akavache,
 * where MyDevicesPageViewModel reads it. A failed sign-in becomes a numbered alert, and a separate
 * command requests a password reset by email.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Permissions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using Refit;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    public class LoginPageViewModel : NavigationViewModelBase
    {
        INavigationService _navigationService;
        IPageDialogService _pageDialogService;
        IApiManager _apiManager;
        /// <summary>
        /// Bound to the entry fields; OnNavigatedTo can prefill both, and ExecuteLoginCommand trims
        /// them before sending.
        /// </summary>
        [Reactive] public string Username { get; set; }
        [Reactive] public string Password { get; set; }
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand ForgotPasswordCommand { get; }
        public DelegateCommand<string> OpenBrowserCommand { get; }
        public LoginPageViewModel(IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IApiManager apiManager) : base(deviceService,
        navigationService, pageDialogService)
        {
            this._navigationService = navigationService;
            this._pageDialogService = pageDialogService;
            this._apiManager = apiManager;
            // Login runs through the base class RunSafe with a busy message; ExecuteLoginCommand
            // starts only when the command fires, because the call sits inside the lambda.
            LoginCommand = new DelegateCommand(async () => await RunSafe(ExecuteLoginCommand(), runningMessage: "Please wait"));
            // The command parameter is appended to a fixed portal prefix to form the page opened
            // in the system browser.
            OpenBrowserCommand = new DelegateCommand<string>((endpoint) => Browser.OpenAsync("http://portal.example/" + endpoint));
            ForgotPasswordCommand = new DelegateCommand(async () => await ExecuteForgotPasswordCommand());
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            await UserDialogs.Instance.AlertAsync("Enter your username and password or email sales@company.example for your credentials.", "Welcome");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Prefill happens only when both keys are passed; a single key leaves the current
            // values untouched.
            if (parameters.ContainsKey("username") && parameters.ContainsKey("password"))
            {
                this.Username = parameters.GetValue<string>("username");
                this.Password = parameters.GetValue<string>("password");
            }
        }
        async Task ExecuteLoginCommand()
        {
            // Checks run in order: connectivity, then username, then password. The first one that
            // fails shows its alert and returns before any request is made.
            if (IsNotConnected)
            {
                Device.BeginInvokeOnMainThread(async () => await this._pageDialogService.DisplayAlertAsync("Attention", "No Internet Access", "OK"));
                return;
            }
            if (string.IsNullOrWhiteSpace(this.Username))
            {
                Device.BeginInvokeOnMainThread(async () => await this._pageDialogService.DisplayAlertAsync("Attention", "Username cannot be empty", "OK"));
                return;
            }
            if (string.IsNullOrWhiteSpace(this.Password))
            {
                Device.BeginInvokeOnMainThread(async () => await this._pageDialogService.DisplayAlertAsync("Attention", "Password cannot be empty", "OK"));
                return;
            }

            // Besides the trimmed credentials, the body carries the device name, model,
            // manufacturer and OS version string, with idiom and platform converted by ToString.
            var data = new Dictionary<string, object>
            {
                { "username", this.Username.Trim() },
                { "password", this.Password.Trim() },
                { "Name", DeviceInfo.Name },
                { "Idiom", DeviceInfo.Idiom.ToString() },
                { "Model", DeviceInfo.Model },
                { "Platform", DeviceInfo.Platform.ToString() },
                { "Manufacturer", DeviceInfo.Manufacturer },
                { "VersionString", DeviceInfo.VersionString }
            };

            var responseMessage = await this._apiManager.SignIn(data);

            if (responseMessage.IsSuccessStatusCode)
            {
                // The body is parsed twice. The first parse yields either a JSON object or, when
                // the server sends the JSON encoded as a string, the inner text. ToString turns
                // either back into JSON text, which the second parse maps onto
                // AuthenticationTicket.
                var jsonResult = JsonConvert.DeserializeObject(await responseMessage.Content.ReadAsStringAsync()).ToString();
                var ticket = await Task.Run(() => JsonConvert.DeserializeObject<AuthenticationTicket>(jsonResult));
                // Secrets go to SecureStorage and the rest to Preferences; MyDevicesPageViewModel
                // later reads the package name and subscription limit, and UserLevel is stored as
                // an int rather than text.
                await SecureStorage.SetAsync(Constants.AccessToken, ticket.AccessToken);
                Preferences.Set(Constants.IsPrincipalUser, ticket.IsPrincipalUser);                
                Preferences.Set(Constants.PackageName, ticket.Package.Name);
                Preferences.Set(Constants.MaxSubscriptions, ticket.Package.MaxSubscriptions);
                Preferences.Set(Constants.TokenExpiry, ticket.ExpiresIn.DateTime);
                Preferences.Set(Constants.UserId, ticket.UserId);
                Preferences.Set(Constants.UserLevel, int.Parse(ticket.UserLevel));
                await SecureStorage.SetAsync(Constants.Username, ticket.UserName);
                // The stored password is the trimmed one the user typed, not a value from the
                // response.
                await SecureStorage.SetAsync(Constants.Password, this.Password.Trim());

                if (ticket.IsPrincipalUser)
                {
                    // Only principal users get the device list cached, under the key
                    // MyDevicesPageViewModel reads.
                    Akavache.BlobCache.UserAccount.InsertObject(Constants.Devices, ticket.Devices);
                }

                // The path is absolute, so the login page does not stay on the navigation stack
                // behind the library page.
                NavigateAbsoluteCommand.Execute("/CustomMasterPage/NavigationPage/PDFLibraryPage");

            }
            else
            {
                // This fallback text is shown when the body cannot be parsed or lists no login
                // failures.
                var errorMsg = "Unable to login";
                var jsonResult = await responseMessage.Content.ReadAsStringAsync();
                try
                {


                    var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(jsonResult);
                    if (errorResponse != null && errorResponse.LoginFailure?.Length > 0)
                    {
                        errorMsg = $"The following errors occured: {Environment.NewLine}";
                        // Builds a numbered list with one line per failure. For ["A", "B"] the
                        // message ends with "1. A " plus a newline, then "2. B"; only the last
                        // item gets no trailing newline.
                        for (var i = 0; i < errorResponse.LoginFailure.Length; i++)
                        {
                            if (i != errorResponse.LoginFailure.Length - 1)
                            {
                                errorMsg += $"{i + 1}. {errorResponse.LoginFailure[i]} {Environment.NewLine}";
                            }
                            else
                            {
                                errorMsg += $"{i + 1}. {errorResponse.LoginFailure[i]}";
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A body that ErrorResponse cannot parse is reported but does not stop the
                    // alert.
                    Crashes.TrackError(ex);                    
                }
                finally
                {
                    // This runs whether or not parsing succeeded, so the user always sees an alert
                    // and the raw response body is always sent to App Center Crashes.
                    Device.BeginInvokeOnMainThread(async () => await this._pageDialogService.DisplayAlertAsync("Attention", errorMsg, "Ok"));
                    Crashes.TrackError(new System.Exception(jsonResult));                    
                }
            }
            
        }

        async Task ExecuteForgotPasswordCommand()
        {
            // Cancelling the prompt does nothing; confirming with blank text shows an error
            // without calling the API.
            var promptResult = await UserDialogs.Instance.PromptAsync("Enter the email address associated with your account.", null, "DONE", "CANCEL", "Email Address", InputType.Default);
            if (promptResult.Ok)
            {
                if (string.IsNullOrWhiteSpace(promptResult.Text))
                {
                    await UserDialogs.Instance.AlertAsync("You must enter an email address", "Error", "OK");
                }
                else
                {                    
                    // Only the trimmed address is sent. A non-success status reports the response
                    // body to Crashes and shows a generic failure alert.
                    var responseMessage = await _apiManager.ResetPassword(promptResult.Text.Trim());
                    if (responseMessage.IsSuccessStatusCode)
                    {
                        await UserDialogs.Instance.AlertAsync("Your password has been reset and sent to you via your registered email address. You can change it once you login.", "Password Reset", "OK");
                    }
                    else
                    {
                        Crashes.TrackError(new Exception(await responseMessage.Content.ReadAsStringAsync()));
                        await UserDialogs.Instance.AlertAsync("Unable to reset your password. Kindly check your internet connection and try again.", "Attention", "OK");
                    }
                }
            }
        }
    }
}
