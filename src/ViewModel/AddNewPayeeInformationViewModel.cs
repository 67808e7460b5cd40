using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Services;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Adds a payee (a provider the member pays) with its mailing address; the payee the server
    /// keeps goes back to the payee list on the "addNewPayee" message.
    /// </summary>
    public class AddNewPayeeInformationViewModel : PayeeFormViewModel
    {
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.AddPayee;

        public RelayCommand SaveCommand { get; private set; }

        public AddNewPayeeInformationViewModel(IClaimService claimService, IAccountService accountService)
        {
            _claimService = claimService;
            _accountService = accountService;

            SaveCommand = new RelayCommand(async () => await Save());
        }

        private async Task Save()
        {
            SaveCommand.CanRun = false;

            var error = GetModelError(Strings.PayeeNameRequiredMessage);
            if (error != null)
            {
                await DisplayAlert(Strings.Error, error, Strings.Ok);
            }
            else
            {
                ShowMainLoader = true;

                var addNewPayeeCommand = FillPayee(new AddNewPayeeCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID
                });

                var payee = await _claimService.AddPayee(addNewPayeeCommand);
                if (await HandleResponseAsync(payee))
                {
                    // PayeeListViewModel adds it to the prefill payees and lists it.
                    MessagingCenter.Send<AppViewModel, PayeeDTO>(this, "addNewPayee", payee);
                    await Navigation.PopAsync();
                }
            }

            SaveCommand.CanRun = true;
        }
    }
}
