/*
 * Tests the phone's service layer in process against a server started through Server.ServerHost.
 * It covers the API manager's offline, retry, cancellation and token rules, the data store's
 * offline start from the Akavache cache, and where the two file providers put a user's files.
 * Every test class derives from DeviceTest, which gives each test a fresh device data folder
 * through DEVICE_DATA_DIR and starts it online, then restores connectivity and deletes the folder
 * on Dispose. Classes that need real answers share one ServerFixture, while SilentServer and a
 * closed port stand in for unreachable ends. Parallelization is off for the assembly because the
 * tests change process-wide state: environment variables, Connectivity and Preferences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using RalroLin.Droid.Services;
using RalroLin.Interfaces;
using RalroLin.Models;
using RalroLin.Services;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalroLin.Tests
{
    /// <summary>
    /// Starts the server host once for a test class, using the parameterless constructor that xUnit
    /// calls, and stops it when the class is done; the internal constructor lets SignedInPhone
    /// point the server at its own copy of the data.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture() : this(null) { }
        internal ServerFixture(string dataDir) => App = Server.ServerHost.Start(dataDir: dataDir);
        public WebApplication App { get; }
        /// <summary>
        /// The first address the started host listens on; tests pass it as the base URL of the API
        /// manager or the phone.
        /// </summary>
        public string Url => App.Urls.First();
        public void Dispose() => App.StopAsync().Wait();
    }

    // A fresh device data folder for each test, online; the server is shared by the class.
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// Unique per test instance: xUnit builds a new class instance for each test, so no two
        /// tests share a data folder.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "ralrolin-" + Guid.NewGuid().ToString("N"));

        protected DeviceTest()
        {
            // Xamarin.Forms on the phone's platform: view models post to its main thread.
            Xamarin.Forms.Platform.Android.Forms.Init(new Android.Content.Context(), null);
            // The folder must exist and be published through DEVICE_DATA_DIR before the test
            // builds services, because the file provider tests expect paths under Dir/sdcard and
            // Dir/files, and the library test reads Dir/cache.
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", Dir);
            // Every test starts online; tests that go offline rely on this reset and on Dispose
            // instead of undoing it themselves.
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
        }

        public void Dispose()
        {
            // Connectivity is process-wide, so it is put back online even when a test ends
            // offline; a folder that can't be deleted is left behind rather than failing the test.
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        // The services as App.RegisterTypes joins them.
        protected static ApiManager Manager(string url)
        {
            // Both gzip and deflate responses are accepted, and the same options object configures
            // the service and its message handler.
            var options = new ServiceOptions { BaseUrl = url, Compression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
            return new ApiManager(new ApiService<IUserService>(options, new CustomHttpMessageHandler(options)));
        }

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds, then checks once more, so a condition that turns
        /// true at the last moment still passes; for example, Until(() =&gt; silent.Connections ==
        /// 1) returns as soon as the request has connected.
        /// </summary>
        protected static async Task Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10)) await Task.Delay(20);
            Assert.True(done(), "timed out");
        }
    }

    // Accepts connections and never answers; counts them.
    sealed class SilentServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Url reads the chosen port back from
        /// LocalEndpoint after Start.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Accepted clients are held open and never read or answered, so each request waits. The
        /// list is locked because the accept loop runs on another thread.
        /// </summary>
        readonly List<TcpClient> _clients = new List<TcpClient>();
        public int Connections { get { lock (_clients) return _clients.Count; } }
        public string Url => $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";

        public SilentServer()
        {
            _listener.Start();
            // The accept loop runs until Stop makes AcceptTcpClientAsync throw, and that exception
            // ends the loop silently.
            _ = Task.Run(async () =>
            {
                try { while (true) { var c = await _listener.AcceptTcpClientAsync(); lock (_clients) _clients.Add(c); } }
                catch (Exception) { }
            });
        }

        public void Dispose()
        {
            // Stopping the listener ends the accept loop first; closing every held connection then
            // ends any request still waiting on one.
            _listener.Stop();
            lock (_clients) _clients.ForEach(c => c.Dispose());
        }
    }

    public class ApiManagerRuleTests : DeviceTest, IClassFixture<ServerFixture>
    {
        readonly ServerFixture _server;
        public ApiManagerRuleTests(ServerFixture server) => _server = server;

        [Theory]
        [InlineData(true)]  // offline when the manager is created
        [InlineData(false)] // goes offline afterwards (ConnectivityChanged)
        public async Task Offline_AnswersBadRequest_OnlineAgainReachesTheServer(bool offlineAtStart)
        {
            // With offlineAtStart the manager is built while offline; otherwise it is built online
            // and only the next line takes it offline, so the manager must react to the change
            // after creation.
            if (offlineAtStart) Connectivity.SetNetworkAccess(NetworkAccess.None);
            var api = Manager(_server.Url);
            Connectivity.SetNetworkAccess(NetworkAccess.None);

            // Offline, the manager is expected to answer by itself with 400 and a fixed text. Back
            // online, the 401 from the server shows the same call got through this time.
            var response = await api.GetAll("pdf");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("There's not a network connection", await response.Content.ReadAsStringAsync());

            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            Assert.Equal(HttpStatusCode.Unauthorized, (await api.GetAll("pdf")).StatusCode);
        }

        [Fact]
        public async Task LosingConnectivity_CancelsTheRunningRequest_AfterOneRetryWait()
        {
            using var silent = new SilentServer();
            var api = Manager(silent.Url);
            // Started but not awaited, so the test can take connectivity away while the request
            // waits on the silent server.
            var call = api.GetAll("pdf");
            await Until(() => silent.Connections == 1);
            var watch = Stopwatch.StartNew();

            Connectivity.SetNetworkAccess(NetworkAccess.None);

            // The call must end by cancellation within 8 seconds of going offline, but not before
            // 1.9 seconds, which checks that it waits once before cancelling rather than stopping
            // at once.
            Assert.True(await Task.WhenAny(call, Task.Delay(8000)) == call, "the request kept running");
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => call);
            Assert.InRange(watch.Elapsed, TimeSpan.FromSeconds(1.9), TimeSpan.FromSeconds(8));
        }

        /// <summary>
        /// Exposes the protected RemoteRequestAsync with no service behind it (base(null)), so the
        /// retry rule can run on a hand-made request delegate.
        /// </summary>
        sealed class Retrying : ApiManager
        {
            public Retrying() : base(null) { }
            public Task<HttpResponseMessage> Send(Func<Task<HttpResponseMessage>> request) => RemoteRequestAsync(request);
        }

        [Fact]
        public async Task NetworkFailure_SendsTheRequestOnceMore()
        {
            var attempts = 0;
            // The delegate throws a WebException on the first call and succeeds on the second; the
            // expected pair (OK, 2) means exactly one extra send.
            var response = await new Retrying().Send(() => ++attempts == 1
                ? Task.FromException<HttpResponseMessage>(new WebException("connection reset"))
                : Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)));

            Assert.Equal((HttpStatusCode.OK, 2), (response.StatusCode, attempts));
        }

        [Fact]
        public async Task ChangePassword_TakesThePreferencesToken_WhenSecureStorageHasNone()
        {
            var api = Manager(_server.Url);
            // The sign-in answer's auth_token goes only into Preferences under oauth_token, so
            // ChangePassword has to find it there when SecureStorage holds none.
            var signIn = await api.SignIn(new Dictionary<string, object> { { "username", "ama.mensah" }, { "password", "reader2021" } });
            Preferences.Set("oauth_token", JObject.Parse(await signIn.Content.ReadAsStringAsync())["auth_token"].ToString());

            // Old, new and confirm are all the same password, so later tests on the shared server
            // can still sign in with reader2021.
            var change = await api.ChangePassword(new Dictionary<string, object> { { "oldpassword", "reader2021" }, { "newpassword", "reader2021" }, { "confirmpassword", "reader2021" } });
            Assert.Equal(HttpStatusCode.OK, change.StatusCode);
        }

        [Fact]
        public async Task TransportFailure_ReachesTheCaller()
        {
            // Binding port 0 and stopping at once yields a port that was just free with nothing
            // listening on it, so the connect fails.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var api = Manager($"http://127.0.0.1:{port}");

            // The transport error is expected wrapped in Refit's ApiRequestException, with the
            // HttpRequestException as its inner exception.
            var error = await Assert.ThrowsAsync<Refit.ApiRequestException>(() => api.GetAll("pdf"));
            Assert.IsType<HttpRequestException>(error.InnerException);
        }
    }

    public class DataStoreRuleTests : DeviceTest, IClassFixture<ServerFixture>
    {
        const string Key = "pdf";
        readonly ServerFixture _server;
        public DataStoreRuleTests(ServerFixture server) => _server = server;

        static Pdf Book(string id, string title) => new Pdf { Id = id, Title = title };
        static string Ids(IEnumerable<Pdf> pdfs) => string.Join(",", pdfs.Select(p => p.Id + ":" + p.Title));

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)] // the online check fails offline: the cached entities stay, in memory and in the cache
        public async Task InitializeOffline_KeepsTheCache(bool cached, bool checkOnline)
        {
            // With cached set, one Pdf list is written to Akavache's UserAccount cache under the
            // same key the store is initialized with.
            if (cached) await BlobCache.UserAccount.InsertObject(Key, new List<Pdf> { Book("7", "kept") });
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            var store = new DataStore<Pdf>(Manager(_server.Url));

            // Initialize is not awaited; the 200 ms delay gives its work time to finish before the
            // checks.
            store.Initialize(Key, checkOnline);
            await Task.Delay(200);

            // A store with a cached list is initialized and shows that list whether or not the
            // online check runs; without a cache it stays uninitialized and empty, and the cache
            // itself is left as written.
            Assert.Equal(cached, store.IsInitialized);
            Assert.Equal(cached ? "7:kept" : "", Ids(store.Entities));
            if (cached) Assert.Equal("7:kept", Ids(await BlobCache.UserAccount.GetObject<List<Pdf>>(Key)));
        }
    }

    public class FileProviderRuleTests : DeviceTest
    {
        // Where each provider keeps a user's files.
        string Folder(bool android, string user) => android
            ? Path.Combine(Dir, "sdcard", "." + (user ?? "pdfjs"))
            : Path.Combine(Dir, "files", user ?? "vault");

        /// <summary>
        /// true picks the Android provider and false the .NET Standard one; both are held to the
        /// same rules.
        /// </summary>
        static ILocalFileProvider Create(bool android) => android ? new LocalFileProviderService() : new NetStandardFileProviderService();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task SaveThenExists(bool android)
        {
            // The user id is stored before the provider is created, and the expected folder is
            // built from it.
            Preferences.Set("user_id", "u1");
            var provider = Create(android);
            var expected = Path.Combine(Folder(android, "u1"), "book.pdf");
            // For a missing file, Android is expected to return the path it would use, for example
            // Dir/sdcard/.u1/other.pdf, and the other provider an empty string.
            var missing = android ? Path.Combine(Folder(android, "u1"), "other.pdf") : "";

            Assert.Equal((false, android ? expected : ""), await provider.FileExists("book.pdf"));

            var saved = await provider.SaveFileToDisk(new byte[] { 1, 2, 3 }, "book.pdf");
            Assert.Equal(expected, saved);
            Assert.Equal((true, expected), await provider.FileExists("book.pdf"));
            Assert.Equal((false, missing), await provider.FileExists("other.pdf"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Folder_FollowsTheStoredUserIdAtConstruction(bool android)
        {
            // guest is created before this test stores any user_id, and first while the id is u1;
            // switching to u2 afterwards must not move either provider's folder.
            var guest = Create(android);
            Preferences.Set("user_id", "u1");
            var first = Create(android);
            Preferences.Set("user_id", "u2");

            // Each provider writes into the folder fixed when it was built, so a.pdf lands twice
            // without clashing. A provider built now, under u2, sees neither file, and the guest
            // copy keeps its own single byte.
            Assert.Equal(Path.Combine(Folder(android, null), "a.pdf"), await guest.SaveFileToDisk(new byte[] { 1 }, "a.pdf"));
            Assert.Equal(Path.Combine(Folder(android, "u1"), "a.pdf"), await first.SaveFileToDisk(new byte[] { 2 }, "a.pdf"));
            Assert.False((await Create(android).FileExists("a.pdf")).Item1);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(Folder(android, null), "a.pdf")));
        }
    }
}
