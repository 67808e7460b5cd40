/*
 * Defines an Entry subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class HideClipboardEntry : Entry
    {
        public HideClipboardEntry()
        {
        }
    }
}
