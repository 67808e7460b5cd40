/*
 * Backs the account recovery settings page with two navigation commands: one pushes the
 * HsidProfileViewModel page and the other pushes DeleteAccountViewModel. Both commands are built
 * in the constructor.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Services;
using System.Threading.Tasks;

namespace EvroRa.ViewModel.Settings
{
    public class AccountRecoveryPageViewModel : AppViewModel
    {
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.AccountRecovery;

        public RelayCommand OpenAccountRecoveryCommand { get; private set; }

        private async Task OpenAccountRecovery()
        {
            // CanRun is cleared while the push is awaited and set again once it completes, so the
            // command reports itself unavailable during navigation.
            OpenAccountRecoveryCommand.CanRun = false;
            await Navigation.PushAsync<HsidProfileViewModel>();
            OpenAccountRecoveryCommand.CanRun = true;
        }

        public RelayCommand DeleteAccountCommand { get; private set; }

        public AccountRecoveryPageViewModel(IAccountService accountService)
        {
            _accountService = accountService;
            OpenAccountRecoveryCommand = new RelayCommand(async () => await OpenAccountRecovery());
            DeleteAccountCommand = new RelayCommand(async () => await Navigation.PushAsync<DeleteAccountViewModel>());
        }
    }
}
