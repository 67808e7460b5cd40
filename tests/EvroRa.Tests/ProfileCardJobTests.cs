/*
 * Drives the app with scripted phone commands, each returning the screen text, against a server
 * started fresh from the seed for every phone. The tests cover profile editing, dependents, the
 * bank page, the personal bank account and both payment card pages. Helpers build the starting
 * points: a signed-in member on Settings, optionally with the SeparateEntity developer switch on,
 * or a second member paying a claim that is ready for action. Numbers in commands name numbered
 * elements of the screen text. "ok" follows each step that shows a message, so tests assert on the
 * message and then on the screen after it.
 */
using System;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The profile and card jobs (profile, dependents, bank accounts, PBA, payment cards), run on the
    /// stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class ProfileCardJobTests
    {
        /// <summary>Alex signed in, past the dashboard's alert and marketing popup, on Settings.</summary>
        static Phone.Phone AlexOnSettings(bool separateEntity = false)
        {
            // Each call starts a new server with fresh state, so data changed by one test is never
            // seen by another.
            var phone = TestPhone.Start();
            // The switch is turned on before signing in; the old-card test likewise turns it on
            // only after logging out.
            if (separateEntity) TurnOnSeparateEntity(phone);

            // The phone is passed in, so this phone is signed in rather than a new one being
            // started.
            TestPhone.AlexOnDashboard(phone);
            Assert.Contains("SettingsPage", phone.Run("tap MenuButton"));
            return phone;
        }

        /// <summary>The developer page: seven taps on the version, then the SeparateEntity switch.</summary>
        static void TurnOnSeparateEntity(Phone.Phone phone)
        {
            // Seven taps on the version label open the developer page. Element 17 there is the
            // SeparateEntity switch, and Save keeps the change.
            for (var i = 0; i < 7; i++) phone.Run("tap Version 1.0.0.0");
            Assert.Contains("SeparateEntity", phone.Run("tap 17"));
            phone.Run("tap Save");
        }

        [Fact]
        public void ProfileEditIsCheckedAndShownOnTheProfile()
        {
            var phone = AlexOnSettings();
            phone.Run("tap Profile");
            Assert.Contains("EditPersonalInformationPage", phone.Run("tap Edit"));

            // An address without email form is rejected with a message, and nothing is saved until
            // it is dismissed and corrected.
            phone.Run("type EmailAddressTextBox bad");
            Assert.Contains("valid email address", phone.Run("tap Save Changes"));
            phone.Run("ok");
            phone.Run("type MobileNumberTextBox 5551234567");
            phone.Run("type EmailAddressTextBox alex.new@example.com");
            phone.Run("tap Save Changes");
            // The ten digits typed come back formatted as "(555) 123-4567" on the profile page.
            var profile = phone.Run("ok");

            Assert.Contains("MyProfilePage", profile);
            Assert.Contains("(555) 123-4567", profile);
            Assert.Contains("alex.new@example.com", profile);
        }

        [Fact]
        public void DependentIsAddedEditedAndDeletedWithItsChecksInOrder()
        {
            var phone = AlexOnSettings();
            phone.Run("tap Dependents");
            phone.Run("tap Add");
            // Taps Save, dismisses the message, and returns the screen that showed the message, so
            // each check's text can be asserted.
            string Save() { var s = phone.Run("tap Save"); phone.Run("ok"); return s; }

            // The checks fire one at a time, in the order names, gender, SSN, date of birth,
            // relationship. Each step fills only the field the last message asked for.
            Assert.Contains("first name and a last name", Save());
            phone.Run("type 3 Casey");
            phone.Run("type 5 Rivera");
            Assert.Contains("select a gender", Save());
            phone.Run("pick 7 Female");
            phone.Run("type 9 12345");
            // Five digits fail the SSN check; the nine typed next pass it.
            Assert.Contains("Social Security number is not valid", Save());
            phone.Run("type 9 123456789");
            Assert.Contains("date of birth", Save());
            phone.Run("date 11 2015-04-03");
            Assert.Contains("select a relationship", Save());
            phone.Run("pick 13 Child");
            // This Save is run without the helper because a complete dependent leads straight to
            // the list, with no message to dismiss.
            Assert.Contains("Casey Rivera", phone.Run("tap Save"));

            // An existing dependent (the server's SSN, masked on the screen) is edited and deleted.
            phone.Run("tap Jordan Rivera");
            // Field 3 is the first name, as in the add form, so only the first name changes and
            // the message names the new one.
            phone.Run("type 3 Jordy");
            Assert.Contains("Jordy Rivera has been updated", phone.Run("tap Save"));
            Assert.Contains("Jordy Rivera", phone.Run("ok"));
            phone.Run("tap Sam Rivera");
            phone.Run("tap DeleteButton");
            Assert.Contains("Sam Rivera has been deleted", phone.Run("ok"));
            phone.Run("ok");
            // Going back and reopening Dependents shows the list after the deletion: two entries,
            // without the deleted dependent.
            phone.Run("back");
            var list = phone.Run("tap Dependents");
            Assert.Contains("list: 2 items", list);
            Assert.DoesNotContain("Sam Rivera", list);
        }

        [Fact]
        public void BankAccountsShowTheMembersBankPage()
        {
            // The server reads the app's encrypted address when it has the app's password.
            Environment.SetEnvironmentVariable("EVRORA_ENCRYPTION_PASSWORD", "YOUR_URL_ENCRYPTION_PASSWORD");
            Phone.Phone phone;
            // The variable is set only while the server and sign-in start. The finally clears it
            // even when setup throws, so later tests in the collection run without it.
            try { phone = AlexOnSettings(); }
            finally { Environment.SetEnvironmentVariable("EVRORA_ENCRYPTION_PASSWORD", null); }

            var screen = phone.Run("tap Bank Accounts");

            Assert.Contains("BankingPage", screen);
            // The bank page is for the signed-in member, named after "For:".
            Assert.Contains("For: Alex Rivera", screen);
        }

        /// <summary>Blair on Cedar Ridge Clinics (its card validated), reimbursing the claim Ready for Action.</summary>
        static Phone.Phone BlairPayingTheReadyClaim()
        {
            var phone = TestPhone.Start();
            phone.SignIn("blair.chen", "Harbor2024");
            // This member first picks an employer whose card must be validated. The four fields
            // take the card number groups, then the biometric offer is cancelled and the tutorial
            // skipped.
            phone.Do("tap Cedar Ridge Clinics", "type 5 6035", "type 6 1100", "type 7 2233", "type 8 4821", "tap Submit", "tap CANCEL", "tap Skip");
            phone.Do("tap Claim Status", "tap Ready for Action", "tap Options");
            // Choosing to reimburse oneself lists the personal bank account as a payout option,
            // which the tests below use or remove.
            Assert.Contains("Personal Bank Account (PBA)", phone.Run("choose Reimburse Myself"));
            return phone;
        }

        [Fact]
        public void PbaIsDeactivatedFromThePayClaimPage()
        {
            var phone = BlairPayingTheReadyClaim();

            // Deactivation asks first, then confirms, and the pay claim page it returns to no
            // longer offers the account.
            Assert.Contains("deactivate your personal bank account", phone.Run("tap Deactivate Bank Account"));
            Assert.Contains("has been deactivated", phone.Run("ok"));
            var screen = phone.Run("ok");

            Assert.Contains("PayAccountsClaimPage", screen);
            Assert.DoesNotContain("Personal Bank Account (PBA)", screen);
        }

        [Fact]
        public void ClaimIsPaidOutThroughThePba()
        {
            var phone = BlairPayingTheReadyClaim();

            Assert.Contains("Your payment has been submitted.", phone.Do("type 12 4000", "type 8 0", "tap SUBMIT", "ok"));
            // After the submit message is dismissed, the claim list shows the claim's row ending
            // in Paid.
            Assert.Matches(@"Claim #500023 \|[^\n]*\| Paid", phone.Run("ok"));
            Assert.Contains("link: $640.00", phone.Run("tap Home"));
        }

        [Fact]
        public void OldPaymentCardPageShowsTheCardReportsItMissingAndReplacesIt()
        {
            var phone = AlexOnSettings();
            var card = phone.Run("tap Payment Card");

            Assert.Contains("PaymentCardPageOld", card);
            // Only the last four digits of the card appear, with the rest masked.
            Assert.Contains("XXXX-XXXX-XXXX-4821", card);
            // The mailing date element holds a date with two-digit month and day and a four-digit
            // year.
            Assert.Matches(@"Mailing Date\s+\d+\. label: \d\d/\d\d/\d{4}", card);

            phone.Run("tap Report Card Missing");
            phone.Run("tap Jordan Rivera");
            Assert.Contains("LostPaymentCardAddressConfirmationPage", phone.Run("tap Continue"));
            // Coming back from the address page lists each holder once.
            Assert.Contains("list: 2 items", phone.Run("back"));
            // The holder is chosen again before continuing, since this time the report is actually
            // submitted.
            phone.Run("tap Jordan Rivera");
            Assert.Contains("LostPaymentCardAddressConfirmationPage", phone.Run("tap Continue"));
            Assert.Contains("reported lost or stolen", phone.Run("tap Submit"));
            Assert.Contains("Lost or stolen", phone.Run("ok"));

            // The replacement is for the signed-in member's own card, which then reads Not
            // activated.
            Assert.Contains("replacement card ending in", phone.Do("tap Replace Card", "tap Alex Rivera", "tap Submit"));
            Assert.Contains("label: Not activated", phone.Run("ok"));

            // The report covered every holder's card, as the old page says; the new page shows it.
            phone.Do("back", "tap Log Out", "tap Yes");
            // Logging out returns to the start screen, where the developer switch is turned on
            // before signing in again.
            TurnOnSeparateEntity(phone);
            phone.SignIn("alex.rivera", "Sunrise2024");
            // Only the biometric offer is dismissed after this sign-in. The dependent reported on
            // the old page shows as lost on the new page too.
            Assert.Contains("Jordan Rivera (Lost or stolen)", phone.Do("tap CANCEL", "tap MenuButton", "tap Payment Card"));
        }

        [Fact]
        public void NewPaymentCardPageActivatesAndReportsCards()
        {
            var phone = AlexOnSettings(separateEntity: true);
            var cards = phone.Run("tap Payment Card");
            // The trailing space keeps this from matching PaymentCardPageOld, so it proves the
            // switch chose the new page.
            Assert.Contains("PaymentCardPage ", cards);
            Assert.Contains("Jordan Rivera (Not activated)", cards);

            // Activation asks for confirmation, shows CARD ACTIVATED, and OK returns to the list
            // with the card Active.
            Assert.Contains("activate the payment card for Jordan Rivera", phone.Run("tap Activate"));
            Assert.Contains("CARD ACTIVATED", phone.Run("ok"));
            Assert.Contains("Jordan Rivera (Active)", phone.Run("tap OK"));

            // Element 8 of the refreshed list opens the lost card page; confirming marks the
            // signed-in member's card lost.
            Assert.Contains("LostPaymentCardPage", phone.Run("tap 8"));
            phone.Run("tap Confirm");
            Assert.Contains("Alex Rivera (Lost or stolen)", phone.Run("ok"));
        }

        [Fact]
        public void NewPaymentCardPageReplacesACardAndAddsAndRemovesHolders()
        {
            var phone = AlexOnSettings(separateEntity: true);
            phone.Run("tap Payment Card");

            // Replacing the member's card asks for confirmation, and the new card then reads Not
            // activated.
            Assert.Contains("ReplacePaymentCardPage", phone.Run("tap Replace Card"));
            Assert.Contains("replacement card ending in", phone.Run("tap Confirm"));
            Assert.Contains("Alex Rivera (Not activated)", phone.Run("ok"));

            // Add Cardholder offers a dependent without a card. Choosing them mails a card, shown
            // as Not activated.
            Assert.Contains("Sam Rivera", phone.Run("tap Add Cardholder"));
            Assert.Contains("card for Sam Rivera will be mailed", phone.Run("tap Sam Rivera"));
            Assert.Contains("Sam Rivera (Not activated)", phone.Run("ok"));

            // Deleting asks about the holder shown with the last four digits of their card; after
            // the confirmation the holder is gone from the list.
            Assert.Contains("Jordan Rivera (7734)", phone.Run("tap DeleteButton"));
            Assert.Contains("cardholder has been removed", phone.Run("ok"));
            Assert.DoesNotContain("Jordan Rivera", phone.Run("ok"));
        }
    }
}
