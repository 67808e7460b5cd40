/*
 * Shows a red banner with a centred, word-wrapped message and animates it in whenever the bindable
 * Shown property becomes true. Setting Message copies the text straight into the inner label. A
 * change to Shown queues ToggleShown on the main thread, which either hides the grid or fades it
 * in and bounces the label. The constructor also queues one ToggleShown, so with Shown at its
 * default false the banner starts hidden.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace EvroRa.Controls
{
    public class CustomAlert : Grid
    {
        /// <summary>
        /// With a OneWay default binding the view only reads Shown from its source, and
        /// OnPropertyChanged reacts to each change.
        /// </summary>
        public static readonly BindableProperty ShownProperty =
            BindableProperty.Create("Shown", typeof(bool), typeof(CustomAlert), false, BindingMode.OneWay);

        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create("Message", typeof(string), typeof(CustomAlert), string.Empty, BindingMode.OneWay);

        private ExtendedLabel _label;

        public bool Shown
        {
            get => (bool)GetValue(ShownProperty);
            set => SetValue(ShownProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public CustomAlert()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(10);
            BackgroundColor = Color.FromHex("#DE304E");

            _label = new ExtendedLabel
            {
                Text = string.Empty,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };

            AutomationProperties.SetIsInAccessibleTree(_label, true);

            Children.Add(_label);

            // Touches pass through the banner to whatever lies beneath it.
            InputTransparent = true;

            // Applies the initial Shown value, so with the default false the grid stays hidden
            // until Shown is set.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ToggleShown();
            });
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Shown):
                    // The toggle is queued, not awaited, so this override returns before any
                    // animation starts.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ToggleShown();
                    });
                    break;

                case nameof(Message):
                    SetAlertMessage();
                    break;
            }
        }

        protected void SetAlertMessage()
        {
            _label.Text = Message;
        }

        protected async Task ToggleShown()
        {
            if (Shown)
            {
                // Opacity is set to 0.1 before the fade so the banner does not appear at full
                // opacity the moment it becomes visible.
                IsVisible = true;
                Opacity = 0.1;
                await this.FadeTo(0.1, 1, Easing.SinIn);
                // Discarding the task lets the label slide down 4 units over 400 ms while the 500
                // ms fade-in runs alongside it.
                _ = _label.TranslateTo(0, 4, 400, Easing.CubicOut);
                await this.FadeTo(1, 500, Easing.SinIn);
                // These eight 50 ms steps (400 ms in all) bounce the label between 0 and 4 twice.
                // The Linear moves to 0 act as pauses, and the label ends at rest at 0.
                await _label.TranslateTo(0, 0, 50, Easing.CubicIn);
                await _label.TranslateTo(0, 0, 50, Easing.Linear);
                await _label.TranslateTo(0, 4, 50, Easing.CubicOut);
                await _label.TranslateTo(0, 0, 50, Easing.CubicIn);
                await _label.TranslateTo(0, 0, 50, Easing.Linear);
                await _label.TranslateTo(0, 4, 50, Easing.CubicOut);
                await _label.TranslateTo(0, 0, 50, Easing.CubicIn);
                await _label.TranslateTo(0, 0, 50, Easing.Linear);
            }
            else
            {
                // Hiding happens at once with no fade, and Opacity is set again on the next show.
                IsVisible = false;
            }
        }
    }
}
