/*
 * On Android, shows a spinner over the video while playback is stalled and hides it while the
 * position advances. OnAppearing adds a fresh indicator and starts a one-second timer that
 * compares the current position with the last one it saw. OnDisappearing and MediaEnded clear the
 * shared polling flag so the timer stops. MediaOpened hides the spinner as soon as the media is
 * ready.
 */
using System;

using Xamarin.Forms;
using Xamarin.CommunityToolkit.Core;
using Xamarin.CommunityToolkit.UI.Views;

namespace RalroLin.Views
{
    public partial class VideoPlayerPage : ContentPage
    {
        /// <summary>
        /// Stays null on other platforms, so later uses check for null first.
        /// </summary>
        ActivityIndicator activityIndicator;
        /// <summary>
        /// Position from the previous tick, used to tell whether playback moved.
        /// </summary>
        TimeSpan previousPosition;
        bool polling = true;
        public VideoPlayerPage()
        {
            InitializeComponent();

            mediaElement.MediaOpened += MediaElement_MediaOpened;
            mediaElement.MediaEnded += MediaElement_MediaEnded;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                activityIndicator = new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Color.FromHex("#017745")
                };

                // The flags make the 0.5, 0.5 position proportional, which centers the indicator,
                // while its size stays an absolute 50 by 50.
                AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 50, 50));
                AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);

                videoLayout.Children.Add(activityIndicator);
                // Reset because an earlier disappearance or end of media may have cleared it.
                polling = true;

                // Checks once a second whether playback is moving. The timer stops once polling
                // turns false, which happens when the page disappears or, on Android, when the
                // media ends; it starts again when the page appears again.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // For example, 3s after 2s hides the spinner, but 2s again counts as
                        // stalled and shows it.
                        if (mediaElement.Position > previousPosition)
                        {
                            activityIndicator.IsRunning = false;
                        }
                        else
                        {
                            activityIndicator.IsRunning = true;
                        }

                        previousPosition = mediaElement.Position;
                    });

                    return polling;
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            polling = false;
            if (activityIndicator != null)
            {
                // A new indicator is added on every appearance, so the old one is removed here.
                videoLayout.Children.Remove(activityIndicator);
            }
        }

        void MediaElement_MediaEnded(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Stops the timer so the spinner doesn't return once the position stops at the
                // end.
                polling = false;
            }
        }

        void MediaElement_MediaOpened(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (activityIndicator != null)
                {
                    activityIndicator.IsRunning = false;
                }
            }
        }
    }
}
