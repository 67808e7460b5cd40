namespace EvroRa.Controls.Extended
{
    /// <summary>
    /// A font size in points, kept in the app resources; it reads as a double, scaled by
    /// PointSize.Multiplier.
    /// </summary>
    public struct PointFontSize
    {
        public double Points { get; }

        public PointFontSize(double points)
        {
            Points = points;
        }

        public static implicit operator double(PointFontSize size) => (double)new PointSize(size.Points);
    }
}
