using Xamarin.Forms;

namespace EvroRa.Controls.Extended
{
    /// <summary>
    /// The same thickness in points on every side, scaled by PointSize.Multiplier when it is used
    /// as a Thickness.
    /// </summary>
    public struct PointThickness
    {
        public double Points { get; }

        public PointThickness(double points)
        {
            Points = points;
        }

        public static implicit operator Thickness(PointThickness thickness) => new Thickness((double)new PointSize(thickness.Points));
    }
}
