// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init): sets Xamarin.Forms up on a headless
// 360x640 phone. The UI thread is the thread (and SynchronizationContext) that calls Init; timers
// and the animation ticker post to it; sizes of native views are estimated from their text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized) return;
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                try { Assembly.Load(name); } catch (Exception) { }
            Device.PlatformServices = new PhoneServices(SynchronizationContext.Current);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(PhoneDisplay.Width, PhoneDisplay.Height);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class PhoneServices : IPlatformServices
    {
        static readonly HashSet<Timer> timers = new();
        static readonly HttpClient http = new();
        readonly SynchronizationContext ui;
        readonly Thread thread = Thread.CurrentThread;

        /// <summary>
        /// Without a SynchronizationContext on the calling thread, posts go to a plain one, which
        /// runs them on the thread pool rather than an Android main looper.
        /// </summary>
        public PhoneServices(SynchronizationContext ui) => this.ui = ui ?? new SynchronizationContext();

        public bool IsInvokeRequired => Thread.CurrentThread != thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, whereas Android reports the system's theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);
        public Ticker CreateTicker() => new PhoneTicker(ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore();
        /// <summary>
        /// Only prints the URI, where Android would open it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] open {uri}");
        public void QuitApplication() => global::Android.App.ActivityThread.Current?.Finish();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            NamedSize.Caption => 12, _ => 14,
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(_ =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }, null));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        // Text is about half its font size wide a character and wraps at the width it is given.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // This estimate stands in for measuring a native view. Take a 10-character line at
            // size 20 in a width of 100: it is 10 × 20 × 0.55 = 110 wide, so it wraps to 2 lines,
            // its height is 2 × 20 × 1.3 = 52, and its width is capped at 100.
            Size Text(string text, double fontSize, double padW, double padH)
            {
                var lines = (text ?? "").Split('\n');
                var width = lines.Max(l => l.Length) * fontSize * 0.55 + padW;
                var wrap = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1
                    : lines.Sum(l => Math.Max(1, Math.Ceiling((l.Length * fontSize * 0.55 + padW) / widthConstraint)));
                return new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint),
                    Math.Max(wrap, lines.Length) * fontSize * 1.3 + padH);
            }
            var size = view switch
            {
                Label l => Text(l.FormattedText?.ToString() ?? l.Text, l.FontSize, 0, 0),
                Button b => Text(b.Text, b.FontSize, 32, 24),
                Entry e => new Size(Math.Max(Text(e.Text ?? e.Placeholder, e.FontSize, 16, 0).Width, 100), 48),
                InputView or Picker or DatePicker or TimePicker => new Size(200, 48),
                ActivityIndicator or Switch or CheckBox => new Size(48, 48),
                Slider or ProgressBar => new Size(200, 40),
                _ => new Size(100, 100),
            };
            return new SizeRequest(size, size);
        }
    }

    // The app's private files (image cache) under "isolated" in the device's data folder.
    sealed class IsolatedStore : IIsolatedStorageFile
    {
        static string P(string path)
        {
            var data = System.Environment.GetEnvironmentVariable("DEVICE_DATA_DIR");
            if (string.IsNullOrEmpty(data)) data = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "RalroLinDevice");
            return Path.Combine(data, "isolated", path);
        }

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(P(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(P(path)));
            return Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
        }
    }

    // Ticks on the UI thread every 16 ms while an animation runs.
    sealed class PhoneTicker : Ticker
    {
        readonly SynchronizationContext ui;
        Timer timer;
        int queued;

        public PhoneTicker(SynchronizationContext ui) => this.ui = ui;

        protected override void EnableTimer() => timer = new Timer(_ =>
        {
            if (Interlocked.Exchange(ref queued, 1) == 0) ui.Post(_ => { queued = 0; SendSignals(-1); }, null);
        }, null, 0, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
