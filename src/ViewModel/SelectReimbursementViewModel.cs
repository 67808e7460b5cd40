/*
 * Runs a modal picker for the reimbursement method with two radio options, direct deposit and
 * check. The constructor preselects an option from the current method's string. Apply turns the
 * selected index back into a localized string, broadcasts it as "UpdateReimbursement" and closes
 * the modal. Cancel closes it without sending anything.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Resources;
using EvroRa.Models;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class SelectReimbursementViewModel : AppViewModel
    {
        private List<RadioGroupModel> _selectMethod;
        private int _selectedIndex;
        private string _reimbursement;

        protected override PageName PageName => PageName.SelectReimbursementMethod;

        public List<RadioGroupModel>  SelectMethod
        {
            get => _selectMethod;
            set => SetProperty(ref _selectMethod, value);
        }


        public int SelectedIndex
        {
            get=>_selectedIndex;
            set=>SetProperty(ref _selectedIndex, value);
        }

        public string Reimbursemenent
        {
            get => _reimbursement;
            set => SetProperty(ref _reimbursement, value);
        }

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Waits 10 ms before popping the modal. CanRun stays false until the pop completes.
        /// </summary>
        private async Task Cancel()
        {
            CancelCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.CancelReimbursementMethod, PageName);

            await Task.Delay(10);
            await Navigation.PopModalAsync();

            CancelCommand.CanRun = true;
        }

        public RelayCommand ApplyCommand { get; private set; }

        private async Task Apply()
        {
            ApplyCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.ReimbursementMethod, PageName);
            // Index 0 maps to DirectDeposit and 1 to Check. Any other index, such as -1, yields
            // Other, which is not one of the two listed options.
            switch(SelectedIndex)
            {
                case 0: Reimbursemenent = Strings.DirectDeposit; break;
                case 1: Reimbursemenent = Strings.Check; break;
                default: Reimbursemenent = Strings.Other; break;
            }
            ReimbursementMethod reimbursementMethod = new ReimbursementMethod();
            reimbursementMethod.reimbursement = Reimbursemenent;
            // Listeners receive a ReimbursementMethod whose reimbursement field holds the
            // localized label, not an index.
            MessagingCenter.Send<object, ReimbursementMethod>(this, "UpdateReimbursement", reimbursementMethod);

            await Navigation.PopModalAsync();
            ApplyCommand.CanRun = true;
        }
        /// <summary>
        /// Only the exact string "Check" preselects index 1. Anything else, including null or a
        /// differing case like "check", preselects direct deposit at index 0.
        /// </summary>
        public SelectReimbursementViewModel(string ReimbursementMethod)=>
               (SelectMethod, SelectedIndex, CancelCommand, ApplyCommand)
               = (new List<RadioGroupModel>() { new RadioGroupModel() { Index = 0, Name =Strings.DirectDeposit}, new RadioGroupModel() { Index = 1, Name = Strings.Check } },
                  ReimbursementMethod == "Check" ? 1 : 0,
                  new RelayCommand(async () => await Cancel()),
                  new RelayCommand(async () => await Apply()));

    }
}
