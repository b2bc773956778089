// Stand-in for SkiaSharp.Views.Forms (SKCanvasView, SKPaintSurfaceEventArgs): InvalidateSurface
// draws through PaintSurface on a SkiaSharp raster surface of the view's size.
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

        public void InvalidateSurface()
        {
            var size = CanvasSize;
            var info = new SKImageInfo((int)size.Width, (int)size.Height);
            using var surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }
    }
}
