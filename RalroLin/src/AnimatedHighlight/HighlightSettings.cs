/*
 * Stroke width, gradient end colours and tween timing that HighlightForm reads to build, draw and
 * animate its highlight.
 */
using System;
using Xamarin.Forms;

namespace RalroLin.AnimatedHighlight
{
    public class HighlightSettings
    {
        public float StrokeWidth { get; set; }
        public Color StrokeStartColor { get; set; }
        public Color StrokeEndColor { get; set; }
        public TimeSpan AnimationDuration { get; set; }
        public Easing AnimationEasing { get; set; }
    }
}
