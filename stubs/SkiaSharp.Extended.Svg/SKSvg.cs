// Stand-in for SKSvg of the SkiaSharp.Extended.Svg package: reads an SVG file's size and
// viewBox and records its basic shapes (path, rect, circle, ellipse, line, polyline, polygon,
// inside g/svg groups with transforms) into an SKPicture. Solid fills and strokes only: no
// text, gradients, clips, masks, use or CSS style sheets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg
{
    /// <summary>An SVG document loaded as a picture in its own user space (the viewBox's coordinates).</summary>
    public class SKSvg
    {
        static readonly string[] InheritedAttributes =
        {
            "fill", "fill-opacity", "fill-rule", "stroke", "stroke-opacity", "stroke-width",
            "stroke-linecap", "stroke-linejoin", "stroke-miterlimit"
        };

        /// <summary>The picture of the last SVG loaded, or null.</summary>
        public SKPicture Picture { get; private set; }

        /// <summary>The SVG's viewBox; its width and height when it has none.</summary>
        public SKRect ViewBox { get; private set; }

        /// <summary>The SVG's width and height; the viewBox's size when it has none.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Reads an SVG document and records it as Picture.</summary>
        public SKPicture Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XElement root;
            using (var reader = XmlReader.Create(stream, settings))
                root = XDocument.Load(reader).Root;
            if (root == null || root.Name.LocalName != "svg")
                throw new FormatException("The document is not an SVG: its root is not <svg>.");

            var width = ParseLength(Attr(root, "width"));
            var height = ParseLength(Attr(root, "height"));
            var box = ParseNumbers(Attr(root, "viewBox"));
            if (box.Count == 4 && box[2] > 0 && box[3] > 0)
            {
                ViewBox = SKRect.Create(box[0], box[1], box[2], box[3]);
                width = width ?? box[2];
                height = height ?? box[3];
            }
            else
            {
                width = width ?? 300;
                height = height ?? 150;
                ViewBox = SKRect.Create(0, 0, width.Value, height.Value);
            }
            CanvasSize = new SKSize(width.Value, height.Value);

            using (var recorder = new SKPictureRecorder())
            {
                var canvas = recorder.BeginRecording(ViewBox);
                var style = new Dictionary<string, string> { ["fill"] = "black", ["stroke"] = "none" };
                DrawGroup(canvas, root, style, 1f);
                Picture = recorder.EndRecording();
            }
            return Picture;
        }

        void DrawGroup(SKCanvas canvas, XElement group, Dictionary<string, string> parentStyle, float parentOpacity)
        {
            foreach (var element in group.Elements())
            {
                var name = element.Name.LocalName;
                if (!(name == "g" || name == "svg" || name == "path" || name == "rect" || name == "circle" ||
                      name == "ellipse" || name == "line" || name == "polyline" || name == "polygon"))
                    continue;

                var style = StyleOf(element, parentStyle);
                if (style.TryGetValue("display", out var display) && display == "none")
                    continue;
                var opacity = parentOpacity * (ParseFloat(style.TryGetValue("opacity", out var o) ? o : null) ?? 1f);

                canvas.Save();
                ApplyTransform(canvas, Attr(element, "transform"));
                if (name == "g" || name == "svg")
                {
                    if (name == "svg")
                        canvas.Translate(ParseLength(Attr(element, "x")) ?? 0, ParseLength(Attr(element, "y")) ?? 0);
                    DrawGroup(canvas, element, style, opacity);
                }
                else
                {
                    using (var path = ShapeOf(element))
                    {
                        if (path != null)
                            DrawShape(canvas, path, style, opacity, name == "line");
                    }
                }
                canvas.Restore();
            }
        }

        /// <summary>The inherited presentation attributes overlaid with the element's own and its style="".</summary>
        static Dictionary<string, string> StyleOf(XElement element, Dictionary<string, string> parentStyle)
        {
            var style = InheritedAttributes.Where(parentStyle.ContainsKey).ToDictionary(k => k, k => parentStyle[k]);
            foreach (var attribute in element.Attributes())
                style[attribute.Name.LocalName] = attribute.Value.Trim();
            foreach (var declaration in (Attr(element, "style") ?? "").Split(';'))
            {
                var colon = declaration.IndexOf(':');
                if (colon > 0)
                    style[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
            }
            return style;
        }

        static SKPath ShapeOf(XElement element)
        {
            float Num(string name) => ParseLength(Attr(element, name)) ?? 0;
            var path = new SKPath();
            switch (element.Name.LocalName)
            {
                case "path":
                    AddPathData(path, Attr(element, "d") ?? "");
                    break;
                case "rect":
                    var rect = SKRect.Create(Num("x"), Num("y"), Num("width"), Num("height"));
                    if (rect.Width <= 0 || rect.Height <= 0)
                        break;
                    var rx = ParseLength(Attr(element, "rx"));
                    var ry = ParseLength(Attr(element, "ry"));
                    if (rx > 0 || ry > 0)
                        path.AddRoundRect(rect, Math.Min(rx ?? ry.Value, rect.Width / 2), Math.Min(ry ?? rx.Value, rect.Height / 2));
                    else
                        path.AddRect(rect);
                    break;
                case "circle":
                    if (Num("r") > 0)
                        path.AddCircle(Num("cx"), Num("cy"), Num("r"));
                    break;
                case "ellipse":
                    if (Num("rx") > 0 && Num("ry") > 0)
                        path.AddOval(new SKRect(Num("cx") - Num("rx"), Num("cy") - Num("ry"), Num("cx") + Num("rx"), Num("cy") + Num("ry")));
                    break;
                case "line":
                    path.MoveTo(Num("x1"), Num("y1"));
                    path.LineTo(Num("x2"), Num("y2"));
                    break;
                case "polyline":
                case "polygon":
                    var numbers = ParseNumbers(Attr(element, "points"));
                    var points = Enumerable.Range(0, numbers.Count / 2).Select(i => new SKPoint(numbers[2 * i], numbers[2 * i + 1])).ToArray();
                    if (points.Length > 0)
                        path.AddPoly(points, element.Name.LocalName == "polygon");
                    break;
            }
            return path;
        }

        static void DrawShape(SKCanvas canvas, SKPath path, Dictionary<string, string> style, float opacity, bool strokeOnly)
        {
            string Get(string key) => style.TryGetValue(key, out var value) ? value : null;

            if (!strokeOnly && ParseColor(Get("fill")) is SKColor fill)
            {
                path.FillType = Get("fill-rule") == "evenodd" ? SKPathFillType.EvenOdd : SKPathFillType.Winding;
                using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill })
                {
                    paint.Color = WithOpacity(fill, opacity * (ParseFloat(Get("fill-opacity")) ?? 1f));
                    canvas.DrawPath(path, paint);
                }
            }

            var strokeWidth = ParseLength(Get("stroke-width")) ?? 1f;
            if (ParseColor(Get("stroke")) is SKColor stroke && strokeWidth > 0)
            {
                using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = strokeWidth })
                {
                    paint.Color = WithOpacity(stroke, opacity * (ParseFloat(Get("stroke-opacity")) ?? 1f));
                    paint.StrokeCap = Get("stroke-linecap") == "round" ? SKStrokeCap.Round
                        : Get("stroke-linecap") == "square" ? SKStrokeCap.Square : SKStrokeCap.Butt;
                    paint.StrokeJoin = Get("stroke-linejoin") == "round" ? SKStrokeJoin.Round
                        : Get("stroke-linejoin") == "bevel" ? SKStrokeJoin.Bevel : SKStrokeJoin.Miter;
                    paint.StrokeMiter = ParseFloat(Get("stroke-miterlimit")) ?? 4f;
                    canvas.DrawPath(path, paint);
                }
            }
        }

        static SKColor WithOpacity(SKColor color, float opacity) =>
            color.WithAlpha((byte)Math.Round(color.Alpha * Math.Max(0f, Math.Min(1f, opacity))));

        /// <summary>Applies a transform list: matrix, translate, scale, rotate, skewX, skewY, left to right.</summary>
        static void ApplyTransform(SKCanvas canvas, string transform)
        {
            if (string.IsNullOrWhiteSpace(transform))
                return;
            foreach (var part in transform.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var open = part.IndexOf('(');
                if (open < 0)
                    continue;
                var kind = part.Substring(0, open).Trim(' ', ',', '\t', '\r', '\n');
                var a = ParseNumbers(part.Substring(open + 1));
                float At(int i, float fallback) => i < a.Count ? a[i] : fallback;
                SKMatrix m;
                switch (kind)
                {
                    case "matrix" when a.Count == 6:
                        m = new SKMatrix(a[0], a[2], a[4], a[1], a[3], a[5], 0, 0, 1);
                        break;
                    case "translate" when a.Count >= 1:
                        m = SKMatrix.CreateTranslation(a[0], At(1, 0));
                        break;
                    case "scale" when a.Count >= 1:
                        m = SKMatrix.CreateScale(a[0], At(1, a[0]));
                        break;
                    case "rotate" when a.Count >= 1:
                        m = SKMatrix.CreateRotationDegrees(a[0], At(1, 0), At(2, 0));
                        break;
                    case "skewX" when a.Count == 1:
                        m = SKMatrix.CreateSkew((float)Math.Tan(a[0] * Math.PI / 180), 0);
                        break;
                    case "skewY" when a.Count == 1:
                        m = SKMatrix.CreateSkew(0, (float)Math.Tan(a[0] * Math.PI / 180));
                        break;
                    default:
                        continue;
                }
                canvas.Concat(ref m);
            }
        }

        /// <summary>Adds SVG path data (M L H V C S Q T A Z, absolute and relative) to the path.</summary>
        static void AddPathData(SKPath path, string d)
        {
            var reader = new PathDataReader(d);
            var current = new SKPoint();
            var start = new SKPoint();
            var lastControl = new SKPoint();
            char command = '\0', previous = '\0';

            while (reader.SkipSeparators())
            {
                if (reader.TryReadCommand(out var next))
                    command = next;
                else if (command == '\0' || command == 'Z' || command == 'z')
                    return; // numbers with no command before them: malformed, stop here.

                var relative = char.IsLower(command);
                var origin = relative ? current : new SKPoint();
                var upper = char.ToUpperInvariant(command);
                try
                {
                    switch (upper)
                    {
                        case 'M':
                            current = start = origin + reader.ReadPoint();
                            path.MoveTo(current);
                            command = relative ? 'l' : 'L'; // further pairs are line-tos.
                            break;
                        case 'L':
                            current = origin + reader.ReadPoint();
                            path.LineTo(current);
                            break;
                        case 'H':
                            current = new SKPoint(origin.X + reader.ReadNumber(), current.Y);
                            path.LineTo(current);
                            break;
                        case 'V':
                            current = new SKPoint(current.X, origin.Y + reader.ReadNumber());
                            path.LineTo(current);
                            break;
                        case 'C':
                        {
                            var c1 = origin + reader.ReadPoint();
                            lastControl = origin + reader.ReadPoint();
                            current = origin + reader.ReadPoint();
                            path.CubicTo(c1, lastControl, current);
                            break;
                        }
                        case 'S':
                        {
                            var c1 = previous == 'C' || previous == 'S' ? Reflect(lastControl, current) : current;
                            lastControl = origin + reader.ReadPoint();
                            current = origin + reader.ReadPoint();
                            path.CubicTo(c1, lastControl, current);
                            break;
                        }
                        case 'Q':
                            lastControl = origin + reader.ReadPoint();
                            current = origin + reader.ReadPoint();
                            path.QuadTo(lastControl, current);
                            break;
                        case 'T':
                            lastControl = previous == 'Q' || previous == 'T' ? Reflect(lastControl, current) : current;
                            current = origin + reader.ReadPoint();
                            path.QuadTo(lastControl, current);
                            break;
                        case 'A':
                        {
                            var rx = Math.Abs(reader.ReadNumber());
                            var ry = Math.Abs(reader.ReadNumber());
                            var rotation = reader.ReadNumber();
                            var large = reader.ReadFlag();
                            var sweep = reader.ReadFlag();
                            current = origin + reader.ReadPoint();
                            path.ArcTo(rx, ry, rotation, large ? SKPathArcSize.Large : SKPathArcSize.Small,
                                sweep ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise, current.X, current.Y);
                            break;
                        }
                        case 'Z':
                            path.Close();
                            current = start;
                            break;
                        default:
                            return;
                    }
                }
                catch (FormatException)
                {
                    return; // an error in path data: keep what was read before it, as browsers do.
                }
                previous = upper;
            }
        }

        static SKPoint Reflect(SKPoint control, SKPoint about) => new SKPoint(2 * about.X - control.X, 2 * about.Y - control.Y);

        static string Attr(XElement element, string name) => element.Attribute(name)?.Value;

        static float? ParseFloat(string text) =>
            float.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (float?)null;

        /// <summary>A length such as "24", "24px" or "1.5pt" as a number (units other than pt are taken as px); null for none or a percentage.</summary>
        static float? ParseLength(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || text.Contains("%"))
                return null;
            text = text.Trim();
            var end = 0;
            while (end < text.Length && "+-.0123456789eE".IndexOf(text[end]) >= 0)
                end++;
            var value = ParseFloat(text.Substring(0, end));
            return value.HasValue && text.EndsWith("pt") ? value * 4 / 3 : value;
        }

        static List<float> ParseNumbers(string text)
        {
            var numbers = new List<float>();
            if (text == null)
                return numbers;
            var reader = new PathDataReader(text);
            try
            {
                while (reader.SkipSeparators())
                    numbers.Add(reader.ReadNumber());
            }
            catch (FormatException)
            {
            }
            return numbers;
        }

        /// <summary>A paint colour: "#rgb", "#rrggbb", "rgb(r,g,b)" or a few names; null for "none" or none given.</summary>
        static SKColor? ParseColor(string text)
        {
            text = text?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(text) || text == "none" || text == "transparent")
                return null;
            if (text.StartsWith("#") && SKColor.TryParse(text, out var hex))
                return hex;
            if (text.StartsWith("rgb"))
            {
                var open = text.IndexOf('(');
                var parts = text.Substring(open + 1).TrimEnd(')').Split(',');
                if (open > 0 && parts.Length >= 3)
                {
                    byte Channel(string part) => part.Trim().EndsWith("%")
                        ? (byte)Math.Round(Clamp(ParseFloat(part.Trim().TrimEnd('%')) ?? 0, 0, 100) * 2.55f)
                        : (byte)Math.Round(Clamp(ParseFloat(part) ?? 0, 0, 255));
                    var alpha = parts.Length > 3 ? (byte)Math.Round(Clamp(ParseFloat(parts[3]) ?? 1, 0, 1) * 255) : (byte)255;
                    return new SKColor(Channel(parts[0]), Channel(parts[1]), Channel(parts[2]), alpha);
                }
            }
            switch (text)
            {
                case "white": return SKColors.White;
                case "red": return SKColors.Red;
                case "green": return SKColors.Green;
                case "blue": return SKColors.Blue;
                case "gray":
                case "grey": return SKColors.Gray;
                case "yellow": return SKColors.Yellow;
                case "orange": return SKColors.Orange;
                default: return SKColors.Black; // black, currentColor, gradients (url(#...)) and unknown names.
            }
        }

        static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));

        /// <summary>Reads numbers, flags and commands from path data or a number list.</summary>
        sealed class PathDataReader
        {
            readonly string _text;
            int _index;

            public PathDataReader(string text) => _text = text ?? "";

            /// <summary>Skips spaces and commas; false at the end.</summary>
            public bool SkipSeparators()
            {
                while (_index < _text.Length && (char.IsWhiteSpace(_text[_index]) || _text[_index] == ','))
                    _index++;
                return _index < _text.Length;
            }

            public bool TryReadCommand(out char command)
            {
                command = _index < _text.Length ? _text[_index] : '\0';
                if ("MmLlHhVvCcSsQqTtAaZz".IndexOf(command) < 0 || command == '\0')
                    return false;
                _index++;
                return true;
            }

            public SKPoint ReadPoint()
            {
                var x = ReadNumber();
                return new SKPoint(x, ReadNumber());
            }

            public bool ReadFlag()
            {
                SkipSeparators();
                if (_index < _text.Length && (_text[_index] == '0' || _text[_index] == '1'))
                    return _text[_index++] == '1';
                throw new FormatException("An arc flag (0 or 1) was expected in path data.");
            }

            public float ReadNumber()
            {
                SkipSeparators();
                var begin = _index;
                if (_index < _text.Length && (_text[_index] == '+' || _text[_index] == '-'))
                    _index++;
                var digits = SkipDigits();
                if (_index < _text.Length && _text[_index] == '.')
                {
                    _index++;
                    digits += SkipDigits();
                }
                if (digits == 0)
                {
                    _index = begin;
                    throw new FormatException("A number was expected in path data at " + begin + ".");
                }
                if (_index < _text.Length && (_text[_index] == 'e' || _text[_index] == 'E'))
                {
                    var mark = _index++;
                    if (_index < _text.Length && (_text[_index] == '+' || _text[_index] == '-'))
                        _index++;
                    if (SkipDigits() == 0)
                        _index = mark; // not an exponent after all.
                }
                return float.Parse(_text.Substring(begin, _index - begin), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            int SkipDigits()
            {
                var begin = _index;
                while (_index < _text.Length && _text[_index] >= '0' && _text[_index] <= '9')
                    _index++;
                return _index - begin;
            }
        }
    }
}
