/*
 * Loads the signed-in user's payment cards from IPaymentcardService and exposes them as
 * PaymentCards, along with a parallel Members list built from the same cards. GetDetail runs from
 * OnAppearing and RefreshCommand and rebuilds both collections from scratch, giving each
 * PaymentCard its own replace, report-lost, remove-holder and activate commands. Removing a holder
 * edits the loaded collections in place, while a successful activation reloads everything through
 * GetDetail. The navigation methods push other view models with anonymous parameter objects and
 * record one analytics event before each push and another after it. Two links open in the system
 * browser through an encrypted URL built from the employee and session IDs.
 */
using Acr.UserDialogs;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Models;
using EvroRa.Pages;
using EvroRa.Resources;
using EvroRa.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class PaymentCardViewModel : AppViewModel
    {
        #region Private Members
        private readonly IAccountService _accountService;
        private readonly IPaymentcardService _paymentcardService;
        private ObservableCollection<PaymentCard> _paymentCards;
        private string _accountsOnCard;
        private bool _isRefreshing;
        private bool _canAddCardHolder;
        private bool _showCardholderAgreement;
        private bool _showActivatedPopup;
        #endregion

        protected override PageName PageName => PageName.PaymentCards;

        public RelayCommand GoToLostPaymentCardPageCommand { get; private set; }

        public RelayCommand GoToReplacePaymentCardPageCommand { get; private set; }

        public RelayCommand GoToPaymentCardHoldersPageCommand { get; private set; }

        public RelayCommand RemoveCardHolderCommand { get; private set; }

        /// <summary>
        /// Recreated by each successful GetDetail with one Member per card, using the cardholder ID
        /// as Id. OnActivateCardCommand and the remove command look holders up here by that ID.
        /// </summary>
        public ObservableCollection<Member> Members { get; private set; }

        public ObservableCollection<PaymentCard> PaymentCards
        {
            get => _paymentCards;

            set => SetProperty(ref _paymentCards, value);
        }

        public string AccountsOnCard
        {
            get => _accountsOnCard;
            set => SetProperty(ref _accountsOnCard, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool CanAddCardHolder
        {
            get => _canAddCardHolder;
            set => SetProperty(ref _canAddCardHolder, value);
        }

        public bool ShowCardholderAgreement
        {
            get => _showCardholderAgreement;
            set => SetProperty(ref _showCardholderAgreement, value);
        }

        public bool ShowActivatedPopup
        {
            get => _showActivatedPopup;
            set => SetProperty(ref _showActivatedPopup, value);
        }

        #region Commands
        /// <summary>
        /// Records the tap, then pushes the lost-card page with the card under the key paymentCard.
        /// The page-view event is recorded only after the push has completed.
        /// </summary>
        private async Task GoToLostPaymentCardPage(PaymentCard paymentCard)
        {
            AnalyticsHelper.Track(UserTapped.LostPaymentCard, PageName);
            await Navigation.PushAsync<LostPaymentCardViewModel>(new { paymentCard = paymentCard });
            AnalyticsHelper.Track(PageName.LostPaymentCard, PageName);
        }

        /// <summary>
        /// Follows the lost-card pattern, but passes the card under the key replacePaymentCard,
        /// which is the name of the matching constructor parameter of ReplacePaymentCardViewModel.
        /// </summary>
        private async Task GoToReplacePaymentCardPage(PaymentCard paymentCard)
        {
            AnalyticsHelper.Track(UserTapped.ReplacePaymentCard, PageName);
            await Navigation.PushAsync<ReplacePaymentCardViewModel>(new { replacePaymentCard = paymentCard });
            AnalyticsHelper.Track(PageName.ReplacePaymentCard, PageName);
        }

        /// <summary>
        /// Pushes the cardholder list page, passing the two flags straight through as
        /// addUserEnabled and removeUserEnabled.
        /// </summary>
        private async Task GoToPaymentCardHoldersPage(bool addUserEnabled, bool removeUserEnabled)
        {
            AnalyticsHelper.Track(UserTapped.PaymentCardsEdit, PageName);

            await Navigation.PushAsync<PaymentCardHoldersViewModel>(new { addUserEnabled = addUserEnabled, removeUserEnabled = removeUserEnabled });

            AnalyticsHelper.Track(PageName.PaymentCardHoldersPage, PageName);
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand AddCardHolderCommand { get; private set; }

        public RelayCommand RefreshCommand { get; private set; }

        public RelayCommand ViewCardholderAgreementCommand { get; set; }

        public RelayCommand CardFAQCommand { get; set; }
        #endregion

        #region Command Methods
        protected async Task Cancel()
        {
            await Navigation.PopAsync();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Services arrive through the constructor. RefreshCommand reuses GetDetail, so
        /// pull-to-refresh and OnAppearing load the list the same way.
        /// </summary>
        public PaymentCardViewModel(IAccountService accountService, IPaymentcardService paymentcardService) : base()
        {
            _accountService = accountService;
            _paymentcardService = paymentcardService;
            CancelCommand = new RelayCommand(async () => await Cancel());

            AddCardHolderCommand = new RelayCommand(async () => await GoToAddDependentsPage());

            RefreshCommand = new RelayCommand(async () => await GetDetail());
            ViewCardholderAgreementCommand = new RelayCommand(async () => await GoToCardholderAgreement());
            CardFAQCommand = new RelayCommand(async () => await GoToCardFAQ());
        }

        /// <summary>
        /// Called by PaymentCardView when it shows; no card reader is attached to the app, so
        /// there is no connection to follow.
        /// </summary>
        public void SubscribeToReaderConnection()
        {
        }

        /// <summary>
        /// Empty, like SubscribeToReaderConnection, so the view can call the pair without any
        /// effect.
        /// </summary>
        public void UnsubscribeToReaderConnection()
        {
        }

        /// <summary>
        /// Runs on every appearance, so returning from the replace, lost-card or dependents pages
        /// shows a freshly loaded list.
        /// </summary>
        public async Task OnAppearing()
        {
            await GetDetail();
        }
        #endregion

        #region API Call
        /// <summary>
        /// IsRefreshing brackets the call. If the response is null or not successful, the
        /// collections and flags from the previous load stay as they are, and only the refresh
        /// indicator is turned off.
        /// </summary>
        private async Task GetDetail()
        {
            IsRefreshing = true;

            // The request identifies the user by the selected employer's employee ID and the
            // current session ID; every request in this class uses the same pair.
            var paymentcardListCommand = new BaseCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID
            };

            var response = await _paymentcardService.GetCardList(paymentcardListCommand, false);

            if (response?.Response != null && response.Response.IsSuccessful)
            {
                // Both collections are rebuilt rather than patched, so cards that are no longer
                // returned by the server also vanish here.
                Members = new ObservableCollection<Member>();
                // Cards are collected in a plain list and wrapped once, so the view gets one new
                // PaymentCards collection instead of a change event per card. The remove command
                // below captures this list and edits it as well.
                List<PaymentCard> listOfPaymentCards = new List<PaymentCard>();
                foreach (var card in response.Response.Cards)
                {
                    PaymentCard card1 = new PaymentCard(card)
                    {
                        CardTypeId = response.Response.CardTypeId,

                        ReplaceCardCommand = new RelayCommand<PaymentCard>(async x =>
                        {
                            // The check reads the flag of the card DTO captured for this loop
                            // iteration, not the bound item x, so each card's permissions come
                            // from its own server entry.
                            if (card.CanReplace)
                            {
                                await GoToReplacePaymentCardPage(x);
                            }
                        }),

                        ReportCardCommand = new RelayCommand<PaymentCard>(async x =>
                        {
                            if (card.CanReportMissing)
                            {
                                await GoToLostPaymentCardPage(x);
                            }
                        }),

                        RemoveCardCommand = new RelayCommand<PaymentCard>(async x =>
                        {
                            // The prompt text is followed by the holder's name and last four
                            // digits, for example "Jane Doe (1234)".
                            var result = await DisplayAlert(Strings.ConfirmMinus, Strings.PaymentCardHolderRemoveAreYouSure + " \n " + card.FirstName + " " + card.LastName + " (" + card.CardLastFour + ")",
                           Strings.Confirm, Strings.Cancel, new CancellationTokenSource());

                            if (result)
                            {
                                ShowMainLoader = true;
                                var command = new RemoveCardHolderCommand()
                                {
                                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                                    sessionId = _accountService.CurrentUser.SessionID,
                                    CardholderId = x.CardHolderId
                                };
                                // The server call happens only for cards that allow deletion.
                                // Otherwise the user is told the main card holder cannot be
                                // removed, after already confirming.
                                if (card.CanDelete)
                                {
                                    var removeResponse = await _paymentcardService.RemoveCardholder(command, false);
                                    // Removal counts as done only when Status contains A000 and
                                    // ActionResult is true. A missing Response counts as false,
                                    // and both failure cases show the returned status as the error
                                    // code.
                                    if (removeResponse.Status.Contains("A000"))
                                    {
                                        if (removeResponse.Response?.ActionResult ?? false)
                                        {
                                            // The same PaymentCard object sits in both the local
                                            // list and PaymentCards, because the collection was
                                            // built from that list, so one lookup serves both
                                            // removals. If nothing matches, FirstOrDefault gives
                                            // null and each Remove just returns false.
                                            var member = Members.FirstOrDefault(m => m.Id == x.CardHolderId);
                                            var paymentcard = listOfPaymentCards.FirstOrDefault(m => m.CardHolderId == x.CardHolderId);
                                            Members.Remove(member);
                                            listOfPaymentCards.Remove(paymentcard);
                                            PaymentCards.Remove(paymentcard);
                                            await DisplayAlert(Strings.Success, Strings.CardHolderRemoved, Strings.Ok, new CancellationTokenSource());
                                        }
                                        else
                                        {
                                            await DisplayAlert(Strings.Error, Strings.CardHolderNotRemoved + " " + Strings.ErrorCode + ":" + removeResponse.Status, Strings.Ok, new CancellationTokenSource());
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert(Strings.Error, Strings.CardHolderNotRemoved + " " + Strings.ErrorCode + ":" + removeResponse.Status, Strings.Ok, new CancellationTokenSource());
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(Strings.Information, Strings.MainCardHolderNotRemoved, Strings.Ok, new CancellationTokenSource());
                                }
                                // Cleared after every branch, including the main-holder message.
                                ShowMainLoader = false;
                            }
                        }),

                        ActivateCommand = new RelayCommand(() => { OnActivateCardCommand(card.CardholderId); })
                    };

                    listOfPaymentCards.Add(card1);

                    // Each Member carries a CardholderDTO with the holder's status. This list is
                    // what GoToAddDependentsPage hands to the dependents page.
                    Members.Add(new Member() { Id = card.CardholderId, FullName = card.FirstName + " " + card.LastName, CardHolderData = new CardholderDTO() { DependentId = card.CardholderId, FirstName = card.FirstName, LastName = card.LastName, Status = card.HolderStatus } });
                }
                PaymentCards = new ObservableCollection<PaymentCard>(listOfPaymentCards);

                string[] accountsOnCard = response.Response.AccountsOnCard;

                // Joined for display, so ["Checking", "HSA"] becomes "Checking, HSA".
                AccountsOnCard = string.Join(", ", accountsOnCard);
                // Both flags come from the same response. CanAddCardHolder is later passed as
                // addHolderEnabled when the dependents page opens.
                CanAddCardHolder = response.Response.CanAddCarholder;
                ShowCardholderAgreement = response.Response.ShowCardholderAgreement;
            }

            IsRefreshing = false;
        }
        #endregion

        /// <summary>
        /// Finds the holder and the card by ID and does nothing if either is missing; the
        /// null-conditional lookups also cover calls made before the first load. After the user
        /// confirms in a dialog that names the holder, it sends the activation request with the
        /// loader shown, and hides the loader before any popup appears.
        /// </summary>
        private async void OnActivateCardCommand(string cardHolderId)
        {
            Member member = Members?.FirstOrDefault(x => x.Id == cardHolderId);
            PaymentCard paymentcard = PaymentCards?.FirstOrDefault(x => x.CardHolderId == cardHolderId);

            if (paymentcard != null && member != null)
            {
                var result = await UserDialogs.Instance.ConfirmAsync(string.Format(Strings.CardActivationConfirmMessage, member.FullName), string.Empty, Strings.Confirm, Strings.Cancel);

                if (result)
                {
                    ShowMainLoader = true;
                    ActivatePaymentCardCommand activatePaymentCardCommand = new ActivatePaymentCardCommand()
                    {
                        employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                        sessionId = _accountService.CurrentUser.SessionID,
                        CardholderId = cardHolderId
                    };
                    var response = await _paymentcardService.ActivateCard(activatePaymentCardCommand, false);
                    ShowMainLoader = false;

                    // Success needs a non-null Response, A000 in Status and a true ActionResult.
                    // Anything else, including a null response, logs the ActionMessage and shows
                    // the failure popup.
                    if (response?.Response != null && response.Status.Contains("A000") && response.Response.ActionResult)
                    {
                        // Popups are pushed through the current page's navigation using
                        // Rg.Plugins.Popup. The list is reloaded only when the popup's callback
                        // reports true.
                        await Navigation.CurrentPage.Navigation.PushPopupAsync(new BasicPopup(Strings.CardActivationSuccessTitle.ToUpper(), Strings.CardActivationSuccessMessage, async (bool success) =>
                        {
                            if (success)
                            {
                                await GetDetail();
                            }
                        }));
                    }
                    else
                    {
                        LogFactory.Get(this).Debug("Card Activation : " + response?.Response?.ActionMessage);
                        await Navigation.CurrentPage.Navigation.PushPopupAsync(new BasicPopup(Strings.CardActivationFailedTitle.ToUpper(), Strings.CardActivationFailedMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Passes the Members collection itself, not a copy, inside the DTO, along with the
        /// add-holder flag from the last successful load. showDetail and viewToPresent are always
        /// false.
        /// </summary>
        private async Task GoToAddDependentsPage()
        {
            AnalyticsHelper.Track(UserTapped.Dependents, PageName);

            FilterPaymentCardHoldersDTO pageParameter = new FilterPaymentCardHoldersDTO();
            pageParameter.Members = Members;

            await Navigation.PushAsync<DependentListViewModel>(new { showDetail = false, viewToPresent = false, addHolderEnabled = CanAddCardHolder, paymentholders = pageParameter });

            AnalyticsHelper.Track(PageName.Dependents, PageName);
        }

        /// <summary>
        /// Builds an encrypted link from the "hpcfaq" key, the employee ID and the session ID, then
        /// opens it in the system browser. A failure to open is only logged, and no analytics are
        /// recorded here.
        /// </summary>
        private async Task GoToCardFAQ()
        {
            var sessionId = _accountService.CurrentUser.SessionID;
            var userId = _accountService.CurrentUser.SelectedEmployer.EmployeeID;

            string uriStr = EncryptUtils.BuildEncryptedUrl("hpcfaq", userId, sessionId);
            try
            {
                await Browser.OpenAsync(uriStr);
            }
            catch (Exception ex)
            {
                LogFactory.Get(this).Error("Error opening the browser to specified URI: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same link flow with the "the_cardholder_agreement" key, wrapped in analytics
        /// events. The page-view event at the end is recorded even if opening the browser failed
        /// and was logged.
        /// </summary>
        private async Task GoToCardholderAgreement()
        {
            AnalyticsHelper.Track(UserTapped.CardholderAgreement, PageName);

            var sessionId = _accountService.CurrentUser.SessionID;
            var userId = _accountService.CurrentUser.SelectedEmployer.EmployeeID;

            string uriStr = EncryptUtils.BuildEncryptedUrl("the_cardholder_agreement", userId, sessionId);
            try
            {
                await Browser.OpenAsync(uriStr);
            }
            catch (Exception ex)
            {
                LogFactory.Get(this).Error("Error opening the browser to specified URI: " + ex.Message);
            }

            AnalyticsHelper.Track(PageName.CardholderAgreement, PageName);
        }
    }
}
