/*
 * Lets the user open tax statements and account statements outside the app through the
 * Xamarin.Essentials Launcher. The constructor captures the current user's session ID and the
 * selected employer's employee ID once. Each command builds an encrypted URL from a fixed page key
 * plus those two IDs and passes it to TryOpenAsync.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Helpers;
using EvroRa.Services;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Settings
{
    public class DocumentCenterViewModel : AppViewModel
    {
        private readonly string _sessionId;
        private readonly string _employeeId;

        protected override PageName PageName => PageName.DocumentCenter;

        public RelayCommand GotToTaxStatements { get; }

        public RelayCommand GotToAccountStatements { get;  }

        public DocumentCenterViewModel(IAccountService accountService)
        {
            // These values are read only at construction, so a later session or employer change
            // does not reach URLs built by this instance.
            _sessionId = accountService.CurrentUser.SessionID;
            _employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID;

            GotToTaxStatements = new RelayCommand(async()=> await OnGotToTaxStatements());
            GotToAccountStatements = new RelayCommand(async () => await OnGotToAccountStatements());
        }

        private async Task OnGotToAccountStatements()
        {
            var url = EncryptUtils.BuildEncryptedUrl("nbtstatements", _employeeId, _sessionId);
            await Launcher.TryOpenAsync(url);
        }

        private async Task OnGotToTaxStatements()
        {
            var url = EncryptUtils.BuildEncryptedUrl("dcnbttaxcenter", _employeeId, _sessionId);
            await Launcher.TryOpenAsync(url);
        }
    }
}
