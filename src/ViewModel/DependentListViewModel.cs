using System.Collections.Generic;
using System.Linq;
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
    /// The member's dependents, from the claim prefill's ServiceFors. Three uses: the dependents
    /// screen of Settings (a tap opens the dependent), choosing who a claim is for (a tap returns
    /// the person on "selectedItem", the member included), and choosing a dependent to add as a
    /// payment cardholder (those who already hold a card are left out).
    /// </summary>
    public class DependentListViewModel : InteractiveListViewModel<DependentDTO, DependentViewModel>
    {
        private readonly IClaimService _claimService;
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        private readonly bool _viewToPresent;
        private readonly FilterPaymentCardHoldersDTO _paymentholders;
        private readonly ServiceTypeDTO _serviceType;

        #region Analytics
        protected override PageName PageName => PageName.Dependents;
        #endregion

        /// <summary>
        /// Shows the add bar: dependents may be changed, and the list is not the cardholder
        /// choice.
        /// </summary>
        public bool CanEdit { get; }

        #region Ctor
        /// <param name="showDetail">A tap opens the dependent's page instead of returning it.</param>
        /// <param name="viewToPresent">The list is a choice of who a claim is for, so the member is listed too.</param>
        /// <param name="addHolderEnabled">A tap adds the dependent as a payment cardholder (with paymentholders).</param>
        /// <param name="paymentholders">The current cardholders; given when choosing a new cardholder.</param>
        /// <param name="serviceType">The claim's service type; one that allows no dependent claims lists only the member.</param>
        public DependentListViewModel(IClaimService claimService, IAccountService accountService, IPaymentcardService paymentcardService,
            bool showDetail, bool viewToPresent, bool addHolderEnabled,
            FilterPaymentCardHoldersDTO paymentholders = null, ServiceTypeDTO serviceType = null)
            : base(showDetail)
        {
            _claimService = claimService;
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            _viewToPresent = viewToPresent;
            _paymentholders = paymentholders;
            _serviceType = serviceType;

            CanEdit = _paymentholders == null && _accountService.EmployerSettings?.DisableDependentUpdates == false;
            EmptyListMessage = Strings.EmptyResults;

            if (_paymentholders != null)
            {
                // Choosing a cardholder adds the card here instead of handing the choice back; it
                // can only run when adding cardholders is allowed.
                ListItemSelectedCommand = new RelayCommand<DependentDTO>(async arg => await AddCardholder(arg), addHolderEnabled);
            }

            // DependentViewModel sends the dependent as the server answered it.
            MessagingCenter.Subscribe<AppViewModel, DependentDTO>(this, "addDependent", (_, arg) =>
            {
                // The prefill list is shared, so a dependent is added to it only once.
                if (ServiceFors != null && arg != null && ServiceFors.All(d => d.Id != arg.Id))
                {
                    ServiceFors.Add(arg);
                }
                LoadList();
            });
            MessagingCenter.Subscribe<AppViewModel, DependentDTO>(this, "editDependent", (_, arg) =>
            {
                var index = ServiceFors?.FindIndex(d => d.Id == arg?.Id) ?? -1;
                if (index >= 0)
                {
                    ServiceFors[index] = arg;
                }
                LoadList();
            });
            MessagingCenter.Subscribe<AppViewModel, DependentDTO>(this, "deleteDependent", (_, arg) =>
            {
                ServiceFors?.RemoveAll(d => d.Id == arg?.Id);
                LoadList();
            });

            LoadList();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The people of the claim prefill, which the dashboard loads; null until it has.
        /// </summary>
        private List<DependentDTO> ServiceFors => _claimService.ClaimPrefillData?.ServiceFors;

        /// <summary>
        /// Lists the member first, then the dependents by name.
        /// </summary>
        private void LoadList()
        {
            IEnumerable<DependentDTO> people = ServiceFors ?? new List<DependentDTO>();

            // Only a claim's "who is it for" lists the member; there a service type without
            // dependent claims lists nobody else.
            if (!_viewToPresent)
            {
                people = people.Where(p => !p.IsPrimary);
            }
            else if (_serviceType != null && !_serviceType.AllowsDependentClaim)
            {
                people = people.Where(p => p.IsPrimary);
            }

            if (_paymentholders?.Members != null)
            {
                people = people.Where(p => _paymentholders.Members.All(m => m.Id != p.Id));
            }

            List = people.OrderBy(p => !p.IsPrimary).ThenBy(p => p.Name).ToObservableCollection();
        }

        /// <summary>
        /// Orders a payment card for the dependent, tells the member the server's answer and, when
        /// the card was ordered, goes back to the cardholders.
        /// </summary>
        private async Task AddCardholder(DependentDTO dependent)
        {
            ListItemSelectedCommand.CanRun = false;
            ShowMainLoader = true;

            var command = new AddPaymentCardHolderCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                DependentId = dependent.Id
            };
            var response = await _paymentcardService.AddCardholder(command);
            ShowMainLoader = false;

            if (await HandleServiceResponseAsync(response?.Status, response == null ? Strings.ServiceError : response.Error))
            {
                var added = response.Response?.ActionResult == true;
                await DisplayAlert(added ? Strings.Success : Strings.Error, response.Response?.ActionMessage ?? string.Empty, Strings.Ok);
                if (added)
                {
                    await Navigation.PopAsync();
                }
            }

            ListItemSelectedCommand.CanRun = true;
        }

        /// <summary>
        /// On page pop.
        /// </summary>
        /// <param name="modal"> modal. </param>
        public override void OnPop(bool modal)
        {
            // The same sender and argument types as the Subscribe calls, or the handlers stay
            // registered.
            MessagingCenter.Unsubscribe<AppViewModel, DependentDTO>(this, "addDependent");
            MessagingCenter.Unsubscribe<AppViewModel, DependentDTO>(this, "editDependent");
            MessagingCenter.Unsubscribe<AppViewModel, DependentDTO>(this, "deleteDependent");
            base.OnPop(modal);
        }
        #endregion
    }
}
