using Xamarin.Forms;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Small animations shared by list cells.
    /// </summary>
    public static class Animations
    {
        /// <summary>
        /// Fades a list element in from fully transparent. The fade is not awaited, so the cell
        /// carries on laying out while it runs.
        /// </summary>
        public static void FadeInListViewElementsAnimation(View view)
        {
            view.Opacity = 0;
            view.FadeTo(1, 400, Easing.CubicIn);
        }
    }
}
