/*
 * Renders an SVG embedded in this assembly inside a transparent, shadowless frame, optionally
 * tinting it with a single color. Changing either bindable property only invalidates the canvas
 * surface. The paint handler then reloads the named resource, scales it uniformly to fit, centers
 * it and draws it.
 */
using System.IO;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static System.Math;

namespace EvroRa.Controls
{
    public class SvgView : Frame
    {
        public static readonly BindableProperty IconFilePathProperty = BindableProperty.Create(
    nameof(IconFilePath), typeof(string), typeof(SvgView), null, BindingMode.OneWay,
    propertyChanged: RedrawCanvas);

        public string IconFilePath
        {
            get => GetValue(IconFilePathProperty)?.ToString();
            set => SetValue(IconFilePathProperty, value);
        }

        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(
    nameof(ImageColor), typeof(Color), typeof(SvgView), default(Color), BindingMode.OneWay,
    propertyChanged: RedrawCanvas);

        public Color ImageColor
        {
            get => (Color)GetValue(ImageColorProperty);
            set => SetValue(ImageColorProperty, value);
        }

        readonly SKCanvasView _canvasView = new SKCanvasView();

        public SvgView()
        {
            Padding = new Thickness(
                0);

            BackgroundColor = Color.Transparent;

            HasShadow = false;

            Content = _canvasView;

            _canvasView.PaintSurface += CanvasViewOnPaintSurface;
        }

        /// <summary>
        /// Shared property-changed callback for both properties; it only schedules a repaint, so
        /// every change reloads the SVG in the paint handler.
        /// </summary>
        static void RedrawCanvas(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is SvgView view)
            {
                view._canvasView.InvalidateSurface();
            }
        }

        void CanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var canvas = args.Surface.Canvas;

            // Clearing first means an empty path or a missing resource leaves a blank canvas
            // rather than the previous image.
            canvas.Clear();

            if (string.IsNullOrEmpty(IconFilePath))
                return;

            using (var stream = GetStream(IconFilePath))
            {
                if (stream == null)
                    return;

                //Load SVG
                var svg = new SKSvg();
                svg.Load(stream);


                var info = args.Info;


                //Scale SVG
                canvas.Translate(info.Width / 2f, info.Height / 2f);
                var svgBounds = svg.ViewBox;
                var scaleX = info.Width / svgBounds.Width;
                var scaleY = info.Height / svgBounds.Height;
                // Taking the smaller factor keeps the aspect ratio: a 200x100 canvas with a 50x50
                // viewbox gives scaleX 4 and scaleY 2, so the scale is 2 and the SVG is drawn
                // 100x100, centered.
                var scale = Min(scaleX, scaleY);
                canvas.Scale(scale);
                // Transforms apply in reverse order, so the viewbox midpoint lands on the canvas
                // center after scaling.
                canvas.Translate(-svgBounds.MidX, -svgBounds.MidY);


                // Color.Default is the property's default, so leaving the color unset draws the
                // SVG's own colors.
                if (ImageColor != Color.Default)//Has a Color to Change To
                {
                    using (SKPaint tint = new SKPaint())
                    {
                        // SrcIn keeps the picture's alpha but replaces its colors, so every shape
                        // becomes the flat tint.
                        tint.ColorFilter = SKColorFilter.CreateBlendMode(SKColor.Parse(ImageColor.ToHex()), SKBlendMode.SrcIn);
                        canvas.DrawPicture(svg.Picture, tint);
                    }
                }
                else
                {
                    //Draw SVG
                    canvas.DrawPicture(svg.Picture);
                }

            }
        }

        private Stream GetStream(string svgName)
        {
            var assembly = GetType().Assembly;
            var resourceName = $@"EvroRa.Resources.SVGs.{svgName}";


            // An unknown name yields null, which the paint handler treats as nothing to draw.
            var stream = assembly.GetManifestResourceStream(resourceName);

            return stream;
        }
    }
}
