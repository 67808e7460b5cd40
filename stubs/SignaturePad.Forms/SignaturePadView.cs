// Stand-in for SignaturePadView of the SignaturePad.Forms package: a pad the user signs on.
// Without a touch screen the phone draws on it through AddStroke; Strokes holds what was drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>A signature pad: the strokes drawn on it, in view coordinates, in drawing order.</summary>
    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(
            nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        readonly List<Point[]> _strokes = new List<Point[]>();

        /// <summary>Colour of the ink.</summary>
        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        /// <summary>Width of the ink, in device units.</summary>
        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>Every stroke drawn, each the points the finger passed through.</summary>
        public IEnumerable<IEnumerable<Point>> Strokes => _strokes.Select(s => (IEnumerable<Point>)s.ToArray()).ToList();

        /// <summary>True while nothing is drawn.</summary>
        public bool IsBlank => _strokes.Count == 0;

        /// <summary>Draws one stroke through the given points (what a finger drawing on the pad does).</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray() ?? throw new ArgumentNullException(nameof(points));
            if (stroke.Length == 0)
                return;
            _strokes.Add(stroke);
            OnStrokesChanged();
        }

        /// <summary>Wipes every stroke off the pad.</summary>
        public void Clear()
        {
            if (_strokes.Count == 0)
                return;
            _strokes.Clear();
            OnStrokesChanged();
        }

        void OnStrokesChanged()
        {
            OnPropertyChanged(nameof(Strokes));
            OnPropertyChanged(nameof(IsBlank));
        }
    }
}
