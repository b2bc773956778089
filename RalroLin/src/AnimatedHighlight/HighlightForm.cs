using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace RalroLin.AnimatedHighlight
{
    /// <summary>
    /// Draws one path through outlines of the form's entries and buttons, dashed so that only the
    /// outline of the highlighted element shows; moving the highlight tweens the dash along it.
    /// </summary>
    public class HighlightForm
    {
        readonly HighlightSettings _settings;
        List<(View Element, float Start, float Length)> _outlines = new List<(View, float, float)>();
        SKPath _path;
        float _pathLength;
        StrokeDash _strokeDash;
        View _highlighted;

        public HighlightForm(HighlightSettings settings)
        {
            _settings = settings;
        }

        public void HighlightElement(View element, SKCanvasView canvasView, Layout<View> layout)
        {
            BuildPath(canvasView, layout);
            StrokeDash to = DashFor(element);
            if (to == null)
            {
                return;
            }

            _highlighted = element;
            // From is a copy of the dash last drawn, which the running animation may still change.
            var from = _strokeDash != null ? new StrokeDash(_strokeDash) : new StrokeDash(new[] { 0f, _pathLength }, to.Phase);
            // The frame callback runs before the tick's values are written, so drawing is posted.
            new StrokeDashAnimation(from, to, _settings.AnimationDuration) { Easing = _settings.AnimationEasing }.Start(dash =>
            {
                _strokeDash = dash;
                Device.BeginInvokeOnMainThread(canvasView.InvalidateSurface);
            });
        }

        public void Draw(SKCanvasView canvasView, SKCanvas canvas)
        {
            canvas.Clear();
            if (_path == null || _strokeDash == null || canvasView.Width <= 0)
            {
                return;
            }

            // The path is in device-independent units; the canvas is in pixels.
            float scale = (float)(canvasView.CanvasSize.Width / canvasView.Width);
            canvas.SetMatrix(SKMatrix.CreateScale(scale, scale));
            SKRect bounds = _path.Bounds;
            using var shader = SKShader.CreateLinearGradient(new SKPoint(bounds.Left, bounds.Top), new SKPoint(bounds.Right, bounds.Bottom),
                new[] { ToSKColor(_settings.StrokeStartColor), ToSKColor(_settings.StrokeEndColor) }, null, SKShaderTileMode.Clamp);
            using var dash = SKPathEffect.CreateDash(_strokeDash.Intervals, _strokeDash.Phase);
            using var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = _settings.StrokeWidth,
                StrokeCap = SKStrokeCap.Square,
                IsAntialias = true,
                Shader = shader,
                PathEffect = dash
            };
            canvas.DrawPath(_path, paint);
        }

        public void Invalidate(SKCanvasView canvasView, Layout<View> layout)
        {
            BuildPath(canvasView, layout);
            if (_highlighted != null)
            {
                _strokeDash = DashFor(_highlighted);
            }

            canvasView.InvalidateSurface();
        }

        // Shows exactly the element's outline: one drawn interval as long as the outline, a gap
        // longer than the rest of the path, and a phase that starts the drawn part at the outline.
        StrokeDash DashFor(View element)
        {
            var outline = _outlines.FirstOrDefault(o => o.Element == element);
            return outline.Element == null || _path == null ? null : new StrokeDash(new[] { outline.Length, _pathLength }, -outline.Start);
        }

        // One contour (a dash pattern restarts at each contour): for each element a loop around
        // its bounds, starting and ending at its bottom-left corner, joined to the next by a line.
        void BuildPath(SKCanvasView canvasView, Layout<View> layout)
        {
            var path = new SKPath();
            float length = 0;
            var outlines = new List<(View, float, float)>();
            foreach (var element in layout.Children.Where(c => c is Entry || c is Button))
            {
                var r = SKRect.Create((float)(layout.X - canvasView.X + element.X), (float)(layout.Y - canvasView.Y + element.Y),
                    (float)element.Width, (float)element.Height);
                r.Inflate(_settings.StrokeWidth / 2, _settings.StrokeWidth / 2);
                var corner = new SKPoint(r.Left, r.Bottom);
                if (outlines.Count == 0)
                {
                    path.MoveTo(corner);
                }
                else
                {
                    length += SKPoint.Distance(path.LastPoint, corner);
                    path.LineTo(corner);
                }

                path.LineTo(r.Left, r.Top);
                path.LineTo(r.Right, r.Top);
                path.LineTo(r.Right, r.Bottom);
                path.LineTo(corner);
                float outline = 2 * (r.Width + r.Height);
                outlines.Add((element, length, outline));
                length += outline;
            }

            // Swapped in whole (not disposed): Draw may be using the old path on the UI thread.
            _outlines = outlines;
            _pathLength = length;
            _path = length > 0 ? path : null;
        }

        static SKColor ToSKColor(Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
