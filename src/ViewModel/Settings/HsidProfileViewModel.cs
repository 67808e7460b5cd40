/*
 * Builds the profile page URL: after base initialization, Init appends the current user's session
 * ID to the configured profile URL and sets Url on the main thread.
 */
using EvroRa.Analytics;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Settings
{
    public class HsidProfileViewModel : AppViewModel
    {
        private string _url;
        private IAccountService _accountService;

        protected override PageName PageName => PageName.MyProfile;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public HsidProfileViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public override async Task Init()
        {
            await base.Init();
            Device.BeginInvokeOnMainThread(()=>
            {
                // With no current user the null-conditional yields null, and the concatenation
                // leaves only the base URL.
                Url = AppConfig.HsidProfileUrl + _accountService.CurrentUser?.SessionID;
            });
        }
    }
}
