/*
 * Defines the payment card statuses as fixed instances of the shared Enumeration base, each
 * pairing an integer code with a display string read from Strings. Two implicit conversions let an
 * int or a display string stand in for a status, both resolved through Enumeration's static
 * lookups.
 */
using EvroRa.Resources;
using System;

namespace EvroRa.Enums
{
    public class PaymentCardStatus: Enumeration
    {
        /// <summary>
        /// Both constructors are private, so only code inside this class can create instances, and
        /// the static fields below declare them.
        /// </summary>
        private PaymentCardStatus(int value, string displayName) : base(value, displayName) {}
        private PaymentCardStatus() { }

        public static implicit operator PaymentCardStatus(int value)
        {
            // The int is passed as both the lookup value and the fallback argument; for example,
            // assigning 2955 looks up the status whose code is 2955.
            return Enumeration.FromValueOrDefault<PaymentCardStatus>(value, value);
        }

        public static implicit operator PaymentCardStatus(string displayName)
        {
            return Enumeration.FromDisplayName<PaymentCardStatus>(displayName);
        }

        public static readonly PaymentCardStatus Activated = new PaymentCardStatus(0, Strings.CardActivated);
        public static readonly PaymentCardStatus Inactive = new PaymentCardStatus(-1, Strings.CardNotActivated);
        public static readonly PaymentCardStatus LostOrStolen = new PaymentCardStatus(2952, Strings.CardLostStolen);
        public static readonly PaymentCardStatus Lost = new PaymentCardStatus(2953, Strings.CardLost);
        public static readonly PaymentCardStatus Reissue = new PaymentCardStatus(2954, Strings.CardReissue);
        public static readonly PaymentCardStatus Suspended = new PaymentCardStatus(2955, Strings.CardSuspended);
        public static readonly PaymentCardStatus Void = new PaymentCardStatus(2959, Strings.CardVoid);
        /// <summary>
        /// SuspendedSystem shares its display string with Suspended, and the two LostStolen
        /// suspensions share theirs, so the display-name conversion cannot tell such a pair apart,
        /// while the int code can.
        /// </summary>
        public static readonly PaymentCardStatus SuspendedSystem = new PaymentCardStatus(2956, Strings.CardSuspended);
        public static readonly PaymentCardStatus SuspendedLostStolen = new PaymentCardStatus(2957, Strings.CardSuspendedLostStolen);
        public static readonly PaymentCardStatus SuspendedLostStolenSystem = new PaymentCardStatus(2958, Strings.CardSuspendedLostStolen);
        public static readonly PaymentCardStatus ToBeDeleted = new PaymentCardStatus(2960, Strings.NotAvailableString);
        public static readonly PaymentCardStatus DeletionFailed = new PaymentCardStatus(2961, Strings.NotAvailableString);
        public static readonly PaymentCardStatus DeletedCard = new PaymentCardStatus(2962, Strings.NotAvailableString);
        public static readonly PaymentCardStatus CardActivated = new PaymentCardStatus(2963, Strings.NotAvailableString);
        public static readonly PaymentCardStatus Recycled = new PaymentCardStatus(130003, Strings.NotAvailableString);
        public static readonly PaymentCardStatus PinChanged = new PaymentCardStatus(2965, Strings.NotAvailableString);
    }
}
