using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using RalroLin.Models;
using RalroLin.Services;
using RalroLin.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RalroLin.Tests
{
    // Answers every request with the set status and body; counts requests.
    sealed class FakeApi : IDisposable
    {
        readonly WebApplication _app;
        /// <summary>
        /// The defaults answer 400 with an empty JSON object; tests set Status and Body before or
        /// between requests. Requests is incremented with Interlocked because requests are handled
        /// on server threads.
        /// </summary>
        public int Status = 400, Requests;
        public string Body = "{}";
        public string Url => _app.Urls.First();

        public FakeApi()
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            // Port 0 on loopback lets the host pick a free port; Url reads the bound address back
            // after Start.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            // One terminal handler for every path and method, so any request the client makes gets
            // the same answer.
            _app.Run(async c =>
            {
                Interlocked.Increment(ref Requests);
                c.Response.StatusCode = Status;
                c.Response.ContentType = "application/json";
                await c.Response.WriteAsync(Body);
            });
            _app.Start();
        }

        public void Dispose() => _app.StopAsync().Wait();
    }

    // Records where a view model navigates.
    sealed class Nav : INavigationService
    {
        /// <summary>
        /// Only page names are kept, in call order. The tuple overload and GoBackAsync both funnel
        /// into the first overload, with "back" recording a step back, and the list is locked
        /// against concurrent navigation.
        /// </summary>
        public readonly List<string> Names = new List<string>();
        public Task NavigateAsync(string name, INavigationParameters parameters) { lock (Names) Names.Add(name); return Task.CompletedTask; }
        public Task NavigateAsync(string name, params (string Key, object Value)[] parameters) => NavigateAsync(name, (INavigationParameters)null);
        public Task GoBackAsync(INavigationParameters parameters) => NavigateAsync("back", parameters);
    }

    // The server, its data without Algebra Basics' file, and a phone data folder signed in once as the principal user;
    // each test's phone starts from a copy.
    public sealed class SignedInPhone : IDisposable
    {
        readonly ServerFixture _server;
        readonly string _root = Path.Combine(Path.GetTempPath(), "ralrolin-vm-" + Guid.NewGuid().ToString("N"));
        readonly string _template;

        public SignedInPhone()
        {
            // The server starts on the copied data, then one phone signs in into the template
            // folder; disposing that phone leaves the signed-in folder to be copied for each test.
            var data = NewDir();
            // Every file except AlgebraBasics.pdf is copied, so fetching that book fails on the
            // server; ErrorPaths_ShowTheirDialog relies on this.
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), data, file => !file.EndsWith("AlgebraBasics.pdf"));
            _server = new ServerFixture(data);
            _template = NewDir();
            using var phone = new Phone(_server.Url, _template);
            phone.SignIn();
        }

        public void Dispose()
        {
            _server.Dispose();
            // Deleting the root removes the data copy, the template and every test's folder at
            // once; an IOException leaves them in place.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        string NewDir() => Path.Combine(_root, Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Copies the whole template into a new folder and lets edit change it before the phone
        /// process reads it. The phone points at url, or at the shared server by default.
        /// </summary>
        public Phone Start(Action<string> edit = null, string url = null)
        {
            var dir = NewDir();
            Copy(_template, dir, file => true);
            edit?.Invoke(dir);
            return new Phone(url ?? _server.Url, dir);
        }

        /// <summary>
        /// Copies every file under from that keep accepts, keeping relative paths and creating
        /// folders as needed; File.Copy would throw on an existing target, which the fresh Guid
        /// folders from NewDir avoid.
        /// </summary>
        static void Copy(string from, string dir, Func<string, bool> keep)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories).Where(keep))
            {
                var to = Path.Combine(dir, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
        }
    }

    /// <summary>
    /// Tests in this collection share one SignedInPhone, so the server start and the sign-in happen
    /// once for all of them.
    /// </summary>
    [CollectionDefinition(nameof(SignedInPhone))]
    public class SignedInPhoneCollection : ICollectionFixture<SignedInPhone> { }

    public class ViewModelRuleTests_Campaign : DeviceTest
    {
        [Theory]
        [InlineData(5, 0, 0)] // neither swiping there nor tapping the instruction opens Login
        [InlineData(7, 1, 1)] // the last card opens Login when reached, and on a tap
        public async Task OnlyTheLastTwoCards_OpenLogin(int index, int bySwipe, int byTap)
        {
            var nav = new Nav();
            var vm = new CoronaCampaignPageViewModel(null, nav, null);

            // Both setting SelectedIndex and running the command may navigate asynchronously, so
            // each gets 400 ms. At index 7 the two steps add up to two LoginPage entries; at index
            // 5 they add up to none.
            vm.SelectedIndex = index;
            await Task.Delay(400);
            Assert.Equal(Enumerable.Repeat("/LoginPage", bySwipe), nav.Names);

            vm.InstructionCommand.Execute(null);
            await Task.Delay(400);
            Assert.Equal(Enumerable.Repeat("/LoginPage", bySwipe + byTap), nav.Names);
        }
    }

    public class ViewModelRuleTests_Menu : DeviceTest
    {
        static readonly string[] Head = { "Book Library (K-12)", "Science Experiments", "Interactive Learning (AR)", "Programming For Everyone", "SWL TV", "Professional Courses" };

        [Theory]
        [InlineData("FightCorona", "")]
        [InlineData("kofi.owusu", "Change Password")]
        public async Task Entries_FollowTheStoredUser(string user, string extra)
        {
            // The menu is built from the stored user name with is_principal_user false: kofi.owusu
            // adds Change Password after the six head entries, while FightCorona adds nothing.
            await SecureStorage.SetAsync("user_name", user);
            Preferences.Set("is_principal_user", false);

            var vm = new CustomMasterPageViewModel(null, new Nav(), null, null);

            // MenuItems is filled asynchronously after construction, so the test waits for it.
            await Until(() => vm.MenuItems != null);
            // extra may list several titles separated by commas, and an empty extra adds none; the
            // FightCorona row therefore expects the six head titles, then Assessments and Sign
            // Out.
            var expected = Head.Concat(extra.Split(',', StringSplitOptions.RemoveEmptyEntries)).Concat(new[] { "Assessments", "Sign Out" });
            Assert.Equal(expected, vm.MenuItems.Select(m => m.Title));
        }
    }

    public class ViewModelRuleTests_Library : DeviceTest
    {
        static Pdf Book(string id, string level, int year, bool isNew = false) =>
            new Pdf { Id = id, Title = id, Level = level, ReleaseDate = new DateTimeOffset(year, 1, 1, 0, 0, 0, TimeSpan.Zero), IsNewRelease = isNew };

        /// <summary>
        /// Nine books over eight levels, with UpperTeens used twice, spread over different years
        /// and new-release flags; jhs is the only JuniorHigh book.
        /// </summary>
        static readonly Pdf[] Books =
        {
            Book("up", "UpperPrimary", 2020, true), Book("lp", "LowerPrimary", 2019), Book("ps", "PreSchool", 2021, true),
            Book("ut1", "UpperTeens", 2018), Book("ut2", "UpperTeens", 2021), Book("lt", "LowerTeens", 2017),
            Book("jhs", "JuniorHigh", 2016), Book("shs", "SHS", 2022, true), Book("ev", "Everyone", 2023)
        };

        static string Ids(IEnumerable<Pdf> pdfs) => string.Join(",", pdfs.Select(p => p.Id));

        // The library as the reader leaves it: reload_data asks it to refresh.
        static PDFLibraryPageViewModel Reload(PDFLibraryPageViewModel vm)
        {
            // Returns the same view model, so the call can wrap its construction.
            vm.OnNavigatedTo(new NavigationParameters { { "reload_data", true } });
            return vm;
        }

        [Fact]
        public async Task CacheOlderThan30Days_IsFetchedAgain_KeepingTheDownloadedLocalPath()
        {
            // The fake answers 200 with the whole book list, so every reload that goes to the
            // network adds one request.
            using var api = new FakeApi { Status = 200, Body = JsonConvert.SerializeObject(Books) };
            var manager = Manager(api.Url);
            var vm = Reload(new PDFLibraryPageViewModel(null, null, null, manager));
            // The JuniorHigh shelf filling up shows that the first fetch has landed.
            await Until(() => vm.JHSReaders.Count > 0);

            // What the reader does once the book is saved.
            var book = vm.JHSReaders[0];
            // A separate DataStore on the same manager writes the book, now carrying a LocalPath,
            // into the pdfs cache that the view model reads.
            book.LocalPath = "/sdcard/.u1/jhs.pdf";
            var store = new DataStore<Pdf>(manager);
            store.Initialize("pdfs", false);
            await store.UpdateItemAsync("pdfs", book);

            // A cache entry 10 days old is not fetched again; at 31 days it is, and the server has a new title for the book.
            var cacheFile = Path.Combine(Dir, "cache", "pdfs.json");
            // Rewrites only the Saved timestamp in the cache file on disk, setting it that many
            // days back.
            void Age(int days)
            {
                var entry = JObject.Parse(File.ReadAllText(cacheFile));
                entry["Saved"] = DateTimeOffset.Now.AddDays(-days);
                File.WriteAllText(cacheFile, entry.ToString());
            }
            Age(10);
            Reload(vm);
            // After one second the count is still 1, because the 10-day-old entry was served from
            // the cache.
            await Task.Delay(1000);
            Assert.Equal(1, api.Requests);
            Age(31);
            // fresh is a list of new Pdf objects, so renaming its jhs book leaves Books untouched
            // and changes only what the server sends.
            var fresh = Books.Select(b => Book(b.Id, b.Level, b.ReleaseDate.Year, b.IsNewRelease)).ToList();
            fresh.First(b => b.Id == "jhs").Title = "JHS v2";
            api.Body = JsonConvert.SerializeObject(fresh);

            Reload(vm);

            await Until(() => vm.JHSReaders.FirstOrDefault()?.Title == "JHS v2");
            Assert.Equal(2, api.Requests);
            // After the refetch, the downloaded book has the server's new title and keeps its
            // LocalPath, both in the view model and in the cache, while every other book still has
            // none.
            Assert.Equal("/sdcard/.u1/jhs.pdf", vm.JHSReaders[0].LocalPath);
            Assert.All(vm.Pdfs.Where(p => p.Id != "jhs"), p => Assert.Null(p.LocalPath));
            var cached = BlobCache.UserAccount.GetObject<List<Pdf>>("pdfs").Wait().First(p => p.Id == "jhs");
            Assert.Equal(("JHS v2", "/sdcard/.u1/jhs.pdf"), (cached.Title, cached.LocalPath));
        }
    }

    public class ViewModelRuleTests_VideoPlayer : DeviceTest
    {
        [Theory]
        [InlineData(-12.5, 3, "Seeking (Left swipe): -0:12 (1:47)", 40, 107.5)]
        [InlineData(-90, 3, "Seeking (Left swipe): -1:30 (0:30)", 40, 30)]         // one sign past a minute
        [InlineData(3, -80, "Volume (Top swipe): 100%", 100, 120)]   // clamped at 100
        [InlineData(-4, 50, "Volume (Bottom swipe): 0%", 0, 120)]    // clamped at 0
        [InlineData(10, 10, "", 40, 120)]                            // neither mostly across nor mostly up/down
        public void Pan_ReportsSeekOrVolume_AndAppliesIt(double dx, double dy, string message, double volume, double seconds)
        {
            // Start state: volume 40, position 120 s, and a leftover message that the pan must
            // replace.
            var vm = new VideoPlayerPageViewModel(null, null, null) { Volume = 40, Message = "old", Position = TimeSpan.FromSeconds(120) };

            vm.PanUpdatedCommand.Execute(new PanUpdatedEventArgs(GestureStatus.Started, 1));
            // A Running update only reports the change and leaves Volume at 40. For example, dx
            // -12.5 shows -0:12 with the target 1:47, since 120 − 12.5 = 107.5 s.
            vm.PanUpdatedCommand.Execute(new PanUpdatedEventArgs(GestureStatus.Running, 1, dx, dy));
            Assert.Equal(message, vm.Message);
            Assert.Equal(40, vm.Volume);

            // Completed clears the message and applies the change: a horizontal pan moves the
            // position by dx seconds (−90 gives 30 s), and the volume is clamped into 0 to 100.
            vm.PanUpdatedCommand.Execute(new PanUpdatedEventArgs(GestureStatus.Completed, 1));
            Assert.Equal("", vm.Message);
            Assert.Equal(volume, vm.Volume);
            Assert.Equal(TimeSpan.FromSeconds(seconds), vm.Position);
        }

        [Theory]
        [InlineData("IL", "FFTFTFT")]   // an IL video: the overlay follows taps, pause and end
        [InlineData("DEXT", "FFFFFFF")] // any other video never shows it
        public void ILOverlay_FollowsTheVideoAndPlayback(string group, string expected)
        {
            var vm = new VideoPlayerPageViewModel(null, null, null);
            vm.OnNavigatedTo(new NavigationParameters { { "video", new Video { Title = "Lesson", Group = group, Url = "http://v/1.mp4" } } });
            // The overlay flag is recorded once at the start and after each of six steps, giving
            // seven letters.
            var seen = new List<bool> { vm.IsILIntroVideo };
            void Step(Action action) { action(); seen.Add(vm.IsILIntroVideo); }

            Step(vm.MediaOpenedCommand.Execute);
            Step(() => vm.ScreenTappedCommand.Execute(MediaElementState.Playing));
            Step(() => vm.ScreenTappedCommand.Execute(MediaElementState.Playing));
            Step(() => vm.ScreenTappedCommand.Execute(MediaElementState.Paused));
            Step(vm.MediaOpenedCommand.Execute);
            Step(vm.MediaEndedCommand.Execute);

            // For IL, FFTFTFT reads: off at start and after opening, on after the first tap while
            // playing, off after the second tap, on after a tap while paused, off when the media
            // opens again, and on when it ends.
            Assert.Equal(expected, string.Concat(seen.Select(s => s ? 'T' : 'F')));
            Assert.Equal("Lesson", vm.Title);
        }
    }

    public class ViewModelRuleTests_Login : DeviceTest
    {
        Phone AtLogin(FakeApi api)
        {
            // Runs the phone on this test's Dir against api and fills the login form on the last
            // campaign card, leaving the Login tap to the test.
            var phone = new Phone(api.Url, Dir);
            phone.WaitFor("CoronaCampaignPage");
            phone.Do("swipe 7", "ok", "type Username kofi.owusu", "type Password secret");
            phone.WaitFor("page: LoginPage");
            return phone;
        }

        [Theory]
        [InlineData("{\"login_failure\":[\"Wrong password.\",\"Account locked.\"]}", "The following errors occured:\n  1. Wrong password.\n  2. Account locked.\n")]
        [InlineData("{\"error\":\"invalid_grant\"}", "Unable to login\n")] // no login_failure list
        [InlineData("<html>Bad Gateway</html>", "Unable to login\n")]      // not JSON at all
        public void FailedSignIn_ShowsTheServersMessagesNumbered_ElseUnableToLogin(string body, string shown)
        {
            // FakeApi keeps its default status 400, so every sign-in fails and only the body
            // varies.
            using var api = new FakeApi { Body = body };
            using var phone = AtLogin(api);

            phone.Do("tap Login");

            // Each login_failure entry is numbered from 1 in the dialog; a body without that list,
            // or one that isn't JSON, falls back to Unable to login.
            Assert.Contains("dialog: Attention\n  " + shown + "  buttons: [Ok]", phone.WaitFor("dialog: Attention"));
            Assert.Contains("page: LoginPage", phone.Do("ok"));
        }

        [Theory]
        [InlineData("offline", "No Internet Access")]
        [InlineData("type Password", "Password cannot be empty")]
        public void Refused_WithoutARequest(string step, string shown)
        {
            using var api = new FakeApi();
            using var phone = AtLogin(api);

            // Going offline, or retyping the password as empty, stops the sign-in on the phone;
            // zero requests proves nothing was sent.
            phone.Do(step, "tap Login");
            Assert.Contains("dialog: Attention\n  " + shown + "\n", phone.WaitFor("dialog: Attention"));
            Assert.Equal(0, api.Requests);
        }
    }

    [Collection(nameof(SignedInPhone))]
    public class ViewModelRuleTests_OnThePhone
    {
        readonly SignedInPhone _phones;
        public ViewModelRuleTests_OnThePhone(SignedInPhone phones) => _phones = phones;

        /// <summary>
        /// Loads a JSON file, applies change, and writes it back whole; used on the copied
        /// preferences.json and securestorage.json before the phone starts.
        /// </summary>
        static void Edit(string file, Action<JObject> change)
        {
            var o = JObject.Parse(File.ReadAllText(file));
            change(o);
            File.WriteAllText(file, o.ToString());
        }

        // The phone's clock runs 14 hours ahead of UTC, so a local-time comparison would route wrongly.
        [Theory]
        [InlineData(false, -1, "page: CoronaCampaignPage")] // expired
        [InlineData(true, 1, "page: CoronaCampaignPage")]   // blank token
        [InlineData(false, 1, "> PDFLibraryPage")]    // valid for the next hour
        public void Splash_SkipsLoginOnlyWithATokenThatHasNotExpired(bool blankToken, int expiresInHours, string page)
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            // TZ is changed only while the phone process starts, since the child takes its
            // environment then; the finally restores it for the test process.
            Environment.SetEnvironmentVariable("TZ", "Pacific/Kiritimati");
            Phone phone;
            try
            {
                phone = _phones.Start(dir =>
                {
                    // The expiry is written as UTC with no zone marker. Read as phone-local time
                    // at UTC+14, a token valid for 1 more hour would look 13 hours expired.
                    Edit(Path.Combine(dir, "preferences.json"), o => o["oauth_token_expiry"] = DateTime.UtcNow.AddHours(expiresInHours).ToString("yyyy-MM-ddTHH:mm:ss.fffffff"));
                    if (blankToken) Edit(Path.Combine(dir, "securestorage.json"), o => o["oauth_token"] = " ");
                });
            }
            finally { Environment.SetEnvironmentVariable("TZ", zone); }

            using (phone)
            {
                phone.WaitFor(page);
                // A campaign route must never show the library anywhere in the output, and the
                // library route must never pass through the campaign.
                Assert.DoesNotContain(page.Contains("Campaign") ? "PDFLibraryPage" : "CoronaCampaignPage", phone.Output);
            }
        }

        [Fact]
        public void Splash_UnreadableSecureStorage_AsksToSignIn()
        {
            // Secure storage that doesn't parse must not stop startup; the phone lands on the
            // campaign cards instead.
            using var phone = _phones.Start(dir => File.WriteAllText(Path.Combine(dir, "securestorage.json"), "{ unreadable"));
            phone.WaitFor("page: CoronaCampaignPage");
        }

        // Online, but the server can't be reached: each shelf's fetch ends in an error dialog.
        [Fact]
        public void UnreachableServer_EachShelfShowsTheError()
        {
            using var phone = _phones.Start(url: "http://127.0.0.1:1");
            phone.WaitFor("dialog: Error");
            phone.Do("ok", "menu", "tap Science Experiments");
            phone.WaitFor("dialog: Error");
            phone.Do("ok", "menu", "tap Programming For Everyone");
            phone.WaitFor("dialog: Error");
        }

        // The titles in the shown result list, in order.
        static string[] Titles(string screen) => screen.Split('\n').SkipWhile(l => !l.StartsWith("list ItemsListView")).Skip(1)
            .TakeWhile(l => l.StartsWith("  - ")).Select(l => l.Split(" | ")[1]).ToArray();

        [Fact]
        public void Search_NoMatchSaysSo()
        {
            // Searching zzz on the PDF search page and then on the video search page each shows
            // the no-results dialog and leaves the result list empty.
            using var phone = _phones.Start();
            phone.WaitFor("PDFLibraryPage");
            phone.Do("tap PDF Search");
            phone.WaitFor("PDFSearchPage");
            var none = phone.Do("type Search zzz");
            Assert.Contains("dialog: PRILENO Digital Library\n  No results found.\n", none);
            Assert.Empty(Titles(none));

            // ok closes the dialog and back leaves the search page, then the menu opens the video
            // library.
            phone.Do("ok", "back", "menu", "tap Science Experiments");
            phone.WaitFor("VideoLibraryPage");
            phone.Do("tap Video Search");
            phone.WaitFor("VideoSearchPage");
            none = phone.Do("type Search zzz");
            Assert.Contains("dialog: PRILENO Digital Library\n  No results found.\n", none);
            Assert.Empty(Titles(none));
        }

        // Error paths the jobs rest on, each ending in its dialog; Algebra Basics' file is missing on the server.
        [Theory]
        [InlineData("menu|tap Sign Out|swipe 7|ok|tap Forgot Password|answer nobody@example.com", "Attention\n  Unable to reset your password.")]
        [InlineData("tap Algebra Basics", "Error\n  An error occurred fetching your content.")]
        [InlineData("menu|tap Change Password|answer", "Error\n  You must enter your current password\n")]
        [InlineData("menu|tap Change Password|answer reader2021|answer", "Error\n  You must enter your new password\n")]
        public void ErrorPaths_ShowTheirDialog(string steps, string dialog)
        {
            // Seeing Algebra Basics shows the library has loaded. steps is split on | into phone
            // commands, and the dialog is first awaited by its title line, then matched in full.
            using var phone = _phones.Start();
            phone.WaitFor("Algebra Basics");
            phone.Do(steps.Split('|'));
            Assert.Contains("dialog: " + dialog, phone.WaitFor("dialog: " + dialog.Split('\n')[0]));
        }

        [Fact]
        public void ILIntro_SkipShowsItAgain()
        {
            // Tapping Skip goes on to the scanner. Reopening the AR entry shows the intro again,
            // still offering both Don't Show This Again and Skip.
            const string Intro = "NavigationPage > VideoPlayerPage", Scanner = "NavigationPage > ScannerPage";
            using var phone = _phones.Start();
            phone.WaitFor("PDFLibraryPage");

            phone.Do("menu", "tap Interactive Learning (AR)");
            phone.WaitFor(Intro);
            phone.Do("tap Skip");
            phone.WaitFor(Scanner);
            phone.Do("cancel", "menu", "tap Interactive Learning (AR)");
            Assert.Contains("button: Don't Show This Again\nbutton: Skip\n", phone.WaitFor(Intro));
        }
    }
}
