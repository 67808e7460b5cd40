// Stand-in for SKSvg of the SkiaSharp.Extended.Svg package: reads an SVG file's viewBox (or its
// width and height) and records its <path> elements, filled with their fill colour, into an
// SKPicture. Nothing else of SVG is drawn.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg
{
    /// <summary>An SVG document loaded as a picture in its own user space (the viewBox's coordinates).</summary>
    public class SKSvg
    {
        /// <summary>The picture of the last SVG loaded, or null.</summary>
        public SKPicture Picture { get; private set; }

        /// <summary>The SVG's viewBox; its width and height when it has none.</summary>
        public SKRect ViewBox { get; private set; }

        public SKPicture Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var box = ((string)root.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            ViewBox = box?.Length == 4
                ? SKRect.Create(box[0], box[1], box[2], box[3])
                : SKRect.Create(Number(root, "width"), Number(root, "height"));

            using (var recorder = new SKPictureRecorder())
            {
                var canvas = recorder.BeginRecording(ViewBox);
                foreach (var element in root.Descendants().Where(e => e.Name.LocalName == "path"))
                {
                    using (var path = SKPath.ParseSvgPathData((string)element.Attribute("d") ?? ""))
                    using (var paint = new SKPaint { IsAntialias = true, Color = Fill(element) })
                    {
                        if (path != null)
                            canvas.DrawPath(path, paint);
                    }
                }
                Picture = recorder.EndRecording();
            }
            return Picture;
        }

        static float Number(XElement element, string name) =>
            float.TryParse(new string(((string)element.Attribute(name) ?? "0").TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()),
                NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        static SKColor Fill(XElement element) =>
            SKColor.TryParse((string)element.Attribute("fill") ?? "", out var color) ? color : SKColors.Black;
    }
}
