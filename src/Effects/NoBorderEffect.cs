using Xamarin.Forms;

namespace EvroRa.Effects
{
    /// <summary>
    /// Removes the platform's border from a control, through the platform effect exported as
    /// "EvroRa.NoBorderEffect"; where no platform effect is registered it does nothing.
    /// </summary>
    public class NoBorderEffect : RoutingEffect
    {
        public NoBorderEffect() : base("EvroRa.NoBorderEffect")
        {
        }
    }
}
