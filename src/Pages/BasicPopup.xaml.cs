/*
 * Shows a popup with a title, a message and one confirm button. The constructors only store the
 * text, and OnParentSet copies it onto the controls once the page is attached. The button pops the
 * top popup and then reports true to an optional callback, while Close pops without calling back.
 */
using System;
using EvroRa.Enums;
using EvroRa.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class BasicPopup : PopupPage
    {
        private readonly Action<bool> _callback;
        private string _title;
        private string _message;

        /// <summary>
        /// All constructors keep this default except the three-string one.
        /// </summary>
        private string _buttonText = Strings.Ok;


        /// <summary>
        /// Two-argument calls bind here rather than to the callback constructor, because C# prefers
        /// an overload that needs no default argument.
        /// </summary>
        public BasicPopup(string title, string message)
        {
            _title = title;
            _message = message;
            InitializeComponent();
        }
        public BasicPopup(string title, string message, string buttonText)
        {
            _title = title;
            _message = message;
            _buttonText = buttonText;
            InitializeComponent();
        }
        public BasicPopup(string message, PopupType type)
        {
            // Any other PopupType falls through to the warning title.
            switch(type)
            {
                case PopupType.Succcess:
                    _title = Strings.Success;
                    break;
                case PopupType.Error:
                    _title = Strings.Error;
                    break;
                default:
                    _title = Strings.Warning;
                    break;
            }
            _message = message;
            InitializeComponent();
        }
        public BasicPopup(string title, string message, Action<bool> callback = null)
        {
            // Only this constructor sets the callback.
            _callback = callback;
            _title = title;
            _message= message;
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            titleLabel.Text = _title;
            messageLabel.Text = _message;
            confirmButton.Text = _buttonText;
            base.OnParentSet();
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            // The pop is awaited first, so the callback runs after the popup has left the stack.
            await PopupNavigation.Instance.PopAsync();
            _callback?.Invoke(true);
        }

        public void Close()
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
