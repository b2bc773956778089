// Stand-in for Xamarin.CommunityToolkit (MediaElement, MediaSource, MediaElementState): nothing is
// played; opening a source is printed, Position follows the clock while playing and setting it seeks,
// and the phone's End() brings playback to its end.
using System;
using System.Diagnostics;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.Core
{
    public sealed class MediaSource
    {
        readonly string url;
        MediaSource(string url) => this.url = url;
        public static implicit operator MediaSource(string url) => url == null ? null : new MediaSource(url);
        public override string ToString() => url;
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Only four states exist here, whereas the toolkit's enum also has Opening and Buffering, so
    /// opening a source goes straight to Playing.
    /// </summary>
    public enum MediaElementState { Closed, Playing, Paused, Stopped }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null, propertyChanged: (b, o, n) => ((MediaElement)b).Open((MediaSource)n));
        public static readonly BindableProperty ShowsPlaybackControlsProperty = BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty KeepScreenOnProperty = BindableProperty.Create(nameof(KeepScreenOn), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);
        public static readonly BindableProperty VolumeProperty = BindableProperty.Create(nameof(Volume), typeof(double), typeof(MediaElement), 1.0);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(MediaElement), TimeSpan.Zero, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((MediaElement)b).Seek((TimeSpan)n));

        readonly Stopwatch clock = new Stopwatch();
        TimeSpan start;
        bool following;

        public event EventHandler MediaOpened;
        public event EventHandler MediaEnded;

        public MediaSource Source { get => (MediaSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool ShowsPlaybackControls { get => (bool)GetValue(ShowsPlaybackControlsProperty); set => SetValue(ShowsPlaybackControlsProperty, value); }
        public bool KeepScreenOn { get => (bool)GetValue(KeepScreenOnProperty); set => SetValue(KeepScreenOnProperty, value); }
        public MediaElementState CurrentState { get => (MediaElementState)GetValue(CurrentStateProperty); private set => SetValue(CurrentStateProperty, value); }
        public double Volume { get => (double)GetValue(VolumeProperty); set => SetValue(VolumeProperty, value); }
        public TimeSpan Position { get => (TimeSpan)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        void Open(MediaSource source)
        {
            clock.Reset();
            Position = TimeSpan.Zero;
            if (source == null)
            {
                CurrentState = MediaElementState.Closed;
                return;
            }
            Console.WriteLine($"[media] open {source}");
            clock.Start();
            CurrentState = MediaElementState.Playing;
            MediaOpened?.Invoke(this, EventArgs.Empty);
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (Source != source || CurrentState != MediaElementState.Playing) return false;
                following = true;
                Position = start + clock.Elapsed;
                following = false;
                return true;
            });
        }

        void Seek(TimeSpan position)
        {
            if (following) return;
            if (position < TimeSpan.Zero)
            {
                Position = TimeSpan.Zero;
                return;
            }
            start = position;
            if (clock.IsRunning) clock.Restart();
            else clock.Reset();
        }

        public void End()
        {
            clock.Stop();
            CurrentState = MediaElementState.Stopped;
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
