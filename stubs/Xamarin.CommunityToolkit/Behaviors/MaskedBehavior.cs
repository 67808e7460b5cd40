// Stand-in for Xamarin.CommunityToolkit's MaskedBehavior: formats an Entry's text as the user
// types, by a mask such as "00000-0000" or "XXX-XXX-XXXX".
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Keeps an Entry's text in the shape of <see cref="Mask"/>: each
    /// <see cref="UnMaskedCharacter"/> in the mask is a place for one typed character, every other
    /// mask character is put in by the behavior. For "00000-0000" with UnMaskedCharacter '0',
    /// typing 123456789 shows 12345-6789. Typed characters past the mask's places are dropped.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        /// <summary>Bindable property for <see cref="Mask"/>.</summary>
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior), null, propertyChanged: OnMaskChanged);

        /// <summary>Bindable property for <see cref="UnMaskedCharacter"/>.</summary>
        public static readonly BindableProperty UnMaskedCharacterProperty =
            BindableProperty.Create(nameof(UnMaskedCharacter), typeof(char), typeof(MaskedBehavior), 'X', propertyChanged: OnMaskChanged);

        Entry _entry;
        bool _applying;

        /// <summary>The mask, e.g. "XXX-XXX-XXXX".</summary>
        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        /// <summary>The mask character that stands for a typed character (default 'X').</summary>
        public char UnMaskedCharacter
        {
            get => (char)GetValue(UnMaskedCharacterProperty);
            set => SetValue(UnMaskedCharacterProperty, value);
        }

        /// <inheritdoc />
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.TextChanged += OnTextChanged;
            ApplyMask();
        }

        /// <inheritdoc />
        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        static void OnMaskChanged(BindableObject bindable, object oldValue, object newValue)
            => ((MaskedBehavior)bindable).ApplyMask();

        void OnTextChanged(object sender, TextChangedEventArgs e) => ApplyMask();

        void ApplyMask()
        {
            if (_entry == null || _applying || string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(_entry.Text))
            {
                return;
            }

            var masked = Format(_entry.Text, Mask, UnMaskedCharacter);
            if (masked == _entry.Text)
            {
                return;
            }

            _applying = true;
            try
            {
                _entry.Text = masked;
            }
            finally
            {
                _applying = false;
            }
        }

        /// <summary>
        /// Lays the typed characters of <paramref name="text"/> (the mask's own literal characters
        /// left out) into the places of <paramref name="mask"/>. A literal is put in only when a
        /// typed character follows it, so deleting back over it works.
        /// </summary>
        internal static string Format(string text, string mask, char placeholder)
        {
            var literals = mask.Where(c => c != placeholder).ToArray();
            var typed = text.Where(c => !literals.Contains(c)).ToArray();

            var result = new StringBuilder(mask.Length);
            var next = 0;
            foreach (var m in mask)
            {
                if (next >= typed.Length)
                {
                    break;
                }

                if (m == placeholder)
                {
                    result.Append(typed[next++]);
                }
                else
                {
                    result.Append(m);
                }
            }

            return result.ToString();
        }
    }
}
