/*
 * View model for the video player page. OnNavigatedTo takes the video from the parameters, or
 * builds the IL intro video when the HideILVideo key is present, and starts a stopwatch.
 * OnNavigatedFrom stops it and sends the watch time to Analytics. Pan gestures preview a seek or
 * volume change in Message while running and apply it to Position or Volume only on completion.
 * For IL-group videos, tap, open and end events set IsILIntroVideo, and a command leads to the
 * scanner page.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalroLin.ViewModels
{
    /// <summary>
    /// ViewModel for video player.
    /// </summary>
    public class VideoPlayerPageViewModel : NavigationViewModelBase
    {

        /// <summary>
        /// Started on each OnNavigatedTo and stopped on OnNavigatedFrom but never reset, so repeat
        /// visits to the same instance add up.
        /// </summary>
        readonly Stopwatch _stopwatch;
        
        /// <summary>
        /// Target seek position in milliseconds: the player's position plus the drag.
        /// </summary>
        long _finalTime;

        /// <summary>
        /// Set when a horizontal pan produced a seek target inside TimeSpan's range; tells the
        /// Completed case to apply _finalTime.
        /// </summary>
        bool _timeChanged;
        
        /// <summary>
        /// Volume picked by a vertical pan, already clamped to 0 to 100.
        /// </summary>
        int _finalVolume;

        /// <summary>
        /// Set by a vertical pan so the Completed case applies _finalVolume.
        /// </summary>
        bool _volumeChanged;

        #region Properties

        [Reactive]
        public string Message { get; set; }

        [Reactive]
        public Video Video { get; set; }

        /// <summary>
        /// Only this view model changes it, through taps and media events on IL-group videos and on
        /// navigation to the intro.
        /// </summary>
        [Reactive]
        public bool IsILIntroVideo { get; private set; }

        [Reactive]
        public double Volume { get; set; }

        /// <summary>
        /// Read as the starting point of a seek and written when a seek pan completes.
        /// </summary>
        [Reactive]
        public TimeSpan Position { get; set; }

        #endregion

        #region Commands

        public DelegateCommand<PanUpdatedEventArgs> PanUpdatedCommand { get; }
        
        /// <summary>
        /// Used only for the label and sign in the preview message.
        /// </summary>
        enum Direction
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public ICommand ScreenTappedCommand { get; set; }

        public DelegateCommand ShareCommand { get; }

        public DelegateCommand MediaOpenedCommand { get; set; }

        public DelegateCommand MediaEndedCommand { get; set; }

        public ICommand GoToScannerPageCommand { get; set; }

        #endregion

        public VideoPlayerPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) 
            : base(deviceService, navigationService, pageDialogService)
        {
            _stopwatch = new Stopwatch();
            // Same 0 to 100 scale that VolumeRangeCheck clamps to.
            Volume = 100;

            ShareCommand = new DelegateCommand(Share);
            PanUpdatedCommand = new DelegateCommand<PanUpdatedEventArgs>(OnGesture);
            MediaOpenedCommand = new DelegateCommand(MediaOpened);
            MediaEndedCommand = new DelegateCommand(MediaEnded);
            // Convert.ToBoolean accepts a bool or a "True"/"False" string from the view, and turns
            // null into false.
            GoToScannerPageCommand = new Command<object>(o => GoToScannerPage(Convert.ToBoolean(o)));
            ScreenTappedCommand = new Command<MediaElementState> (mes=> {
                ScreenTapped(mes);
            });
        }

        void ScreenTapped(MediaElementState mediaElementState)
        {
            // Requires Video to be set by OnNavigatedTo; only the exact group "IL" reacts.
            if (!Video.Group.Equals("IL"))
            {
                return;
            }
            
            switch (mediaElementState)
            {
                // A tap while playing toggles the flag, a tap while paused always sets it, and any
                // other state leaves it unchanged.
                case MediaElementState.Playing:
                    IsILIntroVideo = !IsILIntroVideo;
                    break;
                case MediaElementState.Paused:
                    IsILIntroVideo = true;
                    break;
            }
        }

        void MediaEnded()
        {
            if (!Video.Group.Equals("IL"))
            {
                return;
            }
            
            IsILIntroVideo = true;
        }

        void MediaOpened()
        {
            if (!Video.Group.Equals("IL"))
            {
                return;
            }
            
            IsILIntroVideo = false;
        }

        #region Overridden Methods
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The HideILVideo key wins whatever its value: the built-in intro video is used even
            // if a video parameter is also passed.
            if (parameters.ContainsKey(Constants.HideILVideo))
            {
                Video = new Video
                {
                    Title = "Intro to Interactive Learning",
                    Url = "https://media.example/testmedia/videos/Intro%20to%20Interactive%20Learning.mp4",
                    Group = "IL"
                };
                IsILIntroVideo = true;
            }
            else
            {
                // With neither key, Video stays unset and the stopwatch does not start.
                if (!parameters.ContainsKey("video"))
                {
                    return;
                }

                Video = (Video)parameters["video"];
            }
            
            _stopwatch.Start();
            Title = Video.Title;
        }

        void GoToScannerPage(bool shouldNotShowAgain)
        {
            if (shouldNotShowAgain)
            {
                Preferences.Set(Constants.HideILVideo, false);
            }
           
            try
            {
                Device.BeginInvokeOnMainThread(() => NavigateAbsoluteCommand.Execute("/CustomMasterPage/NavigationPage/ScannerPage"));
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            
            _stopwatch.Stop();
            
            // Elapsed time is truncated to whole minutes; for example, 89 seconds is reported as
            // "1 Mins" and anything under a minute as "0 Mins".
            Analytics.TrackEvent(Constants.EndVideoSession, new System.Collections.Generic.Dictionary<string, string>
            {
                { "Video Name", Video.Title },
                { "Watch Duration", $"{(int) _stopwatch.Elapsed.TotalMinutes} Mins" }
            });
        }

        async void Share()
        {
            // On Android a store link goes in the Uri; elsewhere the Uri is empty and only the
            // title and text are shared.
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Uri = Device.RuntimePlatform == Device.Android ? "https://play.google.com/store/apps/details?id=com.prileno.digitallibrary" : "",
                Title = "PRILENO Learn App",
                Text = $"Hi! I'm learning so much watching '{Video.Title}' on the PRILENO Learn App. Download from the Google Play or Apple App Store and enjoy the amazing content.{Environment.NewLine}"
                
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Example: at Position 1:00 a right pan with TotalX 90 gives timeDiff 90000 and finalTime
        /// 150000, shown as "Seeking (Right swipe): +1:30 (2:30)".
        /// </summary>
        string FormatSeekingMessage(long timeDiff, long finalTime, Direction direction)
        {
            // The direction gives the sign, so minutes and seconds are printed without their own.
            var timeDiffTimeSpan = TimeSpan.FromMilliseconds(timeDiff);
            var finalTimeTimeSpan = TimeSpan.FromMilliseconds(finalTime);
            var directionSign = direction == Direction.Right ? "+" : "-";
            return $"Seeking ({direction} swipe): {directionSign}{Math.Abs(timeDiffTimeSpan.Minutes)}:{Math.Abs(timeDiffTimeSpan.Seconds):D2} ({finalTimeTimeSpan.Minutes}:{Math.Abs(finalTimeTimeSpan.Seconds):D2})";
        }

        string FormatVolumeMessage(int volume, Direction direction)
        {
            return $"Volume ({direction} swipe): {volume}%";
        }

        /// <summary>
        /// True when the target lies outside TimeSpan's millisecond range, where
        /// TimeSpan.FromMilliseconds would throw.
        /// </summary>
        bool WillOverflow => _finalTime > TimeSpan.MaxValue.TotalMilliseconds || _finalTime < TimeSpan.MinValue.TotalMilliseconds;

        /// <summary>
        /// Clamps to 0 to 100: -20 gives 0, 130 gives 100 and 55 stays 55.
        /// </summary>
        int VolumeRangeCheck(int volume)
        {
            if (volume < 0)
            {
                volume = 0;
            }
            else if (volume > 100)
            {
                volume = 100;
            }

            return volume;
        }

        #endregion

        void OnGesture(PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Horizontal wins only when |TotalX| is strictly larger than |TotalY|, and
                    // each pan unit is one second of seek: TotalX -15 targets 15 seconds back. A
                    // drag with equal components matches no branch.
                    if (e.TotalX < 0 && Math.Abs(e.TotalX) > Math.Abs(e.TotalY))
                    {
                        var timeDiff = Convert.ToInt64(e.TotalX * 1000);
                        // TotalX is the whole drag since the pan began, so the target is the
                        // current position plus the full drag, not a step from the last update.
                        _finalTime = (long) Position.TotalMilliseconds + timeDiff;
                        if (!WillOverflow)
                        {
                            Message = FormatSeekingMessage(timeDiff, _finalTime, Direction.Left);
                            _timeChanged = true;
                        }
                    }
                    else if (e.TotalX > 0 && Math.Abs(e.TotalX) > Math.Abs(e.TotalY))
                    {
                        var timeDiff = Convert.ToInt64(e.TotalX * 1000);
                        _finalTime = (long) Position.TotalMilliseconds + timeDiff;
                        if (!WillOverflow)
                        {
                            Message = FormatSeekingMessage(timeDiff, _finalTime, Direction.Right);
                            _timeChanged = true;
                        }
                    }
                    else if (e.TotalY < 0 && Math.Abs(e.TotalY) > Math.Abs(e.TotalX))
                    {
                        // An upward drag has negative TotalY, so negating it raises volume one
                        // point per unit, truncated: Volume 50 and TotalY -30.7 give 80.
                        int volume = (int) (Volume + e.TotalY * -1);
                        _finalVolume = VolumeRangeCheck(volume);
                        Message = FormatVolumeMessage(_finalVolume, Direction.Top);
                        _volumeChanged = true;
                    }
                    else if (e.TotalY > 0 && e.TotalY > Math.Abs(e.TotalX))
                    {
                        int volume = (int) (Volume + e.TotalY * -1);
                        _finalVolume = VolumeRangeCheck(volume);
                        Message = FormatVolumeMessage(_finalVolume, Direction.Bottom);
                        _volumeChanged = true;
                    }

                    break;
                // Starting or cancelling a pan only clears the preview text.
                case GestureStatus.Started:
                case GestureStatus.Canceled:
                    Message = string.Empty;
                    break;
                case GestureStatus.Completed:
                    // Changes apply only once the pan completes; both flags are then cleared so
                    // the next pan starts fresh.
                    if (_volumeChanged && Volume != _finalVolume)
                    {
                        Volume = _finalVolume;
                    }

                    if (_timeChanged)
                    {
                        Position = TimeSpan.FromMilliseconds(_finalTime);
                    }

                    Message = string.Empty;
                    _timeChanged = false;
                    _volumeChanged = false;
                    break;
            }
        }
    }
}
