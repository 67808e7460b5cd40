// Stand-in for SKCanvasView of the SkiaSharp.Views.Forms package. With no renderer to ask for
// frames, InvalidateSurface paints at once: it makes an SKSurface of the view's size and raises
// PaintSurface on it. Nothing native is touched until something is painted.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>A view the app draws on with SkiaSharp in PaintSurface.</summary>
    public class SKCanvasView : View
    {
        /// <summary>Raised to draw the view: args.Surface is the canvas, args.Info its size.</summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Size in pixels of the last surface painted (empty before the first paint).</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Repaints the view now, at its laid-out size or, before layout, at the size requested
        /// by it or its nearest ancestor that asks for one. Does nothing while it has no size or
        /// no PaintSurface handler.
        /// </summary>
        public void InvalidateSurface()
        {
            var handler = PaintSurface;
            if (handler == null)
                return;

            var size = FindSize();
            var width = (int)Math.Ceiling(size.Width);
            var height = (int)Math.Ceiling(size.Height);
            if (width <= 0 || height <= 0)
                return;

            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null)
                    return;
                CanvasSize = new SKSize(width, height);
                handler(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        Size FindSize()
        {
            double width = -1, height = -1;
            for (Element element = this; element != null && (width <= 0 || height <= 0); element = element.Parent)
            {
                if (!(element is VisualElement visual))
                    continue;
                if (width <= 0)
                    width = visual.Width > 0 ? visual.Width : visual.WidthRequest;
                if (height <= 0)
                    height = visual.Height > 0 ? visual.Height : visual.HeightRequest;
            }
            return new Size(width, height);
        }
    }

    /// <summary>What PaintSurface gets: the surface to draw on and its size and colour format.</summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>The surface to draw on; valid only during the event.</summary>
        public SKSurface Surface { get; }

        /// <summary>Width, height and colour format of the surface, in pixels.</summary>
        public SKImageInfo Info { get; }
    }
}
