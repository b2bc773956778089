// Stand-in for SkiaSharp.Views.Forms (SKCanvasView, SKPaintSurfaceEventArgs): the phone draws each
// canvas through PaintSurface on a SkiaSharp raster surface of the view's size when it shows the screen.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKSize CanvasSize => new SKSize(Math.Max(1, (int)Width), Math.Max(1, (int)Height));

        public void InvalidateSurface() { }

        // The phone's hook: draws the canvas onto the surface given; false when nothing draws it.
        public bool Paint(SKSurface surface, SKImageInfo info)
        {
            if (PaintSurface == null) return false;
            PaintSurface(this, new SKPaintSurfaceEventArgs(surface, info));
            return true;
        }
    }
}
