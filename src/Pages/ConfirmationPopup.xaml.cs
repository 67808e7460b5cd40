/*
 * Shows a modal confirmation popup with a title, a message and two buttons. The constructor stores
 * the texts and an optional callback, and OnParentSet copies them into the named controls when the
 * page is attached. Either button closes the popup and then reports true or false to the callback.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using EvroRa.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPopup : PopupPage
    {
        private readonly Action<bool> _callback;

        private string _title;
        private string _message;
        /// <summary>
        /// The constructor always overwrites these defaults, even with null arguments.
        /// </summary>
        private string _okButtonText = Strings.Ok;
        private string _cancelButtonText = Strings.Cancel;

        public ConfirmationPopup(string title, string message, string okButtonText, string cancelButtonText, Action<bool> callback = null)
        {
            _title = title;
            _message = message;
            _okButtonText = okButtonText;
            _cancelButtonText = cancelButtonText;
            // A null callback means the button choice is simply not reported.
            _callback = callback;

            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            titleLabel.Text = _title;
            messageLabel.Text = _message;
            confirmButton.Text = _okButtonText;
            cancelButton.Text = _cancelButtonText;

            base.OnParentSet();
        }

        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            // The pop is awaited first, so the callback runs only after the popup has closed.
            await PopupNavigation.Instance.PopAsync(true);
            _callback?.Invoke(true);
        }

        public async Task Close()
        {
            // Closes the popup without invoking the callback.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void cancelButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            _callback?.Invoke(false);
        }
    }
}
