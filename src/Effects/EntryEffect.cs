using Xamarin.Forms;

namespace EvroRa.Effects
{
    /// <summary>
    /// The app's look for an entry field, drawn by the platform effect exported as
    /// "EvroRa.EntryEffect"; where no platform effect is registered it does nothing.
    /// </summary>
    public class EntryEffect : RoutingEffect
    {
        public EntryEffect() : base("EvroRa.EntryEffect")
        {
        }
    }
}
