// Stand-in for Xamarin.Essentials Connectivity, DeviceInfo, Browser, Share, TextToSpeech and
// Platform: the phone's network state, plain device facts, and one printed line for what the
// device is asked to open, share or say.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only two values exist here, whereas Xamarin.Essentials also has Unknown, Local and
    /// ConstrainedInternet.
    /// </summary>
    public enum NetworkAccess { None, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // Device hook: the phone goes offline or back online.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (NetworkAccess == access) return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public enum DeviceIdiom { Phone }
    public enum DevicePlatform { Android }

    /// <summary>
    /// Every fact here is a fixed value, whereas Xamarin.Essentials reads them from the device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Name => "Phone stand-in";
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Model => "Stand-in";
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Manufacturer => "RalroLin Device";
        public static string VersionString => "10";
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[browser] open {uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            var parts = new[] { request.Title, request.Text, request.Uri }.Where(p => !string.IsNullOrWhiteSpace(p));
            Console.WriteLine($"[share] {string.Join(" ", parts.Select(p => p.Trim())).ReplaceLineEndings(" ")}");
            return Task.CompletedTask;
        }
    }

    public class SpeechOptions
    {
        public float? Volume { get; set; }
        public float? Pitch { get; set; }
    }

    public static class TextToSpeech
    {
        /// <summary>
        /// The task completes as soon as the line is printed, unlike Xamarin.Essentials, where it
        /// completes only when speaking ends.
        /// </summary>
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            if (cancelToken.IsCancellationRequested) return Task.FromCanceled(cancelToken);
            Console.WriteLine($"[speech] {text}");
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        // The Android activity hands itself and its permission results over; nothing here needs them.
        public static void Init(object activity, object bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }
}
