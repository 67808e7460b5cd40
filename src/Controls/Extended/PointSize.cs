namespace EvroRa.Controls.Extended
{
    /// <summary>
    /// A size in points, scaled by the device-wide Multiplier when it is used as a double.
    /// </summary>
    public struct PointSize
    {
        public static double Multiplier { get; set; } = 1;

        public double Points { get; }

        public PointSize(double points)
        {
            Points = points;
        }

        public static explicit operator double(PointSize size) => size.Points * Multiplier;
    }
}
