using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// The app's button; its rounding and colours come from CornerRadius and the button styles.
    /// </summary>
    public class RoundedButtonNew : Button
    {
    }
}
