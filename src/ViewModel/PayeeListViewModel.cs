/*
 * Lists the payees from the claim service's prefill data, sorted by name, and keeps the list
 * current when an "addNewPayee" message brings a new one. The subscription made in the constructor
 * is removed in OnPop before the base pop handling runs.
 */
using System.Collections.Generic;
using System.Linq;
using EvroRa.Analytics;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Services;
using EvroRa.ViewModel.Shared;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Payee List View Model (Unifier)
    /// </summary>
    public class PayeeListViewModel : InteractiveListViewModel<PayeeDTO, AddNewPayeeInformationViewModel>
    {
        #region Analytics
        protected override PageName PageName => PageName.SelectPayee;
        #endregion

        #region Methods

        /// <summary>
        /// On Page on pop.
        /// </summary>
        /// <param name="modal" > modal. </param>
        public override void OnPop(bool modal)
        {
            MessagingCenter.Unsubscribe<AppViewModel, PayeeDTO>(this, "addNewPayee");
            base.OnPop(modal);
        }
        #endregion

        #region Ctor
        public PayeeListViewModel(IClaimService claimService, bool selectionShowsDetail)
            : base(selectionShowsDetail)
        {

            // Without prefill data or payees, List is not assigned here.
            if (claimService.ClaimPrefillData != null && claimService.ClaimPrefillData.Payees != null)
            {
                List = claimService.ClaimPrefillData.Payees.OrderBy(p => p.Name).ToObservableCollection();
            }
            // A payee equal by == to one already held is ignored; a new one is added to the shared
            // prefill list, and List is rebuilt and re-sorted from it.
            MessagingCenter.Subscribe<AppViewModel, PayeeDTO>(this, "addNewPayee", (_, arg) =>
            {
                if (claimService.ClaimPrefillData == null || claimService.ClaimPrefillData.Payees == null)
                {
                    return;
                }
                var payee = claimService.ClaimPrefillData.Payees.FirstOrDefault(s => s == arg);
                if (payee == null)
                {
                    claimService.ClaimPrefillData.Payees.Add(arg);
                    List = claimService.ClaimPrefillData.Payees.OrderBy(p => p.Name).ToObservableCollection();
                }
            });
        }
        #endregion
    }
}
