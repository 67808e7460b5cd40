/*
 * Extends the label control with one bindable boolean flag that bindings or styles can set.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class AnimatedLabel : ExtendedLabel
    {
        /// <summary>
        /// Defaults to false; bindings default to two-way.
        /// </summary>
        public static BindableProperty ButtonAnimatedProperty = BindableProperty.Create(nameof(ButtonAnimated), typeof(bool), typeof(ExtendedLabel), false, BindingMode.TwoWay);
        public bool ButtonAnimated
        {
            get => (bool)GetValue(ButtonAnimatedProperty);
            set => SetValue(ButtonAnimatedProperty, value);
        }

        public AnimatedLabel()
        {
        }
    }
}
