/*
 * Lets the user split payment of an already-known claim across several eligible accounts and
 * submit it as one multi-pay request. Claim figures come from the claim service's ClaimDetails,
 * which must be filled before construction. The eligible account rows are shown from that same
 * collection, and their per-row amounts are summed into AmountToPay whenever a "RefreshTotalPaid"
 * message arrives. On submit, the request is built first, which also sets TotalPaid; then the
 * total is checked against the unpaid amount, an optional confirmation is shown, and the claim
 * service is called. Three MessagingCenter subscriptions live from construction until OnPop
 * removes them.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.ViewModel.Shared;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Pay Accounts Claim View Model (Unifier)
    /// </summary>
    public class PayAccountsClaimViewModel : AppViewModel
    {
        #region Fields
        private string _eligibleAccountAmount;

        private string _decodedClaimId;
        private string _amountDue;
        private string _amountToPay;
        private string _paidAmount;
        /// <summary>
        /// Holds the claim's own EligibleAccounts collection when it has any, so changes to a row's
        /// AmountToPayRow are seen through both this property and ClaimDetails.
        /// </summary>
        private ObservableCollection<EligibleAccounts> _eligibleAccountsList;
        /// <summary>
        /// Written only by PopulateClaimInformationRequest; the RefreshTotalPaid handler updates
        /// the AmountToPay text and leaves this value alone.
        /// </summary>
        private double _totalPaid;

        /// <summary>
        /// Indicates if the payment is for self a reinbursement. Otherwise, the payment is made to a provider
        /// </summary>
        private readonly bool _isPaySelf;

        /// <summary>
        /// Claim service
        /// </summary>
        private readonly IClaimService _claimService;

        /// <summary>
        /// Account service
        /// </summary>
        private readonly IAccountService _accountService;
        #endregion

        #region Analytics
        protected override PageName PageName => PageName.PayAccountsClaim;
        #endregion

        #region Properties

        public string EligibleAccountAmount
        {
            get => _eligibleAccountAmount;
            set => SetProperty(ref _eligibleAccountAmount, value);
        }

        public string DecodedClaimId { get => _decodedClaimId; set => SetProperty(ref _decodedClaimId, value); }
        /// <summary>
        /// Unpaid amount as text with a leading "$", set once in SetUpFields and also appended to
        /// the over-limit validation message.
        /// </summary>
        public string AmountDue { get => _amountDue; set => SetProperty(ref _amountDue, value); }
        /// <summary>
        /// Running total of the row amounts as display text, reset to "$0.00" and rebuilt by the
        /// RefreshTotalPaid handler.
        /// </summary>
        public string AmountToPay { get => _amountToPay; set => SetProperty(ref _amountToPay, value); }
        public string PaidAmount { get => _paidAmount; set => SetProperty(ref _paidAmount, value); }
        public ObservableCollection<EligibleAccounts> EligibleAccountsList
        {
            get => _eligibleAccountsList;
            set => SetProperty(ref _eligibleAccountsList, value);
        }
        public double TotalPaid { get => _totalPaid; set => SetProperty(ref _totalPaid, value); }
        #endregion
        #region Commands

        /// <summary>
        ///  Submit Command. Perform submit call
        /// </summary>
        public RelayCommand SubmitCommand { get; private set; }
        #endregion

        #region Command Functions

        /// <summary>
        /// Submit Command. Perform submit call
        /// </summary>
        private async Task Submit()
        {
            // The command stays disabled and the loader stays shown while the whole submit flow
            // runs, including any alerts it awaits, so repeated taps cannot start a second
            // submission.
            SubmitCommand.CanRun = false;
            ShowMainLoader = true;

            AnalyticsHelper.Track(UserTapped.SubmitPayAccounts, PageName);
            await SubmitMultiPay();
            ShowMainLoader = false;
            SubmitCommand.CanRun = true;
        }
        #endregion

        #region Ctor
        public PayAccountsClaimViewModel(IClaimService claimService, IAccountService accountService, bool isPaySelf)
        {
            _claimService = claimService;
            _accountService = accountService;
            _isPaySelf = isPaySelf;
            // Both setup calls read _claimService.ClaimDetails, so the claim must already be
            // loaded in the service when this view model is built.
            SetUpFields();
            SetUpListEligibleAccounts();
            SubmitCommand = new RelayCommand(async () => await Submit(), true);

            // Recomputes the AmountToPay text from every row that has an AmountToPayRow. The
            // total's digits, with the decimal point removed, are re-split so the last two are
            // cents; e.g. rows "$12.50" and "$3.25" give 15.75, digits "1575", text "15.75" and
            // then "$15.75". A null source argument means the message is handled whatever its
            // sender.
            MessagingCenter.Subscribe<object>(this, "RefreshTotalPaid", (arg1) =>
            {
                // Starting from "$0.00" makes temp "0.00", so the sum begins at zero.
                AmountToPay = "$0.00";

                var temp = AmountToPay.Replace("$", "");
                var totalPaidAmount = decimal.Parse(temp);

                foreach (EligibleAccounts eligibleAccount in EligibleAccountsList)
                {
                    if (!string.IsNullOrEmpty(eligibleAccount.AmountToPayRow))
                    {
                        totalPaidAmount += decimal.Parse(eligibleAccount.AmountToPayRow.Replace("$", ""));
                    }
                }

                // decimal keeps the scale of its inputs, so two-decimal row strings give a total
                // such as 15.75, whose text loses its point here.
                var totalPaidString = totalPaidAmount.ToString().Replace(".", "");

                // One or two digits are read as cents: "7" becomes 0.07 and "42" becomes 0.42,
                // shown as "$0.07" and "$0.42".
                if (totalPaidString.Length <= 2)
                {
                    AmountToPay = string.Format("{0:$#,##0.00;}", decimal.Parse(totalPaidString.Length == 1 ? "0.0" + totalPaidString : "0." + totalPaidString));
                    return;
                }

                // On Android, a digit string longer than seven, i.e. a total of 100,000.00 or
                // more, sets AmountToPay to temp, which is "0.00" without the dollar sign.
                if (Device.RuntimePlatform == Device.Android && totalPaidString.Length > 7)
                {
                    AmountToPay = temp;
                    return;
                }

                // The format adds the dollar sign and thousands separators; e.g. digits "123450"
                // become "1234.50" and then "$1,234.50".
                totalPaidString = totalPaidString.Insert(totalPaidString.Length - 2, ".");
                AmountToPay = string.Format("{0:$#,##0.00;}", decimal.Parse(totalPaidString));

            }, null);

            // Pushes the banking page when this message arrives and tracks the bank-accounts page
            // against this page's name.
            MessagingCenter.Subscribe<object>(this, "OpenBankingScreen", async (obj) =>
            {
                await Navigation.PushAsync<BankingViewModel>();
                AnalyticsHelper.Track(PageName.BankAccounts, PageName);
            }, null);

            // Asks for confirmation first; on OK the current PBA is fetched and then deactivated
            // while the loader is shown. If fetching fails, DeactivatePBA receives null and does
            // nothing.
            MessagingCenter.Subscribe<object>(this, "DeactivatePBA", async (obj) =>
            {
                var result = await DisplayAlert(Strings.DeactivatePBA, Strings.DeactivatePBAQuestion, Strings.Ok, Strings.Cancel, new CancellationTokenSource());
                if (result)
                {
                    ShowMainLoader = true;
                    var pba = await GetPBA();
                    await DeactivatePBA(pba);
                    ShowMainLoader = false;
                }
            }, null);
        }

        private void SetUpListEligibleAccounts()
        {
            // When the claim has no eligible accounts, the list is set to an empty collection, so
            // code that walks EligibleAccountsList always has a list.
            if (_claimService.ClaimDetails.EligibleAccounts.Any())
            {
                // Assigns the claim's collection itself, not a copy, so the list and
                // ClaimDetails.EligibleAccounts stay the same object.
                EligibleAccountsList = _claimService.ClaimDetails.EligibleAccounts;
            }
            else
            {
                EligibleAccountsList = new ObservableCollection<EligibleAccounts>();
            }
        }

        /// <summary>
        /// Sends a deactivation request built from pba, where each bank field takes the Dd value
        /// when it is non-empty and the Pba value otherwise, so both field sets carry the same
        /// data. On success it asks the claims list to reload with this claim's ChargeId, shows a
        /// confirmation and rebuilds the eligible list from ClaimDetails. The returned value is
        /// null on every path.
        /// </summary>
        private async Task<PBADTO> DeactivatePBA(PBADTO pba)
        {
            if (pba != null)
            {
                var pbaEnriched = new PBADTO()
                {
                    PbaBankName = string.IsNullOrEmpty(pba.DdBankName) ? pba.PbaBankName : pba.DdBankName,
                    PbaAccountType = string.IsNullOrEmpty(pba.DdAccountType) ? pba.PbaAccountType : pba.DdAccountType,
                    PbaAccountNumber = string.IsNullOrEmpty(pba.DdAccountNumber) ? pba.PbaAccountNumber : pba.DdAccountNumber,
                    PbaRoutingNumber = string.IsNullOrEmpty(pba.DdRoutingNumber) ? pba.PbaRoutingNumber : pba.DdRoutingNumber,
                    PbaAccountStatus = pba.PbaAccountStatus,
                    DdBankName = string.IsNullOrEmpty(pba.DdBankName) ? pba.PbaBankName : pba.DdBankName,
                    DdAccountType = string.IsNullOrEmpty(pba.DdAccountType) ? pba.PbaAccountType : pba.DdAccountType,
                    DdAccountNumber = string.IsNullOrEmpty(pba.DdAccountNumber) ? pba.PbaAccountNumber : pba.DdAccountNumber,
                    DdRoutingNumber = string.IsNullOrEmpty(pba.DdRoutingNumber) ? pba.PbaRoutingNumber : pba.DdRoutingNumber,
                    RibMethod = pba.RibMethod,
                    AccountPurpose = pba.AccountPurpose
                };
                var response = await _accountService.DeactivatePBA(new PbaCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    pbaData = pbaEnriched
                });
                var handleResponse = await HandleResponseAsync(response);
                if (handleResponse)
                {
                    // The tuple carries this claim's ChargeId, whereas SubmitMultiPay sends the
                    // same message with an empty string.
                    MessagingCenter.Send<object, Tuple<string, bool>>(this, "reloadClaimsList", new Tuple<string, bool>(_claimService.ClaimDetails.ChargeId, false));
                    await DisplayAlert(null, Strings.BankingDeactivated, Strings.Ok, new CancellationTokenSource());
                    SetUpListEligibleAccounts();
                }
            }
            return null;
        }

        /// <summary>
        /// Fetches the user's PBA for the selected employer and session; the response is returned
        /// only when HandleResponseAsync accepts it, and null otherwise.
        /// </summary>
        private async Task<PBADTO> GetPBA()
        {
            var response = await _accountService.ViewPBA(new BaseCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            });
            var handleResponse = await HandleResponseAsync(response);
            if (handleResponse)
            {
                return response;
            }
            return null;
        }

        /// <summary>
        /// Removes the three subscriptions made in the constructor; the message names must match
        /// those exactly, or the handlers stay registered.
        /// </summary>
        public override void OnPop(bool modal)
        {
            base.OnPop(modal);
            MessagingCenter.Unsubscribe<object>(this, "RefreshTotalPaid");
            MessagingCenter.Unsubscribe<object>(this, "OpenBankingScreen");
            MessagingCenter.Unsubscribe<object>(this, "DeactivatePBA");
        }
        #endregion
        #region Methods

        /// <summary>
        /// Set up start fields
        /// </summary>
        private void SetUpFields()
        {
            DecodedClaimId = $"#{_claimService.ClaimDetails.ClaimIdDecoded}";
            // A missing PaidAmount counts as "$0.00", for which CalculateUnpaidAmount returns the
            // full claim amount; the result gets a leading "$".
            AmountDue = $"${CalculateUnpaidAmount(_claimService.ClaimDetails.ClaimAmount, _claimService.ClaimDetails.PaidAmount ?? "$0.00")}";
            AmountToPay = $"$0.00";
        }

        /// <summary>
        /// Strips "$" from both texts and compares them as strings before any parsing: a paid text
        /// of exactly "0.00" returns the claim text unchanged, and equal texts return "0.00".
        /// Otherwise both are parsed, an unreadable value counts as 0, and the double difference is
        /// returned in its shortest form; e.g. "$100.00" and "$40.50" give "59.5".
        /// </summary>
        private string CalculateUnpaidAmount(string claimAmount, string paidAmount)
        {
            claimAmount = claimAmount.Replace("$", string.Empty);
            paidAmount = paidAmount.Replace("$", string.Empty);

            if (paidAmount.Equals("0.00"))
            {
                return claimAmount;
            }
            else if (claimAmount.Equals(paidAmount))
            {
                return "0.00";
            }
            else
            {
                double claimDoubleAmount;
                double.TryParse(claimAmount, out claimDoubleAmount);

                double paidDoubleAmount;
                double.TryParse(paidAmount, out paidDoubleAmount);

                return (claimDoubleAmount - paidDoubleAmount).ToString();
            }
        }

        /// <summary>
        /// Relies on TotalPaid, which PopulateClaimInformationRequest must compute first. Both
        /// sides are rounded to cents before comparing; e.g. a claim of "$1,200.00" with "$200.00"
        /// already paid and TotalPaid 1000.004 passes as 1000.00 against 1000.00. A total over the
        /// limit, or of zero or less, shows an error and returns false.
        /// </summary>
        private async Task<bool> MultipayValidation()
        {
            // The limit is the claim amount less the amount already paid, both read with en-US
            // rules after removing "$" and ",". An unreadable paid amount counts as 0.
            var claimAmount = Convert.ToDouble(_claimService.ClaimDetails.ClaimAmount.Replace("$", "").Replace(",", ""), new CultureInfo("en-US"));
            double.TryParse((_claimService.ClaimDetails.PaidAmount ?? "0").Replace("$", "").Replace(",", ""), NumberStyles.Any, new CultureInfo("en-US"), out var alreadyPaid);
            if (Math.Round(TotalPaid, 2) > Math.Round(claimAmount - alreadyPaid, 2))
            {
                await DisplayAlert(Strings.ValidationError, Strings.AmountLessEqual + AmountDue, Strings.Ok, new CancellationTokenSource());
                return false;
            }
            if (TotalPaid <= 0)
            {
                await DisplayAlert(Strings.ValidationError, Strings.AmountHealthAccount, Strings.Ok, new CancellationTokenSource());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks only at accounts whose name contains neither "pba" nor "hsa", ignoring case.
        /// Returns true when at least one such account is in the request and none of them has a
        /// positive paid amount; the first one with a positive amount ends the loop with false.
        /// With only PBA or HSA accounts the result is false.
        /// </summary>
        private bool AccountsValidation(ClaimInformationCommand infoToPass)
        {
            var isUsingClosedAccount = false;
            foreach (var item in infoToPass.claimInformation.EligibleAccounts)
            {
                var hasPBA = item.SavingsAccountName.ToLower().Contains("pba");
                var hasHSA = item.SavingsAccountName.ToLower().Contains("hsa");
                if (!hasPBA && !hasHSA)
                {
                    var amount = Convert.ToDouble(item.PaidAmount.Replace("$", "").Replace(",", ""), new CultureInfo("en-US"));
                    if (amount > 0)
                    {
                        isUsingClosedAccount = false;
                        break;
                    }
                    isUsingClosedAccount = true;
                }
            }
            return isUsingClosedAccount;
        }

        /// <summary>
        /// Builds the request before validating, because that step sets TotalPaid, which
        /// MultipayValidation checks. When AccountsValidation returns true, the user must choose
        /// Continue to submit; EditPayment returns without sending a request and leaves the page
        /// open.
        /// </summary>
        private async Task SubmitMultiPay()
        {
            ClaimInformationCommand claimInformationRequest = PopulateClaimInformationRequest();
            var validation = await MultipayValidation();
            if (validation)
            {
                ClaimInformationDTO claimInformation;
                if (AccountsValidation(claimInformationRequest))
                {
                    var errorMessage = Strings.EligibleExpense;
                    var resultDisplayAlert = await DisplayAlert(Strings.Information, errorMessage, Strings.Continue, Strings.EditPayment, new CancellationTokenSource());
                    if (resultDisplayAlert)
                    {
                        claimInformation = await _claimService.ClaimSubmitMultipay(claimInformationRequest);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    claimInformation = await _claimService.ClaimSubmitMultipay(claimInformationRequest);
                }

                // A null result and a result rejected by HandleResponseAsync both take the same
                // error path.
                if (claimInformation != null && await HandleResponseAsync(claimInformation))
                {
                    MessagingCenter.Send<object, Tuple<string, bool>>(this, "reloadClaimsList", new Tuple<string, bool>(string.Empty, false));
                    await DisplayAlert(Strings.Success, Strings.PaymentSubmittedSuccessfully, Strings.Ok, new CancellationTokenSource());
                    // Removes the page beneath this one and then pops this one, so the user lands
                    // two pages back; the stack must hold at least two pages here.
                    Navigation.Remove(Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                    await Navigation.PopAsync();
                }
                else
                {
                    ShowMainLoader = false;
                    await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                    // After an error the dashboard is pushed first and this page is then removed,
                    // so it does not stay beneath the dashboard.
                    await Navigation.PushAsync<DashboardViewModel>(new BaseTransfer<PageName>(PageName));
                    Navigation.Remove(this);
                }
            }

        }

        /// <summary>
        /// Copies each row that has an AmountToPayRow into a new request item and adds its amount
        /// to TotalPaid, after stripping "$" and "," and reading an empty result as 0. When paying
        /// self, rows whose name contains "PBA" (case-sensitive) still count toward the total but
        /// are left out of the item list.
        /// </summary>
        private ClaimInformationCommand PopulateClaimInformationRequest()
        {
            DateTime claimDate;

            // ParseExact throws FormatException unless DateOfService is in MM/dd/yyyy form.
            claimDate = DateTime.ParseExact(_claimService.ClaimDetails.DateOfService, "MM/dd/yyyy", CultureInfo.InvariantCulture);

            ClaimInformationCommand claimCommand = new ClaimInformationCommand
            {
                claimInformation = new ClaimInformationDTO()
            };
            claimCommand.employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID;

            claimCommand.sessionId = _accountService.CurrentUser.SessionID;
            claimCommand.claimInformation.EligibleAccounts = new ObservableCollection<EligibleAccounts>();
            claimCommand.claimInformation.ChargeId = _claimService.ClaimDetails.ChargeId;
            claimCommand.claimInformation.ClaimId = _claimService.ClaimDetails.ClaimId;

            // Reset before summing, so a repeated submit does not add onto an earlier total.
            TotalPaid = 0;
            foreach (var eligibleAccount in EligibleAccountsList)
            {
                if (!string.IsNullOrEmpty(eligibleAccount.AmountToPayRow))
                {
                    EligibleAccounts item = new EligibleAccounts();
                    var value = eligibleAccount.AmountToPayRow.Replace("$", "").Replace(",", "");
                    if (value.Equals(""))
                    {
                        value = "0";
                    }
                    TotalPaid += Convert.ToDouble(value, new CultureInfo("en-US"));
                    // E.g. paying self with "$1,000.00" on an HSA row and "$50.00" on a PBA row
                    // gives TotalPaid 1050, one item with PaidAmount "1000.00", and a request
                    // PaidAmount of "1050.00", since "F" formats with two decimals.
                    if (!(eligibleAccount.SavingsAccountName.Contains("PBA") && _isPaySelf))
                    {
                        item.PaidAmount = value;
                        item.AccountBalance = eligibleAccount.AccountBalance;
                        item.SavingsAccountId = eligibleAccount.SavingsAccountId;
                        item.SavingsAccountName = eligibleAccount.SavingsAccountName;
                        item.BalanceText = eligibleAccount.BalanceText;
                        claimCommand.claimInformation.EligibleAccounts.Add(item);
                    }
                }
            }
            claimCommand.claimInformation.PaidAmount = TotalPaid.ToString("F");
            claimCommand.claimInformation.ClaimAmount = _claimService.ClaimDetails.ClaimAmount.Replace("$", "");
            // Paying self sends an empty ProviderId; otherwise the claim's provider is the payee.
            claimCommand.claimInformation.ProviderId = _isPaySelf ? "" : _claimService.ClaimDetails.ProviderId;
            claimCommand.claimInformation.ProviderName = _claimService.ClaimDetails.ProviderName;
            return claimCommand;
        }
    }
        #endregion
}
