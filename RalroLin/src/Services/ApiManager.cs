/*
 * Wraps each call to the user API so that it is skipped while offline, retried once on listed
 * errors and cancelled when the device loses internet access. Each public method creates a
 * CancellationTokenSource and reads the access token where the call needs one. It then starts
 * RemoteRequestAsync and registers the source in _runningTasks under the returned task's Id until
 * the call finishes. OnConnectivityChanged keeps IsConnected in step with Xamarin.Essentials
 * connectivity and, on a change to any state other than Internet, cancels and forgets every
 * registered source. RemoteRequestAsync reads IsConnected before each request is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Fusillade;
using Microsoft.AppCenter.Crashes;
using Polly;
using Refit;
using RalroLin.Protocols;
using Xamarin.Essentials;

namespace RalroLin.Services
{
    public class ApiManager : IApiManager
    {
        private readonly IApiService<IUserService> _apiService;
        /// <summary>
        /// Maps a request task Id to the source that can cancel that request; the public methods
        /// add entries and remove them in their finally blocks, and losing the network removes them
        /// too.
        /// </summary>
        private readonly Dictionary<int, CancellationTokenSource> _runningTasks = new Dictionary<int, CancellationTokenSource>();
        /// <summary>
        /// True only for NetworkAccess.Internet, so states such as Local or ConstrainedInternet
        /// count as offline.
        /// </summary>
        public bool IsConnected { get; set; }

        public ApiManager(IApiService<IUserService> apiService)
        {
            _apiService = apiService;
            // Seeds the flag before any connectivity event arrives, so a manager created offline
            // refuses requests at once.
            IsConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                IsConnected = e.NetworkAccess == NetworkAccess.Internet;
                // Regaining Internet only updates the flag; requests that were already cancelled
                // are not restarted.
                if (e.NetworkAccess == NetworkAccess.Internet) return;
                // A snapshot is iterated because removing entries from the dictionary while
                // enumerating it directly would throw.
                var cancellationTokenSources = _runningTasks.ToList();
                foreach (var item in cancellationTokenSources)
                {
                    item.Value.Cancel();
                    // After this removal, the Remove in the request's finally block finds no entry
                    // and just returns false.
                    _ = _runningTasks.Remove(item.Key);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to App Center and not rethrown, so they never escape the
                // event handler.
                Crashes.TrackError(ex);
            }
        }

        public async Task<HttpResponseMessage> GetVideos(Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            // The token comes from secure storage first, and from preferences when that is missing
            // or blank; with neither, the header is just "bearer ".
            var accessToken = await SecureStorage.GetAsync(Constants.AccessToken);
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                accessToken = Preferences.Get(Constants.AccessToken, string.Empty);
            }
            // RemoteRequestAsync is not awaited here so that its task Id can be registered first;
            // the priority is only passed on to GetApi.
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).GetVideos("bearer " + accessToken, cancellationToken: cts.Token));
            // The source is registered under the Id of the returned task so that losing the
            // network can cancel the request; it is removed once the request ends.
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        public async Task<HttpResponseMessage> GetPdfs(Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            var accessToken = await SecureStorage.GetAsync(Constants.AccessToken);
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                accessToken = Preferences.Get(Constants.AccessToken, string.Empty);
            }
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).GetPdfs("bearer " + accessToken, cancellationToken: cts.Token));
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        public async Task<HttpResponseMessage> SignIn(Dictionary<string, object> data, Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            // Sign-in sends no bearer token, only the supplied data.
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).SignIn(data, cts.Token));
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        public async Task<HttpResponseMessage> GetAll(string key, Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            var accessToken = await SecureStorage.GetAsync(Constants.AccessToken);
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                accessToken = Preferences.Get(Constants.AccessToken, string.Empty);
            }
            // The key is passed through unchanged; DataStore uses the same key as its cache key.
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).GetAll(key, "bearer " + accessToken, cancellationToken: cts.Token));
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        public async Task<HttpResponseMessage> ChangePassword(Dictionary<string, object> data, Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            var accessToken = await SecureStorage.GetAsync(Constants.AccessToken);
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                accessToken = Preferences.Get(Constants.AccessToken, string.Empty);
            }
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).ChangePassword(data, "bearer " + accessToken, cancellationToken: cts.Token));
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        public async Task<HttpResponseMessage> ResetPassword(string email, Priority priority = Priority.UserInitiated)
        {
            var cts = new CancellationTokenSource();
            // Reset sends only the email, with no bearer token.
            var response = RemoteRequestAsync(() => _apiService.GetApi(priority).ResetPassword(email, cancellationToken: cts.Token));
            _runningTasks.Add(response.Id, cts);
            try { return await response; } finally { _ = _runningTasks.Remove(response.Id); }
        }

        /// <summary>
        /// The new() constraint lets a blank response be built for the offline case; otherwise the
        /// result comes from request.
        /// </summary>
        protected async Task<TData> RemoteRequestAsync<TData>(Func<Task<TData>> request) where TData : HttpResponseMessage, new()
        {
            var result = new TData();
            if (!IsConnected)
            {
                // Offline is reported as a 400 with a text body instead of an exception, so
                // callers must check the status code, as DataStore does with IsSuccessStatusCode.
                result.StatusCode = HttpStatusCode.BadRequest;
                result.Content = new StringContent("There's not a network connection");
                return result;
            }
            // This sends the request once more, after 2^1 = 2 seconds, on WebException, ApiException
            // or TaskCanceledException. Any other exception propagates to the caller.
            result = await Policy
                    .Handle<WebException>()
                    .Or<ApiException>()
                    .Or<TaskCanceledException>()
                    .WaitAndRetryAsync(1, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(request);

            // If the second attempt also throws, Polly rethrows that exception to the caller.
            return result;
        }
    }
}
