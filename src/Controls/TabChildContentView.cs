/*
 * Tab content base class whose Show and Hide forward to overridable hooks, letting subclasses
 * react to being selected or deselected.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class TabChildContentView : ContentView
    {
        internal void Show()
        {
            OnSelected();
        }

        internal void Hide()
        {
            OnDeselected();
        }

        protected virtual void OnSelected()
        {
        }

        protected virtual void OnDeselected()
        {
        }
    }
}
