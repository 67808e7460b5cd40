/*
 * Adds one bindable boolean flag to the stack layout for bindings or styles to set.
 */
using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class AnimatedStackLayout : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// Defaults to false; bindings default to two-way, so changes flow back to the source.
        /// </summary>
        public static BindableProperty ButtonAnimatedProperty = BindableProperty.Create(nameof(ButtonAnimated), typeof(bool), typeof(Xamarin.Forms.Label), false, BindingMode.TwoWay);
        public bool ButtonAnimated
        {
            get => (bool)GetValue(ButtonAnimatedProperty);
            set => SetValue(ButtonAnimatedProperty, value);
        }

        public AnimatedStackLayout()
        {
        }
    }
}
