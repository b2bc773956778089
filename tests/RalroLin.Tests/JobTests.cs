/*
 * End-to-end checks of the app's jobs. Each test starts one or more Phone objects against the
 * shared ServerFixture, drives them with text commands through Do, WaitFor and SignIn, and asserts
 * on the Screen and Output text that comes back. Phones are kept in a list so that Dispose can
 * close them and delete their data folders. Passing an earlier phone's DataDir to Start reopens
 * the app on that phone's stored data. Tests that change the test account's password on the server
 * set it back through RestoreAma in a finally block. Tests that read console output swap
 * Console.Out and put it back before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Runtime;
using Com.Example.Urhosdl;
using Java.Interop;
using Org.Libsdl.App;
using Xunit;

namespace RalroLin.Tests
{
    // One short test a job of the phone, driven through the phone stand-in as a person uses it.
    public sealed class JobTests : IClassFixture<ServerFixture>, IDisposable
    {
        /// <summary>
        /// The password the tests expect the test account to have on the server. The server is
        /// shared by every test in the class, so any test that changes the password must leave it
        /// set back to this value.
        /// </summary>
        const string Ama = "reader2021";
        /// <summary>
        /// xUnit makes one ServerFixture for the whole class and hands it to each test's
        /// constructor, so server state such as passwords carries over from test to test.
        /// </summary>
        readonly ServerFixture server;
        /// <summary>
        /// xUnit builds a new JobTests for each test, so this list holds only the phones of the
        /// running test.
        /// </summary>
        readonly List<Phone> phones = new List<Phone>();
        public JobTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// A null url means the shared server. A dataDir from an earlier phone reopens the app on
        /// that phone's stored data, as the token, cache and sign-out tests do.
        /// </summary>
        Phone Start(string dataDir = null, string url = null)
        {
            var phone = new Phone(url ?? server.Url, dataDir);
            phones.Add(phone);
            return phone;
        }

        /// <summary>
        /// Goes through Start, so the returned phone is already tracked for Dispose.
        /// </summary>
        Phone SignedIn(string user = "ama.mensah", string password = Ama)
        {
            var phone = Start();
            phone.SignIn(user, password);
            return phone;
        }

        /// <summary>
        /// Runs after each test. Each phone is disposed before its data folder is deleted. An
        /// IOException, which includes a missing folder, is swallowed so that cleanup does not fail
        /// the test.
        /// </summary>
        public void Dispose()
        {
            foreach (var phone in phones)
            {
                phone.Dispose();
                try { Directory.Delete(phone.DataDir, true); } catch (IOException) { }
            }
        }

        // Sets ama.mensah's password back through the API; false when `current` no longer signs in.
        bool RestoreAma(string current)
        {
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            // Blocking on Result keeps this helper synchronous for use in finally blocks. Signing
            // in with current both checks it and yields the bearer token for the change.
            var login = http.PostAsJsonAsync("/api/v2/v2auth/login", new { Username = "ama.mensah", Password = current }).Result;
            // A refused login ends here with false, for example when the password read from the
            // mail is wrong or empty.
            if (!login.IsSuccessStatusCode) return false;
            var token = login.Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("auth_token").GetString();
            // NewPassword and ConfirmPassword are both Ama, so a successful change leaves the
            // account on the tests' expected password.
            var change = new HttpRequestMessage(HttpMethod.Post, "/api/accounts/changepassword") { Content = JsonContent.Create(new { OldPassword = current, NewPassword = Ama, ConfirmPassword = Ama }) };
            change.Headers.Add("Authorization", "bearer " + token);
            // True only when both the login and the change request succeed.
            return http.SendAsync(change).Result.IsSuccessStatusCode;
        }

        [Fact]
        public void Start_SplashThenCampaign_StoredTokenOpensLibrary()
        {
            var phone = Start();
            Assert.Contains("page: CoronaCampaignPage", phone.Screen);
            Assert.Matches("SplashPage appears[\\s\\S]*CoronaCampaignPage appears", phone.Output);
            // Signing in stores a token in DataDir. The phone is disposed before a second one is
            // started on the same folder.
            phone.SignIn();
            phone.Dispose();

            // With the stored token, the app goes from the splash straight to the library and
            // never passes through login or the campaign.
            var again = Start(phone.DataDir);
            Assert.Contains("page: CustomMasterPage > NavigationPage > PDFLibraryPage", again.Screen);
            Assert.Contains("SplashPage appears", again.Output);
            Assert.DoesNotContain("LoginPage", again.Output);
            Assert.DoesNotContain("CoronaCampaignPage", again.Output);
        }

        [Fact]
        public void Campaign_SwipeCards_InstructionOnCard7OpensLogin()
        {
            var phone = Start();
            // From card 1, "swipe 1" leaves the carousel on card 2 of 8.
            Assert.Contains("carousel carousel (2/8):", phone.Do("swipe 1"));
            Assert.Contains("school closures in 13 countries", phone.Screen);
            Assert.Contains("Here's your free pass to use this app.", phone.Do("swipe 6"));
            Assert.Contains("page: CoronaCampaignPage", phone.Screen);
            // Tapping the card's instruction raises a Welcome dialog, and dismissing it with "ok"
            // lands on the login page.
            Assert.Contains("dialog: Welcome", phone.Do("tap Swipe To Join The Fight Against Corona"));
            Assert.Contains("page: LoginPage", phone.Do("ok"));
        }

        [Fact]
        public void Login_EmptyUsernameRefused_RightOneOpensMenuWithLibrary()
        {
            var phone = Start();
            // Only the password is filled, so the refusal comes from the empty username.
            phone.Do("swipe 7", "ok", "type Password wrong", "tap Login");
            Assert.Contains("Username cannot be empty", phone.WaitFor("dialog: Attention"));
            Assert.Contains("page: LoginPage", phone.Do("ok"));

            phone.Do("type Username ama.mensah", $"type Password {Ama}", "tap Login");
            Assert.Contains("page: CustomMasterPage > NavigationPage > PDFLibraryPage", phone.WaitFor("Algebra Basics"));
            // Opening the menu shows the signed-in user's name.
            Assert.Contains("label: ama.mensah", phone.Do("menu"));
        }

        [Fact]
        public void ForgotPassword_EmptyRefused_ResetMailsANewPassword()
        {
            var phone = Start();
            phone.Do("swipe 7", "ok");
            Assert.Contains("Enter the email address associated with your account.", phone.Do("tap Forgot Password"));
            // "answer " with nothing after it submits an empty email address.
            Assert.Contains("You must enter an email address", phone.Do("answer "));
            var console = Console.Out;
            var mail = new StringWriter();
            // The reset's new password is read from the "[mail]" line written to the console, so
            // Console.Out is captured here. The synchronized wrapper serialises writes that come
            // from other threads.
            Console.SetOut(TextWriter.Synchronized(mail));
            var restored = false;
            try
            {
                phone.Do("ok", "tap Forgot Password");
                Assert.Contains("dialog: Password Reset", phone.Do("answer ama.mensah@example.com"));
                Assert.Contains("Your password has been reset and sent to you", phone.Screen);
            }
            finally
            {
                // The console is put back before parsing. The password is restored in finally even
                // when an assertion above failed.
                Console.SetOut(console);
                // Group 1 is the first run of non-space characters after "Your new password is" in
                // the mail line. With no match its Value is empty, and RestoreAma tries that.
                restored = RestoreAma(Regex.Match(mail.ToString(), @"\[mail\] to ama\.mensah@example\.com: .*Your new password is (\S+)").Groups[1].Value);
            }
            // Asserted after finally, so the console is already back. The message carries the
            // captured mail for diagnosis.
            Assert.True(restored, "the mailed password does not sign in:\n" + mail);
        }

        [Fact]
        public void TermsAndPrivacyLinks_OpenTheBrowser()
        {
            var phone = Start();
            phone.Do("swipe 7", "ok");
            // The platform services' OpenUriAction prints "[browser] open" with the URI instead of
            // opening it, and that line comes back in Do's text.
            Assert.Contains("[browser] open http://portal.example/termsconditions.aspx", phone.Do("tap Terms of Service"));
            Assert.Contains("[browser] open http://portal.example/privacypolicy.aspx", phone.Do("tap Privacy Policy"));
        }

        [Fact]
        public void LoginOutline_FollowsFocusedFieldThenButton()
        {
            var phone = Start();
            Assert.Contains("canvas: blank", phone.Do("swipe 7", "ok"));
            // Typing into the username field moves the outline on to the password field. Tapping
            // Login then moves it to the button.
            Assert.Contains("canvas: outline around EntryPassword", phone.Do("type Username ama.mensah"));
            Assert.Contains("canvas: outline around ButtonLogin", phone.Do("tap Login"));
        }

        [Fact]
        public void BookLibrary_ShelvesFromServer_NewestFirst_OfflineBanner_Cached()
        {
            var phone = SignedIn();
            var screen = phone.WaitFor("Core Mathematics SHS 2");
            Assert.Contains("carousel (1/8):\n  animation: banner_logo.json", screen);
            Assert.Contains("NEW RELEASES\nanimation: green-new.json\nlist:\n- Core Mathematics SHS 2\n- Counting with Kofi\n- World History Notes\n"
                + "label: PRE SCHOOL\nlist:\n- My First Colours\nlabel: PRIMARY\nlist:\n- Counting with Kofi\n- Primary Science 5\n"
                + "label: LOWER TEEN READERS\nlist:\n- The River Path\nlabel: UPPER TEEN READERS\nlist:\n- World History Notes\n- Algebra Basics\n"
                + "label: JUNIOR HIGH\nlist:\n- Integrated Science JHS 1\nlabel: SENIOR HIGH\nlist:\n- Core Mathematics SHS 2\n", Regex.Replace(screen, @"  - image: \S+ \| ", "- "));
            // The banner shows only after "offline".
            Assert.DoesNotContain("Offline Mode Activated", screen);
            Assert.Contains("label: Offline Mode Activated", phone.Do("offline"));
            phone.Dispose();

            // Port 1 on the loopback address stands for a server that cannot be reached. The
            // shelves must therefore come from the cache the first phone left in its DataDir.
            var cached = Start(phone.DataDir, "http://127.0.0.1:1");
            Assert.Contains("Integrated Science JHS 1", cached.Do("wait 500"));
        }

        [Fact]
        public void BookSearch_MatchingTitles_ResultOpensReader()
        {
            var phone = SignedIn();
            phone.WaitFor("Algebra Basics");
            Assert.Contains("page: CustomMasterPage > NavigationPage > PDFSearchPage", phone.Do("tap PDF Search"));
            var screen = phone.Do("type SearchBar science");
            // \z anchors the match at the end of the screen text. The result list must therefore
            // hold exactly these two entries, in this order.
            Assert.Matches(@"list ItemsListView:\n  - .*Primary Science 5 .*\n  - .*Integrated Science JHS 1 .*\n\z", screen);
            Assert.Contains("title: Primary Science 5 (back)", phone.Do("select ItemsListView 0"));
        }

        [Fact]
        public void BookReader_DownloadsOnce_Share_MarksDownloaded_OfflineNeedsACopy()
        {
            var phone = SignedIn();
            phone.WaitFor("Algebra Basics");
            var reader = phone.Do("tap Algebra Basics");
            Assert.Contains("title: Algebra Basics (back)", reader);
            Assert.Contains("web: file:///android_asset/pdfjs/web/viewer.html?file=", reader);
            // %2F is the URL-encoded slash, so the viewer is handed the local file
            // /sdcard/.u-1002/AlgebraBasics.pdf.
            Assert.Contains("%2Fsdcard%2F.u-1002%2FAlgebraBasics.pdf", reader);
            Assert.Contains("[share] Download the PRILENO Learn App Hi! I'm learning so much reading 'Algebra Basics'", phone.Do("tap Share"));
            Assert.Contains("\\uf058 | Algebra Basics", phone.Do("back"));

            phone.Do("offline");
            // Offline, the downloaded copy still opens with no dialog, while a book that was never
            // downloaded shows the no-internet error.
            var again = phone.Do("tap Algebra Basics");
            Assert.Contains("%2Fsdcard%2F.u-1002%2FAlgebraBasics.pdf", again);
            Assert.DoesNotContain("dialog:", again);
            phone.Do("back");
            var none = phone.Do("tap The River Path");
            Assert.Contains("dialog: Error loading PDF\n  No Internet Access", none);
        }

        [Fact]
        public void VideoLibrary_ScienceShelf_SearchOpensPlayer()
        {
            var phone = SignedIn();
            phone.Do("menu", "tap Science Experiments");
            var screen = phone.WaitFor("Making a Simple Circuit");
            Assert.Contains("title: Featured Videos (menu)", screen);
            // The science shelf lists its two videos in this order and none of the Protocode
            // course.
            Assert.Matches(@"SCIENCE EXPERIMENTS\nlist:\n.*Floating and Sinking\n.*Making a Simple Circuit\n", screen);
            Assert.DoesNotContain("Protocode", screen);
            phone.Do("tap Video Search");
            Assert.Matches(@"list ItemsListView:\n  - .*Making a Simple Circuit .*\n\z", phone.Do("type SearchBar circuit"));
            var player = phone.Do("select ItemsListView 0");
            // Video links are built on the test server's address.
            Assert.Contains("[media] open " + server.Url + "/files/MakingASimpleCircuit.mp4", player);
            Assert.Contains("page: CustomMasterPage > NavigationPage > VideoPlayerPage", player);
        }

        [Fact]
        public void VideoPlayer_Plays_Shares_PansVolumeAndSeek_LeavingReportsSession()
        {
            var phone = SignedIn();
            phone.Do("menu", "tap Science Experiments");
            phone.WaitFor("Floating and Sinking");
            var player = phone.Do("tap Floating and Sinking");
            Assert.Contains("title: Floating and Sinking (back)", player);
            Assert.Contains("/files/FloatingAndSinking.mp4 (Playing)", player);
            Assert.Contains("[share] PRILENO Learn App Hi! I'm learning so much watching 'Floating and Sinking'", phone.Do("tap Share"));
            // These checks read the screen captured when the player opened, before Share was
            // tapped.
            Assert.Contains("(Playing) 0:0", player);
            Assert.Contains("volume 100%", player);
            // "pan 0 50" sets the volume to 50% and "pan 200 0" seeks forward 3:20. The later
            // regex allows any time from 3:20 to 3:29, since playback runs on, with the volume
            // still at 50%.
            Assert.Contains("label: Volume (Bottom swipe): 50%", phone.Do("pan 0 50"));
            Assert.Contains("label: Seeking (Right swipe): +3:20", phone.Do("pan 200 0"));
            Assert.Matches(@"\(Playing\) 3:2\d volume 50%", phone.Do("show"));
            var back = phone.Do("back");
            // Going back ends the session, which is reported as an EndVideoSession event carrying
            // the video name.
            Assert.Contains("[appcenter] event EndVideoSession {Video Name=Floating and Sinking", back);
            Assert.Contains("page: CustomMasterPage > NavigationPage > VideoLibraryPage", back);
        }

        [Fact]
        public void Menu_EntriesForPrincipalUser_SwlTvOpensBrowser_EntryOpensPage()
        {
            var phone = SignedIn();
            var menu = phone.Do("menu");
            Assert.Contains("(menu open)", menu);
            // The menu entries for this user must appear in this order.
            Assert.Matches(@"Professional Courses\n.*My Devices\n.*Change Password\n.*Assessments\n.*Sign Out", menu);
            // SWL TV opens an outside address in the browser rather than a page of the app.
            Assert.Contains("[browser] open https://play.streamingvideoprovider.com/", phone.Do("tap SWL TV"));
            Assert.Contains("page: CustomMasterPage > NavigationPage > ProgrammingPage", phone.Do("tap Programming For Everyone"));
        }

        [Fact]
        public void ChangePassword_WrongCurrentRefused_NewOneSentAndStored()
        {
            var phone = SignedIn();
            try
            {
                phone.Do("menu", "tap Change Password");
                // "answer wrong" gives a current password that does not match.
                Assert.Contains("The entered password is incorrect. Try again.", phone.Do("answer wrong"));
                // The current password, then newpw123 as the new one; CONTINUE then confirms it.
                phone.Do("ok", "tap Change Password", $"answer {Ama}");
                Assert.Contains("You are about to change your password to newpw123", phone.Do("answer newpw123"));
                Assert.Contains("Your password has been changed successfully.", phone.Do("answer CONTINUE"));
                // The stored password is now the new one: it is what the next change asks for.
                phone.Do("ok", "tap Change Password", "answer newpw123", $"answer {Ama}");
                Assert.Contains("Your password has been changed successfully.", phone.Do("answer CONTINUE"));
            }
            finally
            {
                // After a full run the account is already back on Ama, so this login fails and its
                // false is ignored. It matters only when the test stopped while newpw123 was set.
                RestoreAma("newpw123");
            }
        }

        [Fact]
        public void SignOut_ClearsStoredData_BackToCampaign()
        {
            var phone = SignedIn();
            // Sign Out returns to the campaign. A new phone on the same DataDir starts there too,
            // because no token is left.
            Assert.Contains("page: CoronaCampaignPage", phone.Do("menu", "tap Sign Out"));
            phone.Dispose();
            Assert.Contains("page: CoronaCampaignPage", Start(phone.DataDir).Screen);
        }

        [Fact]
        public void MyDevices_ColoursPackageAndCount()
        {
            var phone = SignedIn();
            var screen = phone.Do("menu", "tap My Devices");
            Assert.Contains("page: CustomMasterPage > NavigationPage > MyDevicesPage", screen);
            Assert.Matches(@"label: Gold Package\n[\s\S]*label: 4\nlabel: Devices\nlabel: 5\nlabel: Devices", screen);
            // Each row gives a box colour, the day, the month, a second box, then the device name
            // and type. The first box's colour differs from row to row.
            Assert.Contains("- box: #FFB96CBD | 02 | March | box: #FFF2F4F8 | Ama's Tablet | Tablet", screen);
            Assert.Contains("- box: #FF49A24D | 19 | January | box: #FFF2F4F8 | Kwame's Phone", screen);
            Assert.Contains("- box: #FFFDA838 | 24 | December | box: #FFF2F4F8 | Family iPad", screen);
            // The phone running the test also appears in the list, with its own box colour.
            Assert.Matches(@"- box: #FFF75355 \| .* Phone stand-in", screen);
        }

        [Fact]
        public void Programming_VideosInCourseOrder_Manual_Search()
        {
            var phone = SignedIn();
            phone.Do("menu", "tap Programming For Everyone");
            var screen = phone.WaitFor("| Protocode Manual");
            Assert.Contains("title: Protocode (menu)", screen);
            Assert.Contains("carousel (1/8):", screen);
            // The videos are checked in course order 1, 2, 3, followed by the manual shelf.
            Assert.Matches(@"Protocode Videos\nlist:\n.*Protocode 1: Hello, Robot\n.*Protocode 2: Variables\n.*Protocode 3: Loops\nlabel: Protocode Manual\nlist:\n.*Protocode Manual\n", screen);
            Assert.Contains("[media] open " + server.Url + "/files/Protocode2Variables.mp4", phone.Do("tap Protocode 2: Variables"));
            phone.Do("back");
            // The manual opens in the reader, with its PDF path URL-encoded.
            Assert.Contains("%2FProtocodeManual.pdf", phone.Do("tap Protocode Manual"));
            phone.Do("back", "tap Video Search");
            Assert.Matches(@"list ItemsListView:\n  - .*Protocode 3: Loops .*\n\z", phone.Do("type SearchBar loops"));
        }

        [Fact]
        public void ProfessionalCoursesAndAssessments_Open()
        {
            var phone = SignedIn();
            var courses = phone.Do("menu", "tap Professional Courses");
            Assert.Contains("page: CustomMasterPage > NavigationPage > ProfessionalCoursesPage", courses);
            Assert.Contains("animation: coming-soon.json", courses);
            var assessments = phone.Do("menu", "tap Assessments");
            Assert.Contains("title: Assessments (menu)", assessments);
            Assert.Contains("animation: coming-soon.json", assessments);
        }

        [Fact]
        public void InteractiveLearning_IntroOnce_ArNoticeRemembered_Torch_ScanOpensAr()
        {
            var phone = SignedIn();
            var intro = phone.Do("menu", "tap Interactive Learning");
            Assert.Contains("title: Intro to Interactive Learning", intro);
            Assert.Contains("Intro%20to%20Interactive%20Learning.mp4 (Playing)", intro);
            Assert.Contains("button: Skip", intro);
            // Choosing "Don't Show This Again" moves on to the scanner, which raises the AR
            // support notice.
            var scanner = phone.Do("tap Don't Show This Again");
            Assert.Contains("title: Scan the QR Code", scanner);
            Assert.Contains("camera: scanning", scanner);
            Assert.Contains("Augmented Reality is only supported on selected devices", scanner);
            Assert.Contains("[camera] torch off", phone.Do("answer Don't Show Again", "tap \\uf0eb"));
            // Scanning a code shows its type and value, and "ok" then opens the AR page.
            Assert.Contains("1. Type : QRCode, Value : HOUSE-01", phone.Do("scan HOUSE-01"));
            Assert.Contains("page: AugmentedRealityPage", phone.Do("ok"));

            phone.Do("tap \\uf5da");
            // On the second visit neither the intro nor the notice shows again.
            var again = phone.Do("menu", "tap Interactive Learning");
            Assert.Contains("title: Scan the QR Code", again);
            Assert.DoesNotContain("dialog:", again);
        }

        [Fact]
        public void ArPage_GameStarts_Restarts_TouchPlaces_PinchScales_LeavingStops()
        {
            var phone = SignedIn();
            phone.Do("menu", "tap Interactive Learning", "tap Skip", "answer Ok", "scan HOUSE-01");
            var ar = phone.Do("ok");
            Assert.Contains("page: AugmentedRealityPage\nview ARView: ARViewRenderer", ar);
            Assert.Contains("[urho] start Game", ar);
            Assert.Contains("[urho] animate Animations/ArmatureAction.001.ani", ar);
            Assert.Contains("[speech] Hello there! I'm Albert.", ar);
            // Restarting stops the game before starting it again, and the greeting is spoken anew.
            var restart = phone.Do("tap \\uf01e");
            Assert.Matches(@"\[urho\] stop\n[\s\S]*\[urho\] start Game\n[\s\S]*\[speech\] Hello there!", restart);
            // This button pauses ARCore and then resumes it, back to back.
            Assert.Matches(@"\[arcore\] pause\n\[arcore\] resume", phone.Do("tap \\uf021"));
            // A touch places the scene at this position with scale 0.1, and "pinch ARView 200"
            // then raises the scale to 0.12.
            Assert.Contains("scene: Objects/Scene.xml at (0, -0.5, 1.78) scale 0.1\n", phone.Do("touch ARView 180 500"));
            Assert.Contains("scene: Objects/Scene.xml at (0, -0.5, 1.78) scale 0.12\n", phone.Do("pinch ARView 200"));
            // Leaving the AR page stops the game and returns to the scanner.
            var left = phone.Do("tap \\uf029");
            Assert.Contains("[urho] stop", left);
            Assert.Contains("title: Scan the QR Code", left);
        }

        [Fact]
        public void Offline_Banner_RequestsAnsweredNoNetwork_OnlineAgain()
        {
            var phone = SignedIn();
            Assert.Contains("label: Offline Mode Activated", phone.Do("offline"));
            // The same password again, so the account stays as it is whatever reaches the server.
            phone.Do("menu", "tap Change Password", $"answer {Ama}", $"answer {Ama}");
            // With no network the change fails. The exception goes to the crash log and the user
            // is told to check the connection.
            var failed = phone.Do("answer CONTINUE");
            Assert.Contains("[crashes] Exception: There's not a network connection", failed);
            Assert.Contains("Unable to change your password. Kindly check your internet connection", failed);
            // "online" removes the banner again.
            Assert.DoesNotContain("Offline Mode Activated", phone.Do("ok", "menu", "online"));
        }
    }

    // The Com binding classes on the Java stand-in, as the README's example uses them.
    public class ComJobTest
    {
        /// <summary>
        /// A managed subclass of the binding, built over a new Java SDLJoystickHandler object.
        /// Polls counts the calls that reach the override.
        /// </summary>
        sealed class Handler : SDLJoystickHandler
        {
            public int Polls;
            /// <summary>
            /// TransferLocalRef hands ownership of the reference from JavaVM.NewObject to this
            /// wrapper.
            /// </summary>
            public Handler() : base(JavaVM.NewObject("org/libsdl/app/SDLJoystickHandler"), JniHandleOwnership.TransferLocalRef) { }
            public override void PollInputDevices() => Polls++;
        }

        [Fact]
        public void Com_BuildConfig_ManagedToJava_JavaToOverride_ElseJavaDefault()
        {
            var console = Console.Out;
            var java = new StringWriter();
            // JavaVM logs calls that run Java code as "[java]" lines on the console, so the output
            // is captured before anything is called.
            Console.SetOut(java);
            var handler = new Handler();
            try
            {
                // Constructing BuildConfig goes through to the Java constructor, which gives the
                // first logged line.
                new BuildConfig();
                // HandleMotionEvent is not overridden, so the managed call runs the Java default,
                // which logs a line and returns false.
                Assert.False(handler.HandleMotionEvent(null));
                // Called from the Java side, pollInputDevices reaches the managed override: Polls
                // becomes 1 and nothing is logged.
                JavaVM.Call(handler.Handle, "pollInputDevices", "()V");
                // handleMotionEvent called from Java has no override, so it runs the Java default
                // again, giving the second motion line and a boxed false.
                Assert.Equal(false, JavaVM.Call(handler.Handle, "handleMotionEvent", "(Landroid/view/MotionEvent;)Z", JavaVM.NewObject("android/view/MotionEvent")));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(1, handler.Polls);
            const string Motion = "[java] org.libsdl.app.SDLJoystickHandler.handleMotionEvent(Landroid/view/MotionEvent;)Z\n";
            // "\r" is removed so that the comparison also holds with Windows line endings. The
            // expected log is the constructor line followed by two motion lines, in call order.
            Assert.Equal("[java] com.example.urhosdl.BuildConfig.<init>()V\n" + Motion + Motion, java.ToString().Replace("\r", ""));
            Assert.Equal("com.example.urhosdl 1.0 (1) release False", $"{BuildConfig.ApplicationId} {BuildConfig.VersionName} ({BuildConfig.VersionCode}) {BuildConfig.BuildType} {BuildConfig.Debug}");
        }
    }
}
