/*
 * One selectable account row; setting AmountToPayRow stores the value, then broadcasts
 * RefreshTotalPaid so that subscribers can recompute a total.
 */
using Xamarin.Forms;

namespace EvroRa
{
    public class EligibleAccounts
    {
        public string AccountBalance { get; set; }

        public string SavingsAccountId { get; set; }

        public string SavingsAccountName { get; set; }

        public string PaidAmount { get; set; }

        private string _amountToPayRow;
        public string AmountToPayRow
        {
            get => _amountToPayRow;

            set
            {
                _amountToPayRow = value;
                // The message is sent on every assignment, even when the value is unchanged.
                MessagingCenter.Send<object>(this, "RefreshTotalPaid");
            }
        }

        public string BalanceText { get; set; }
    }
}
