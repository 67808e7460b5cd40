using EvroRa.Analytics;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Settings
{
    /// <summary>
    /// Shows the account deletion web page (AppConfig.DeleteAcountUrl) in the page's web view.
    /// </summary>
    public class DeleteAccountViewModel : AppViewModel
    {
        private string _url;

        protected override PageName PageName => PageName.DeleteAccount;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public override async Task Init()
        {
            await base.Init();
            // Url is set on the main thread because the property change it raises reaches the
            // bound web view.
            Device.BeginInvokeOnMainThread(() =>
            {
                Url = AppConfig.DeleteAcountUrl;
            });
        }
    }
}
