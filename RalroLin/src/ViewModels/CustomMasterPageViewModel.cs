/*
 * Drives the app's side menu: it builds the menu entries, reacts to a selected entry, signs the
 * user out and runs an in-app password change. On construction it starts filling the menu without
 * awaiting it and asks for storage permission, and both run alongside each other. The menu
 * contents depend on values read from secure storage and preferences, and sign-out clears both of
 * those stores. Selecting an entry is decided by the name of the entry's target type. Depending on
 * that name, the selection navigates to a page, opens an external URL, starts the password dialogs
 * or runs the sign-out command.
 */
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Fusillade;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using RalroLin.Services;
using RalroLin.Views;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using MenuItem = RalroLin.Models.MenuItem;

namespace RalroLin.ViewModels
{
    /// <summary>
    /// View model behind the custom master (side menu) page, built on the shared navigation base
    /// class.
    /// </summary>
    public class CustomMasterPageViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Holds the same navigation service that is passed to the base class; SelectMenuItem
        /// navigates through this field, while sign-out goes through the base's NavigationService
        /// property and NavigateAbsoluteCommand.
        /// </summary>
        INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IApiManager _apiManager;
        /// <summary>
        /// Opened in the external browser when the entry whose TargetType is AppShell is chosen;
        /// that type is only a marker and is never navigated to.
        /// </summary>
        private const string tvURL = "https://play.streamingvideoprovider.com/popapp.php?l=445027&w=720&h=800&p=4GE35AGFE12D4C4&title=&bgcolor1=%23ffffff&bgcolor2=%23e0e0e0&hide_playlist=&hide_description=&hide_live_chat=1&layout=default&is_inversed=&theme=light&image=https%3A%2F%2Fmember.streamingvideoprovider.com%2Fpanel%2Fserver%2Fclip%3Fa%3DGenerateThumbnail%26clip_id%3D3265945%26size%3Dlarge%26playlist_id%3D445027%26is_playlist%3D1%26segmentName%3Dsingle&use_html5=1&live_id=&sel_playlist=1h2jf94gfaca5g0&sel_multiplaylist=&is_responsive=1&is_vertical=&one_thumb_per_row=1&thumbs_size=medium&disable_hash=1&skinAlpha=50&colorBase=%23250864&colorIcon=&colorHighlight=%237f54f8&fs_popin=&start_volume=&close_button=&player_align=NONE&player_bar=1&auto_play=&auto_hide_player_controls=1&chat_position=&description_position=&playlist_position=&allow_fullscreen=1&player_start_volume=&widget_height_behavior=0&template_published_fields=-1&play_button=1&play_button_style=pulsing&show_auto_play_next=1&auto_play_next=1&floating_player=none";

        /// <summary>
        /// Each run replaces MenuItems with a freshly built collection; the auto-property setter
        /// raises no change notification itself.
        /// </summary>
        public DelegateCommand LoadMenuItemsCommand { get; set; }
        /// <summary>
        /// Bound for direct use and also run by SelectMenuItem when the Sign Out entry is chosen.
        /// </summary>
        public DelegateCommand SignOutCommand { get; set; }
        public CustomMasterPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService, IApiManager apiManager)
            : base(deviceService, navigationService, pageDialogService)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _apiManager = apiManager;
            LoadMenuItemsCommand = new DelegateCommand(async () =>
            {
                await InitMenuItems();
            });
            // Runs in the constructor without being awaited. The menu fills in after construction,
            // once the secure storage read in InitMenuItems completes.
            LoadMenuItemsCommand.Execute();
            // Async void and not awaited, so the permission check runs at the same time as the
            // menu load started just above.
            RequestPermission();

            SignOutCommand = new DelegateCommand(async () =>
            {
                // Both stores are cleared before navigating, so the username and principal flag
                // read by InitMenuItems and the password checked by ChangePassword are gone for
                // the next session.
                Preferences.Clear();
                SecureStorage.RemoveAll();
                // On iOS the app returns to the login page with the shared username and password
                // passed as navigation parameters; other platforms reset the stack to the campaign
                // page through the base class's absolute-navigation command.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await NavigationService.NavigateAsync("/LoginPage", ("username", "FightCorona"), ("password", "<DEMO_PASSWORD>"));
                }
                else
                {
                    NavigateAbsoluteCommand.Execute("CoronaCampaignPage");
                }
            });
        }
        /// <summary>
        /// Acts only when storage permission is not already granted: it optionally shows a
        /// rationale alert, then makes the system request.
        /// </summary>
        private async void RequestPermission()
        {
            if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                {
                    // The rationale alert is queued on the main thread and not awaited. The system
                    // request below therefore goes ahead without waiting for the user to dismiss
                    // it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this._pageDialogService.DisplayAlertAsync("Need Storage Access", "Storage access is required.", "OK");
                    });
                }
                await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            }
        }

        /// <summary>
        /// Replaced wholesale by InitMenuItems rather than cleared and refilled.
        /// </summary>
        public ObservableRangeCollection<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// Embedded SVG resource path for the profile icon; it is constant.
        /// </summary>
        public string ProfileIcon
        {
            get { return "resource://RalroLin.Resources.SVG.outline-person_outline-24px.svg"; }
        }

        /// <summary>
        /// The getter builds a new command on every read, and each one simply forwards the tapped
        /// item to SelectMenuItem.
        /// </summary>
        public DelegateCommand<MenuItem> ItemSelectedCommand
        {
            get
            {
                return new DelegateCommand<MenuItem>((item) => SelectMenuItem(item));
            }
        }

        /// <summary>
        /// Builds eight fixed entries, with Assessments at index 6 and Sign Out at index 7, then
        /// inserts up to two more at index 6. When both conditions hold, Change Password goes in
        /// first and My Devices is then placed ahead of it. The tail then reads Professional
        /// Courses, My Devices, Change Password, Assessments, Sign Out, for ten entries in total.
        /// </summary>
        private async Task InitMenuItems()
        {
            MenuItems = new ObservableRangeCollection<MenuItem>()
            {
                new MenuItem()
                {
                    // Titles are for display only; SelectMenuItem decides by TargetType name, so
                    // the AppShell, AboutPage and CoronaCampaignPage types below act as markers
                    // for the TV link, password change and sign-out.
                    Title = "Book Library (K-12)",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(PDFLibraryPage)
                },
                new MenuItem()
                {
                    Title = "Science Experiments",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-video_library-24px.svg",
                    TargetType = typeof(VideoLibraryPage)
                },
                new MenuItem()
                {
                    Title = "Interactive Learning (AR)",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(ScannerPage)
                },
                new MenuItem()
                {
                    Title = "Programming For Everyone",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(ProgrammingPage)
                },
                new MenuItem()
                {
                    Title = "SWL TV",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(AppShell)
                },
                new MenuItem()
                {
                    Title = "Professional Courses",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(ProfessionalCoursesPage)
                },
                new MenuItem()
                {
                    Title = "Assessments",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(AssessmentsPage)
                },
                new MenuItem()
                {
                    Title = "Sign Out",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(CoronaCampaignPage)
                }
            };

            // Read after the fixed list is assigned, so the collection exists before this await
            // completes.
            var username = await SecureStorage.GetAsync(Constants.Username);

            // Only accounts other than the shared one get Change Password; string.Equals here is
            // an ordinal, case-sensitive comparison.
            if (!username.Equals("FightCorona"))
            {
                MenuItems.Insert(6, new MenuItem()
                {
                    Title = "Change Password",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(AboutPage)
                });
            }

            // Defaults to false, so when the principal flag was never stored, My Devices is left
            // out.
            if (Preferences.Get(Constants.IsPrincipalUser, false))
            {
                MenuItems.Insert(6, new MenuItem()
                {
                    Title = "My Devices",
                    IconSource = "resource://RalroLin.Resources.SVG.outline-picture_as_pdf-24px.svg",
                    TargetType = typeof(MyDevicesPage)
                });
            }
        }

        /// <summary>
        /// Checks the target type's simple name against fixed strings in order; anything not
        /// matched falls through to plain navigation by type name.
        /// </summary>
        private async void SelectMenuItem(MenuItem item)
        {
            if (item.TargetType.Name.Equals("ScannerPage"))
            {
                // Defaults to true, so until the flag is stored as false the video player page
                // opens first with the flag as a parameter; only a stored false opens the scanner
                // page directly.
                if (Preferences.Get(Constants.HideILVideo, true))
                {
                    await _navigationService.NavigateAsync($"{nameof(NavigationPage)}/VideoPlayerPage", (Constants.HideILVideo, true));
                }
                else
                {
                    await _navigationService.NavigateAsync($"{nameof(NavigationPage)}/{item.TargetType.Name}");
                }
            }
            else if (item.TargetType.Name.Equals("AboutPage"))
            {
                await ChangePassword();
            }
            else if (item.TargetType.Name.Equals("CoronaCampaignPage"))
            {
                SignOutCommand.Execute();
            }
            else if (item.TargetType.Name.Equals("AppShell"))
            {
                // Opens the fixed URL through Xamarin.Essentials' Browser instead of navigating
                // inside the app.
                await Browser.OpenAsync(tvURL);
            }
            else
            {
                // Pushes the page inside a NavigationPage, using the type's simple name as the
                // route, as in "NavigationPage/PDFLibraryPage".
                await _navigationService.NavigateAsync($"{nameof(NavigationPage)}/{item.TargetType.Name}");
            }
        }

        /// <summary>
        /// Runs a chain of dialogs in which cancelling any prompt ends the flow silently, while an
        /// empty entry, a wrong password or a failed request ends it with an alert; nothing
        /// retries.
        /// </summary>
        private async Task ChangePassword()
        {
            var currentPasswordResponse = await UserDialogs.Instance.PromptAsync("Enter your current password.", null, "NEXT", "CANCEL", "Current Password");
            if (currentPasswordResponse.Ok)
            {
                if (string.IsNullOrWhiteSpace(currentPasswordResponse.Text))
                {
                    await UserDialogs.Instance.AlertAsync("You must enter your current password", "Error", "OK");
                }
                else
                {
                    // The entered password is checked against the copy kept in secure storage, not
                    // against the server; a missing or blank copy stops the flow.
                    var password = await SecureStorage.GetAsync(Constants.Password);
                    if (string.IsNullOrWhiteSpace(password))
                    {
                        await UserDialogs.Instance.AlertAsync("You don't have a password setup. Contact your system administrator on support@company.example", "Error", "OK");
                    }
                    else
                    {
                        // Only the entered text is trimmed; the stored value and the new password
                        // are used exactly as they are, and the comparison is ordinal and
                        // case-sensitive.
                        if (currentPasswordResponse.Text.Trim().Equals(password))
                        {
                            var newPasswordResponse = await UserDialogs.Instance.PromptAsync("Enter your new password.", null, "DONE", "CANCEL", "New Password");
                            if (newPasswordResponse.Ok)
                            {
                                if (string.IsNullOrWhiteSpace(newPasswordResponse.Text))
                                {
                                    await UserDialogs.Instance.AlertAsync("You must enter your new password", "Error", "OK");
                                }
                                else
                                {
                                    var confirmed = await UserDialogs.Instance.ConfirmAsync($"You are about to change your password to {newPasswordResponse.Text}", "Attention", "CONTINUE", "CANCEL");
                                    if (confirmed)
                                    {
                                        // The loading dialog stays up across the network call and
                                        // is hidden in both the success and failure branches
                                        // below.
                                        var dialog = UserDialogs.Instance.Loading("Please wait", null, null, true);
                                        dialog.Show();

                                        // The old password sent is the stored copy rather than the
                                        // typed text, and the confirmation field repeats the new
                                        // password because the user enters it only once.
                                        var keyValues = new Dictionary<string, object>
                                        {
                                            { "oldpassword",  password },
                                            { "newpassword", newPasswordResponse.Text },
                                            { "confirmpassword", newPasswordResponse.Text}
                                        };

                                        // Fusillade's UserInitiated priority marks this as a
                                        // request the user is waiting on.
                                        var response = await _apiManager.ChangePassword(keyValues, Priority.UserInitiated);

                                        // True only for 2xx status codes; any other status goes to
                                        // the error branch.
                                        if (response.IsSuccessStatusCode)
                                        {
                                            if (dialog.IsShowing)
                                            {
                                                dialog.Hide();
                                            }

                                            await UserDialogs.Instance.AlertAsync("Your password has been changed successfully.", "Password Change", "OK");
                                            // The stored password is replaced only after the
                                            // backend accepts the change, so the current-password
                                            // check above matches the new password next time.
                                            await SecureStorage.SetAsync(Constants.Password, newPasswordResponse.Text);
                                        }
                                        else
                                        {
                                            if (dialog.IsShowing)
                                            {
                                                dialog.Hide();
                                            }

                                            // The raw response body becomes the message of the
                                            // exception reported to App Center, so the server's
                                            // error text is kept in the report.
                                            Crashes.TrackError(new Exception($"{await response.Content.ReadAsStringAsync()}"));
                                            await UserDialogs.Instance.AlertAsync("Unable to change your password. Kindly check your internet connection and try again. If the issue persists contact the system administrator at support@company.example", "Error", "OK");
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A mismatch ends the flow; the user must pick the menu entry again to
                            // retry.
                            await UserDialogs.Instance.AlertAsync("The entered password is incorrect. Try again.", "Error", "OK");
                        }
                    }
                }
            }
        }
    }
}
