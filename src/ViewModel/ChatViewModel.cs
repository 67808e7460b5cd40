using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Shows the support chat, an employer web page, in the page's web view.
    /// </summary>
    public class ChatViewModel : AppViewModel
    {
        private string _url;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.Chat;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public ChatViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public override async Task Init()
        {
            await base.Init();
            // Url is set on the main thread because the property change it raises reaches the
            // bound web view. The address carries the signed-in member's session and employee ids.
            Device.BeginInvokeOnMainThread(() =>
            {
                Url = EncryptUtils.BuildEncryptedUrl("chat",
                    _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    _accountService.CurrentUser.SessionID);
            });
        }
    }
}
