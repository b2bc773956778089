using System;

namespace RalroLin.AnimatedHighlight
{
    /// <summary>
    /// Tweens a dash pattern's phase and its first two interval lengths together, reporting the
    /// current pattern on every frame.
    /// </summary>
    internal class StrokeDashAnimation
    {
        private StrokeDash _currStrokeDash;
        public StrokeDash From { get; }
        public StrokeDash To { get; }
        public TimeSpan Duration { get; }
        public Xamarin.Forms.Easing Easing { get; set; }

        public StrokeDashAnimation(StrokeDash from, StrokeDash to, TimeSpan duration)
        {
            From = from;
            To = to;
            Duration = duration;
        }

        //animate via custom animation, Xamarin Animation cannot animate arrays
        public void Start(Action<StrokeDash> onValueCallback)
        {
            // The three child animations write into this copy of From and the outer callback reads
            // it, so each frame reports phase and intervals from the same tick.
            _currStrokeDash = new StrokeDash(From);

            var whole = new Xamarin.Forms.Animation(_ => onValueCallback(_currStrokeDash));

            //animate phase
            whole.Add(0, 1, new Xamarin.Forms.Animation(
                    v => _currStrokeDash.Phase = (float)v,
                    From.Phase,
                    To.Phase,
                    Easing
                ));

            //first value in interval array
            whole.Add(0, 1, new Xamarin.Forms.Animation(
                    v => _currStrokeDash.Intervals[0] = (float)v,
                    From.Intervals[0],
                    To.Intervals[0],
                    Easing
                ));

            //second value in interval array
            whole.Add(0, 1, new Xamarin.Forms.Animation(
                    v => _currStrokeDash.Intervals[1] = (float)v,
                    From.Intervals[1],
                    To.Intervals[1],
                    Easing
                ));

            // Needs Application.Current.MainPage to be set. The fixed handle name means a new
            // Start on the same page replaces a running highlight.
            whole.Commit(
                Xamarin.Forms.Application.Current.MainPage, "highlightAnimation",
                16, // 16ms = 60fps
                (uint)Duration.TotalMilliseconds
            );
        }
    }
}
