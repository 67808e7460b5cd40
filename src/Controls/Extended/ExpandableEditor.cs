/*
 * An Editor that asks to be measured again on every text change, so its parent can resize it as
 * the text grows.
 */
using Xamarin.Forms;

namespace EvroRa.Controls.Extended
{
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            TextChanged += OnTextChanged;
        }

        ~ExpandableEditor()
        {
            TextChanged -= OnTextChanged;
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }
    }
}
