using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvroRa.DTO;
using EvroRa.Resources;
using EvroRa.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;

namespace EvroRa.Helpers
{
    /// <summary>
    /// App-wide helpers: the stored biometric sign-in token, the claim actions an employer
    /// allows, checks of what the user types, and hand-offs to other apps.
    /// </summary>
    public static class AppHelper
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex ZipCodePattern = new Regex(@"^\d{5}(-\d{4})?$");
        // Area 000, 666 and 900-999, group 00 and serial 0000 are never issued.
        private static readonly Regex SsnPattern = new Regex(@"^(?!000|666|9\d\d)\d{3}-?(?!00)\d{2}-?(?!0000)\d{4}$");
        private const string PhonePunctuation = "()-. ";

        /// <summary>
        /// The biometric sign-in token kept on the phone; empty when biometric sign-in is off.
        /// </summary>
        public static string GetTouchIdToken()
        {
            return SettingsHelper.GetSettingsString(Keys.TouchId);
        }

        /// <summary>
        /// Keeps the token the server issued for biometric sign-in, replacing any earlier one; a
        /// null token turns biometric sign-in off.
        /// </summary>
        public static Task SaveTouchId(string touchIdToken)
        {
            SettingsHelper.SaveSettings(Keys.TouchId, touchIdToken);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Forgets the stored token, which turns biometric sign-in off on this phone.
        /// </summary>
        public static void DisableTouchId()
        {
            SettingsHelper.SaveSettings(Keys.TouchId, (string)null);
        }

        /// <summary>
        /// Run at start: a stored token is forgotten when the phone can no longer check a
        /// fingerprint or face (none enrolled any more, or the sensor is off).
        /// </summary>
        public static async Task ValidateTouchId()
        {
            if (string.IsNullOrEmpty(GetTouchIdToken()))
            {
                return;
            }

            if (await CrossFingerprint.Current.GetAvailabilityAsync() != FingerprintAvailability.Available)
            {
                DisableTouchId();
            }
        }

        /// <summary>
        /// Notes that the user has signed in on this phone before.
        /// </summary>
        public static void SaveFirstLogIn()
        {
            SettingsHelper.SaveSettings(Keys.HasLoggedIn, true);
        }

        /// <summary>
        /// The ways to pay a claim that the employer allows, as action-sheet buttons: "Reimburse
        /// Myself" and "Pay Provider" unless the employer settings disable them.
        /// </summary>
        public static string[] GetClaimsActionButtons(IAccountService accountService)
        {
            var buttons = new List<string>();

            if (!accountService.EmployerSettings.DisableReimburseMyself)
            {
                buttons.Add(Strings.ReimburseMyself);
            }

            if (!accountService.EmployerSettings.DisablePayProvider)
            {
                buttons.Add(Strings.PayProvider);
            }

            return buttons.ToArray();
        }

        public static bool IsEmailValid(string email)
        {
            return email != null && EmailPattern.IsMatch(email.Trim());
        }

        /// <summary>
        /// True for a 10-digit US number, written plain or with the usual punctuation, e.g.
        /// "5555550100" or "(555) 555-0100".
        /// </summary>
        public static bool IsPhoneNumberValid(string phoneNumber)
        {
            var characters = phoneNumber.Where(c => PhonePunctuation.IndexOf(c) < 0).ToArray();
            return characters.Length == 10 && characters.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// A valid phone number written "(555) 555-0100"; formatting it again gives the same text.
        /// </summary>
        public static string GetFormattedPhoneNumber(string phoneNumber)
        {
            var digits = new string(phoneNumber.Where(c => c >= '0' && c <= '9').ToArray());
            return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6, 4)}";
        }

        /// <summary>
        /// True for a Social Security number that could have been issued, with or without dashes
        /// ("123-45-6789" or "123456789").
        /// </summary>
        public static bool IsSsnValid(string ssn)
        {
            return ssn != null && SsnPattern.IsMatch(ssn);
        }

        /// <summary>
        /// True for a 5-digit ZIP code or ZIP+4 ("55401" or "55401-1234").
        /// </summary>
        public static bool IsZipCodeValid(string zipCode)
        {
            return zipCode != null && ZipCodePattern.IsMatch(zipCode.Trim());
        }

        /// <summary>
        /// Hands the file's address to the app on the phone that shows it (the browser for a web
        /// address).
        /// </summary>
        public static Task OpenFile(string fileAddress)
        {
            return Launcher.OpenAsync(fileAddress);
        }

        /// <summary>
        /// Members whose accounts moved to Synevan Bank (IsSynevanBankEligible "Y") are sent to
        /// the bank's app in the app store, and true tells the caller to stop signing in. Anyone
        /// else gets false and carries on.
        /// </summary>
        public static async Task<bool> HandleSynevanBankEligibility(HSIDLoginDTO user, INavigationService navigation)
        {
            if (user.IsSynevanBankEligible != "Y")
            {
                return false;
            }

            await Launcher.OpenAsync(AppConfig.SynevanBankAppStoreUrl);
            return true;
        }
    }
}
