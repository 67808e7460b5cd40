/*
 * Shows a popup with a title, a message and two buttons, and reports which button closed it. The
 * texts are stored at construction and copied onto the labels once the page gets a parent. Each
 * button pops the top popup first, then passes true for OK or false for Cancel to the optional
 * callback.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoOptionsPopUp : PopupPage
    {
        /// <summary>
        /// Optional; when null, either button only closes the popup.
        /// </summary>
        private readonly Func<bool, Task> _callback;
        private string _title;
        private string _message;
        private string _okButtonText;
        private string _cancelButtonText;

        public TwoOptionsPopUp(string title, string message, string okButtonText, string cancelButtonText, Func<bool, Task> callback = null)
        {
            _callback = callback;
            _title = title;
            _message = message;
            _okButtonText = okButtonText;
            _cancelButtonText = cancelButtonText;
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            titleLabel.Text = _title;
            messageLabel.Text = _message;
            okButton.Text = _okButtonText;
            cancelButton.Text = _cancelButtonText;
            base.OnParentSet();
        }

        async void OkButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // The pop is awaited before the callback runs, so the callback starts only after this
            // popup has been removed.
            await PopupNavigation.Instance.PopAsync();
            _callback?.Invoke(true);
        }

        async void CancelButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _callback?.Invoke(false);
        }
    }
}
