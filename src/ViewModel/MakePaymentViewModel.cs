/*
 * Lets the user start a payment either by paying a provider or by reimbursing themselves. Each
 * command pushes PaymentProcessStep1ViewModel with a screen title, a fresh empty
 * ClaimPreprocessDTO and a flag that is true for provider payment and false for reimbursement. It
 * then tracks the step 1 page view and removes this view model from navigation.
 */
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Resources;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    public class MakePaymentViewModel : AppViewModel
    {        
        protected override PageName PageName => PageName.MakePayment;

        public RelayCommand PayProviderCommand { get; private set; }
        private async Task PayProvider()
        {
            // CanRun stays cleared from the tap until the push finishes and this view model has
            // been removed.
            PayProviderCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.PayProvider, PageName);
            await Navigation.PushAsync<PaymentProcessStep1ViewModel>(new ComponentsWrapper<string, ClaimPreprocessDTO, bool>(Strings.PayProviderScreenTitle, new ClaimPreprocessDTO(), true));
            AnalyticsHelper.Track(PageName.PaymentProcessStep1, PageName);
            // Runs only after step 1 has been pushed, so this page is taken off the stack while
            // step 1 is already showing.
            Navigation.Remove(this);
            PayProviderCommand.CanRun = true;
        }
        
        public RelayCommand ReimburseMyselfCommand { get; private set; }
        private async Task ReimburseMyself()
        {
            ReimburseMyselfCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.ReimburseMyself, PageName);
            // Same flow as PayProvider, but with the reimbursement title and the flag set to
            // false.
            await Navigation.PushAsync<PaymentProcessStep1ViewModel>(new ComponentsWrapper<string, ClaimPreprocessDTO, bool>(Strings.ReimburseMyselfScreenTitle, new ClaimPreprocessDTO(), false));
            AnalyticsHelper.Track(PageName.PaymentProcessStep1, PageName);
            Navigation.Remove(this);
            ReimburseMyselfCommand.CanRun = true;
        }

        public MakePaymentViewModel() : base() 
        {
            PayProviderCommand = new RelayCommand(async () => { await PayProvider(); });
            
            ReimburseMyselfCommand = new RelayCommand(
                async () => {
                    await ReimburseMyself();
                });
        }
    }
}
