/*
 * Drives the claim and payment screens through a Phone object with text commands (tap, type N,
 * date N, pick, choose, file, ok, back) and asserts on the screen text that Do and Run return.
 * Each test starts from Dashboard, which clears two static fields of the step view models before
 * getting a phone already on the dashboard. Because those statics are shared by the whole process,
 * the class sits in the TestPlatform xUnit collection, so it does not run in parallel with other
 * classes in that collection. Several tests act on the existing claims #500007 and #500008.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The claim and payment jobs, run on the stand-in phone as a member does them.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class ClaimJobTests
    {
        /// <summary>
        /// Computed once, when the class is first used, so a run that crosses midnight keeps the
        /// earlier day; a past date is needed because Step 1 rejects future dates.
        /// </summary>
        static readonly string Yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");

        /// <summary>Alex on the dashboard, the alert and the marketing popup dismissed.</summary>
        static Phone.Phone Dashboard()
        {
            // A fresh app process starts without a claim in progress.
            PaymentProcessStep1ViewModel.NewClaim = null;
            // Without these resets, a claim or document list left by an earlier test in the same
            // process would carry into Step 1 and Step 2 of this one.
            PaymentProcessStep2ViewModel.ClaimDocsList = null;
            return TestPhone.AlexOnDashboard();
        }

        /// <summary>Taps the list row that shows the text.</summary>
        static string TapRow(Phone.Phone phone, string text) =>
            phone.Run("tap " + Regex.Match(phone.Show(), @"(\d+)\. row: [^\n]*" + Regex.Escape(text)).Groups[1].Value);

        /// <summary>Step 2 for Alex himself, a medical office visit.</summary>
        static readonly string[] OfficeVisitForAlex = { "tap 3", "tap Alex Rivera", "tap 5", "tap Medical", "tap 7", "tap Office visit" };

        /// <summary>
        /// Each Next stops at the first missing or bad entry, so entries are filled one at a time,
        /// and "ok" dismisses each alert before the next entry.
        /// </summary>
        [Fact]
        public void Step1ChecksTheEntriesInOrder()
        {
            var phone = Dashboard();
            phone.Do("tap Reimburse Myself");

            Assert.Contains("Please select a date of service.", phone.Do("tap Next"));
            phone.Run("ok");
            // A future date is set on the top page's view model through phone.Invoke rather than
            // with a date command.
            phone.Invoke(() => ((PaymentProcessStep1ViewModel)phone.ShownPages()[^1].BindingContext).SelectedDate = DateTime.Today.AddDays(1));
            Assert.Contains("cannot be in the future", phone.Do("tap Next"), StringComparison.OrdinalIgnoreCase);
            Assert.Contains("Please enter or select the provider.", phone.Do("ok", "date 4 " + Yesterday, "tap Next"));
            Assert.Contains("Please enter the claim amount.", phone.Do("ok", "type 6 CVS Pharmacy", "tap Next"));
            // "abc" is not a number, and the alert names the number format the amount must use.
            Assert.Contains("set to English (United States)", phone.Do("ok", "type 8 abc", "tap Next"));
            Assert.Contains("greater than $0.00", phone.Do("ok", "type 8 0", "tap Next"));
            // Typed digits count as cents (6000 shows as $60.00 in the edit test), so 1234 is
            // $12.34, which passes the greater-than-zero check and opens Step 2.
            phone.Do("ok", "type 8 1234", "tap Next");
            Assert.IsType<EvroRa.Pages.PaymentProcessStep2Page>(phone.ShownPages()[^1]);
        }

        [Fact]
        public void ReimburseMyselfWithDocumentsStandsInTheClaimsList()
        {
            // Two files to attach, a PNG and a PDF, are written to a fresh temporary folder so the
            // picker can be answered with real paths.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var photo = Path.Combine(folder, "receipt.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            var pdf = Path.Combine(folder, "invoice.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            var phone = Dashboard();
            phone.Do("tap Reimburse Myself", "date 4 " + Yesterday, "type 6 CVS Pharmacy", "type 8 1234", "tap Next");

            Assert.Contains("Please select who this service was for.", phone.Do("tap Next"));
            // The leading "ok" closes the who-for alert before the person, category and type are
            // chosen.
            phone.Do(OfficeVisitForAlex.Prepend("ok").ToArray());
            // "Take Photo" goes through the camera pick and "Documents" through the file pick;
            // each "file" command answers the pending pick with a path.
            phone.Do("tap Add Document", "choose Take Photo", "file " + photo, "tap Add Document", "choose Documents", "file " + pdf);
            Assert.Contains("Documents (2)", phone.Do("tap Next"));
            var success = phone.Do("tap Confirm", "ok");
            // The first "#digits" in the success text is the new claim number, used to find the
            // claim's row in the list.
            var claim = Regex.Match(success, @"#(\d+)").Groups[1].Value;

            Assert.Contains("Your claim has been submitted.", success);
            // Claim rows read "provider | Claim #n | …".
            Assert.Contains("CVS Pharmacy | Claim #" + claim + " | ", phone.Do("tap Home", "tap closecross", "tap Claim Status"));
            Assert.Contains("Documents (2)", TapRow(phone, "Claim #" + claim));
        }

        [Fact]
        public void PayProviderOffersReimburseMyselfForATypeItCannotPay()
        {
            var phone = Dashboard();
            phone.Do("tap Pay Provider", "tap 6", "tap Lakeside Family Clinic", "date 4 " + Yesterday, "type 8 9900", "tap Next", "tap 3", "tap Alex Rivera");

            // The category is refused before any type is chosen, while the Dependent Care FSA
            // category is refused only at the type; Cancel closes each alert.
            Assert.Contains("This service category cannot be paid directly to a provider.", phone.Do("tap 5", "tap Wellness", "tap 7", "tap Fitness club membership"));
            Assert.Contains("This service type cannot be paid directly to a provider.", phone.Do("tap Cancel", "tap 5", "tap Dependent Care FSA", "tap 7", "tap Adult day care"));
            // The invoice number takes only plain letters, digits and similar characters, so the
            // accented letter is refused.
            Assert.Contains("can contain only standard letters", phone.Do("tap Cancel", "tap 5", "tap Medical", "tap 7", "tap Office visit", "type 12 INV-é1", "tap Next"));
            Assert.Contains("Your claim has been submitted.", phone.Do("ok", "type 12 INV-1", "tap Next", "ok", "tap Confirm", "ok"));
            // For a type that cannot be paid to a provider, the offered Reimburse Myself opens a
            // screen with a Vendor/Provider field.
            Assert.Contains("\"Vendor/Provider\": ", phone.Do("tap Home", "tap closecross", "tap Pay Provider", "tap 6", "tap Lakeside Family Clinic", "date 4 " + Yesterday, "type 8 9900", "tap Next", "tap 3", "tap Alex Rivera",
                "tap 5", "tap Pharmacy", "tap 7", "tap Prescription drugs", "tap Reimburse Myself"));
        }

        [Fact]
        public void AddedPayeeIsListedAndChosen()
        {
            var phone = Dashboard();
            phone.Do("tap Pay Provider", "tap 6", "tap Add", "type 3 Oak Street Therapy", "type 5 12 Oak St", "type 9 Springfield", "pick 11 Illinois", "type 13 627");

            // "627" has too few digits, so Save refuses the ZIP code.
            Assert.Contains("Please enter the provider's ZIP code.", phone.Do("tap Save"));
            Assert.Contains("row: • Oak Street Therapy", phone.Do("ok", "type 13 62701", "tap Save"));
            Assert.Contains("\"Select a provider\": Oak Street Therapy", phone.Do("tap Oak Street Therapy"));
        }

        [Fact]
        public void SavedClaimStandsUnderNotSubmittedAndIsSubmittedFromItsOptions()
        {
            var phone = Dashboard();
            phone.Do("tap Reimburse Myself", "date 4 " + Yesterday, "type 6 Corner Pharmacy", "type 8 2500", "tap Next");

            // Saving is refused until the Step 2 entries are filled.
            Assert.Contains("before you save", phone.Do("tap Save"));
            phone.Do(OfficeVisitForAlex.Prepend("ok").ToArray());
            Assert.Contains("save this claim and complete it later", phone.Do("tap Save"));
            Assert.Contains("Your claim has been saved.", phone.Do("ok"));
            // A saved claim is listed under Not Submitted; the capture keeps "Claim #n" so the row
            // can be tapped.
            var claim = Regex.Match(phone.Do("ok", "tap Claim Status", "tap Not Submitted"), @"Corner Pharmacy \| (Claim #\d+) \|").Groups[1].Value;

            Assert.NotEmpty(claim);
            TapRow(phone, claim);
            Assert.Contains("Your claim has been submitted.", phone.Do("tap Options", "choose Submit", "ok", "ok"));
            // Once submitted, the claim is no longer in the Not Submitted list.
            Assert.DoesNotContain(claim, phone.Do("ok"));
        }

        [Fact]
        public void EditedClaimShowsTheChangeInItsDetails()
        {
            var phone = Dashboard();
            phone.Do("tap Claim Status", "tap Not Submitted");
            TapRow(phone, "Claim #500008");
            phone.Do("tap Options", "choose Edit");

            // The entry shows the typed cents as dollars: 6000 becomes $60.00.
            Assert.Contains("entry: \"$0.00\": $60.00", phone.Do("type 8 6000"));
            Assert.Contains("label: $60.00", phone.Do("tap Next", "tap Next", "ok", "tap Save", "ok", "ok"));
        }

        [Fact]
        public void DeletedClaimIsGoneFromTheList()
        {
            var phone = Dashboard();
            phone.Do("tap Claim Status");
            TapRow(phone, "Claim #500008");
            phone.Do("tap Options");

            Assert.Contains("Are you sure you want to delete this claim?", phone.Do("choose Delete"));
            Assert.Contains("Your claim has been deleted.", phone.Do("ok"));
            // "All" lists claims of every status, so the deleted claim cannot be in another tab
            // either.
            Assert.DoesNotContain("Claim #500008", phone.Do("ok", "tap All"));
        }

        [Fact]
        public void ClaimIsPaidFromSeveralAccounts()
        {
            var phone = Dashboard();
            phone.Do("tap Claim Status");
            TapRow(phone, "Claim #500007");
            phone.Do("tap Options", "choose Reimburse Myself");

            // No account has an amount yet, so SUBMIT is refused.
            Assert.Contains("greater than $0.00 for at least one account", phone.Do("tap SUBMIT"));
            // 20000 ($200.00) is more than the claim amount; 10000 plus 5000 ($150.00, split over
            // two accounts) is accepted.
            Assert.Contains("less than or equal to the claim amount", phone.Do("ok", "type 8 20000", "tap SUBMIT"));
            Assert.Contains("Your payment has been submitted.", phone.Do("ok", "type 8 10000", "type 10 5000", "tap SUBMIT"));
            Assert.Matches(@"Claim #500007 \|[^\n]*\| Paid", phone.Do("ok"));
        }

        [Fact]
        public void PayProviderOfAClaimKeepsTheUpdatedAddress()
        {
            var phone = Dashboard();
            phone.Do("tap Claim Status");
            TapRow(phone, "Claim #500007");

            Assert.Contains("\"Address line 1\": 400 Lake Road", phone.Do("tap Options", "choose Pay Provider"));
            // The provider name field is read-only on this path, so the phone reports that it
            // takes no typing.
            Assert.Contains("! it takes no typing", phone.Run("type 3 Other Clinic"));
            Assert.Contains("PayAccountsClaimPage", phone.Do("type 5 410 Lake Road", "tap Next"));
            // Going back and choosing Pay Provider again shows the changed address, so the edit
            // was kept on the claim.
            Assert.Contains("\"Address line 1\": 410 Lake Road", phone.Do("back", "tap Options", "choose Pay Provider"));
            Assert.Matches(@"Claim #500007 \|[^\n]*\| Paid", phone.Do("tap Next", "type 8 15000", "tap SUBMIT", "ok"));
        }
    }
}
