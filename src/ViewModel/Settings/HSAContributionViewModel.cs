using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Settings
{
    /// <summary>
    /// Shows the member's HSA contribution page, an employer web page, in the page's web view.
    /// </summary>
    public class HSAContributionViewModel : AppViewModel
    {
        private string _url;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.HSAContributions;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public HSAContributionViewModel(IAccountService accountService)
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
                Url = EncryptUtils.BuildEncryptedUrl("hsacontribution",
                    _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    _accountService.CurrentUser.SessionID);
            });
        }
    }
}
