using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Shows the member's investment center, an employer web page, in the page's web view.
    /// </summary>
    public class InvestmentCenterViewModel : AppViewModel
    {
        private string _url;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.InvestmentCenter;

        public string URL
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public InvestmentCenterViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public override async Task Init()
        {
            await base.Init();
            // URL is set on the main thread because the property change it raises reaches the
            // bound web view. The address carries the signed-in member's session and employee ids.
            Device.BeginInvokeOnMainThread(() =>
            {
                URL = EncryptUtils.BuildEncryptedUrl("investmentcenter",
                    _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    _accountService.CurrentUser.SessionID);
            });
        }
    }
}
