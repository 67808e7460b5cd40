namespace EvroRa.Controls
{
    /// <summary>
    /// Which bullet of a three-bullet BulletControl is highlighted; None highlights none.
    /// </summary>
    public enum Position
    {
        None,
        First,
        Second,
        Third
    }

    public static class PositionExtensions
    {
        /// <summary>
        /// The bullet index for BulletControl.Index: First is 0, Second 1, Third 2, None -1.
        /// </summary>
        public static double GetPositionValue(this Position position)
        {
            return (int)position - 1;
        }
    }
}
