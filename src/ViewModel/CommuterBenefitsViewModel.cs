using EvroRa.Analytics;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Shows the member's commuter benefits site in the page's web view, through the sign-on link
    /// fetched at sign-in (IAccountService.CommuterBenefitsLink).
    /// </summary>
    public class CommuterBenefitsViewModel : AppViewModel
    {
        private string _url;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.CommuterBenefits;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public CommuterBenefitsViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public override async Task Init()
        {
            await base.Init();
            // Url is set on the main thread because the property change it raises reaches the
            // bound web view. Settings offers this page only when the link is not null.
            Device.BeginInvokeOnMainThread(() =>
            {
                Url = _accountService.CommuterBenefitsLink;
            });
        }
    }
}
