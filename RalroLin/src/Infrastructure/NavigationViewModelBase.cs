/*
 * Every view model gets the Prism services from its constructor, Title, IsBusy and IsNotConnected
 * as [Reactive] properties that raise change notifications, and two navigation commands. The
 * connectivity handler subscribed in the constructor keeps IsNotConnected current until Destroy
 * unsubscribes it, so an override of Destroy has to call the base. RunSafe puts work behind a
 * loading dialog and turns a failure into an alert.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace RalroLin.Infrastructure
{
    /// <summary>
    /// Base of every view model: the injected Prism services, the title, busy and connection state,
    /// and the navigation lifecycle that Prism calls.
    /// </summary>
    public class NavigationViewModelBase : ReactiveObject, INavigationAware, IInitializeAsync, IDestructible
    {
        protected IDeviceService DeviceService { get; }
        protected INavigationService NavigationService { get; }
        protected IPageDialogService PageDialogService { get; }

        [Reactive] public string Title { get; set; }
        [Reactive] public bool IsBusy { get; set; }
        [Reactive] public bool IsNotConnected { get; set; }

        /// <summary>
        /// Resets the navigation stack to the given path; a path without the leading "/" is made
        /// absolute.
        /// </summary>
        public DelegateCommand<string> NavigateAbsoluteCommand { get; }
        public DelegateCommand GoBackCommand { get; }

        public NavigationViewModelBase(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService)
        {
            DeviceService = deviceService;
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
            // Set once from the current state, because the event only reports later changes; any
            // access short of full Internet counts as not connected.
            IsNotConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
            // For example "LoginPage" becomes "/LoginPage", which replaces the whole stack.
            NavigateAbsoluteCommand = new DelegateCommand<string>(async path =>
                await NavigationService.NavigateAsync(path.StartsWith("/") ? path : "/" + path));
            // Goes through the virtual GoBack, so a derived view model can change what going back
            // does.
            GoBackCommand = new DelegateCommand(async () => await GoBack());
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
            => IsNotConnected = e.NetworkAccess != NetworkAccess.Internet;

        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }

        public virtual Task InitializeAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual void Destroy() => Connectivity.ConnectivityChanged -= OnConnectivityChanged;

        protected virtual Task GoBack() => NavigationService.GoBackAsync(new NavigationParameters());

        /// <summary>
        /// Awaits the task behind a loading dialog; a failure is tracked and shown, not thrown.
        /// </summary>
        protected async Task RunSafe(Task task, string runningMessage = "Please wait")
        {
            // The task is already running when it is passed in; only its completion is awaited
            // here, so work before its first await runs before the dialog shows.
            IsBusy = true;
            // Shown at once, since the last argument is true, with no cancel action or cancel
            // text.
            var loading = UserDialogs.Instance.Loading(runningMessage, null, null, true);
            try
            {
                await task;
                loading.Hide();
            }
            catch (Exception ex)
            {
                // Hidden before the alert so the two dialogs do not overlap; the error goes to App
                // Center and only its message is shown.
                loading.Hide();
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message, "Error", "OK");
            }
            finally
            {
                // Cleared on success and failure alike; after a failure this happens only once the
                // alert is dismissed.
                IsBusy = false;
            }
        }
    }
}
