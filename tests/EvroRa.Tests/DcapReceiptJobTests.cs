/*
 * Runs whole jobs on a TestPhone seeded by TestServer, starting from the signed-in dashboard. Each
 * step string (tap, type, pick, choose, scan, file, date, search) acts on the current screen, and
 * the returned screen text is searched for resource strings. As used here, Do runs several steps
 * and returns the screen after the last one, while Run runs a single step. Steps must follow the
 * order in which the app's pages and alerts appear, with each alert dismissed by ok before the
 * next input.
 */
using System.IO;
using System.Text.RegularExpressions;
using EvroRa.Resources;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The jobs run on the stand-in phone as a member does them: dependent-care
    /// certification, the FSA eligibility scanner and the receipt folder.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class DcapReceiptJobTests
    {
        [Fact]
        public void DependentCareClaimIsCertifiedAndTheSignedAgreementStandsWithIt()
        {
            var phone = TestPhone.AlexOnDashboard();
            // The four-digit zip code makes the first Next fail the provider-details check.
            phone.Do("tap Claim Status", "tap Little Acorns", "tap eCertify Claim", "pick 11 Illinois",
                "type AddressLine1TextBox 44 Oak Street", "type CityTextBox Springfield", "type ZipCode 6270", "type ProviderTextBox care@acorns.example");

            Assert.Contains(Strings.FillProviderDetails, phone.Run("tap Next"));
            // After ok clears the alert, a five-digit zip lets Next pass. The screen must then
            // show the abbreviation of the state picked earlier.
            Assert.Contains("IL", phone.Do("ok", "type ZipCode 62704", "tap Next"));
            // Two more Next taps reach the signing step, which asks for the provider's signature.
            Assert.Contains(Strings.SignDCAP, phone.Do("tap Next", "tap Next"));
            // With no signer's name typed, Next must raise the provider-name prompt.
            Assert.Contains(Strings.TypeProviderName, phone.Do("ok", "tap blank", "tap Next"));
            Assert.Contains(Strings.SignedSuccesfully, phone.Do("ok", "type SignersNameTextBox Pat Acorn", "tap Next", "tap Confirm"));

            // Back on the claim, the counter must read two documents: the certification and the
            // signed agreement.
            Assert.Contains(string.Format(Strings.DocumentsCounter, 2), phone.Do("ok", "back", "tap Little Acorns"));
        }

        [Fact]
        public void ScannerFromSettingsGivesVerdictsForCodesAndNames()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap FSA Eligibility Scanner");

            // Submitting with nothing typed must ask for a code.
            Assert.Contains(Strings.RequestFSACode, phone.Run("tap Submit"));
            // "type 2" fills field 2. Going back between lookups returns to the scanner, so each
            // lookup starts fresh.
            Assert.Contains(Strings.ProductEligible, phone.Do("type 2 099900000017", "tap Submit"));
            Assert.Contains(Strings.ProductNotEligible, phone.Do("back", "type 2 099900000048", "tap Submit"));
            // A word instead of a code searches by product name. The matching product must be
            // listed, and tapping it shows its verdict.
            Assert.Contains("Allergy Relief Tablets", phone.Do("back", "type 2 count", "tap Submit"));
            Assert.Contains(Strings.ProductEligible, phone.Run("tap Allergy Relief"));
        }

        [Fact]
        public void ScannerFromTheHomeBarcodePanelTakesAScan()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("pick 14 3", "tap barcode", "tap Scan");

            // "scan" feeds a barcode as if the camera had read it. The following screen must name
            // the product and give its verdict.
            var screen = phone.Run("scan 099900000031");

            Assert.Contains("Sunscreen SPF 50", screen);
            Assert.Contains(Strings.ProductEligible, screen);
        }

        [Theory]
        [InlineData(nameof(Strings.TakePhoto), "receipt.png")]
        [InlineData(nameof(Strings.Documents), "receipt.pdf")]
        public void TakenPhotoOrPickedDocumentIsSavedAsAReceiptAndListed(string choice, string fileName)
        {
            // A fresh temp folder per run keeps the file path unique for each theory row.
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, fileName);
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var phone = TestPhone.AlexOnDashboard();
            // "choose" takes the localized action-sheet label looked up by resource name. The two
            // theory rows take the camera and the document sources.
            phone.Do("tap MenuButton", "tap My Receipt Folder", "tap Add Document", "choose " + Strings.ResourceManager.GetString(choice), "file " + file, "type ReceiptFileText Pharmacy copay");

            Assert.Contains(Strings.NewReceiptAdded, phone.Run("tap Save"));
            var list = phone.Run("ok");
            Assert.Contains("Pharmacy copay", list);
            // The seeded member starts with three receipts, so the saved one makes the count 4.
            Assert.Contains(Strings.UploadedReceipts + " (4)", list);
        }

        [Fact]
        public void ReceiptFolderLoadsMoreAtItsEndAndKeepsEveryPageOnALayoutChange()
        {
            // Seed adds 22 receipts to the first member, giving 25 together with the three seeded
            // ones.
            var phone = TestPhone.AlexOnDashboard(TestPhone.Start(TestServer.Seed(s =>
            {
                for (var i = 0; i < 22; i++)
                    ((JArray)s["members"][0]["receipts"]).Add(JObject.FromObject(new { id = "R-9" + i, fileName = "Store receipt " + i, uploaded = "today-" + (40 + i), serviceId = 2 }));
            })));

            // The first page holds 20 receipts. Scrolling to the end loads the remaining 5.
            Assert.Contains(Strings.UploadedReceipts + " (20)", phone.Do("tap MenuButton", "tap My Receipt Folder"));
            var all = phone.Run("end");
            Assert.Contains(Strings.UploadedReceipts + " (25)", all);
            // A receipt from the original seed must still be present in the combined list after
            // the extra page loads.
            Assert.Contains("Pharmacy receipt", all);
            // Switching to the list layout must keep all 25 rows, counted by their "row: " prefix,
            // rather than falling back to the first page.
            Assert.Equal(25, Regex.Matches(phone.Run("tap ReceiptListViewButton"), "row: ").Count);
        }

        [Fact]
        public void ReceiptFolderSearchesByLabelAndSortsAsChosen()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap My Receipt Folder");

            // The search matches labels: two receipts contain "invoice" and the pharmacy receipt
            // does not.
            var found = phone.Run("search SearchTextBox invoice");
            Assert.Contains(Strings.Results + " (2)", found);
            Assert.DoesNotContain("Pharmacy receipt", found);
            // Clearing the search and sorting by Date Added must put the pharmacy receipt before
            // the day care invoice. [^$]* matches any character except a dollar sign, newlines
            // included, so it spans the lines between them.
            Assert.Matches("Pharmacy receipt[^$]*Day care invoice", phone.Do("search SearchTextBox", "tap Date Added"));
            // Sorting by Category in the list layout groups the rows, with the dependent-care
            // group first.
            Assert.Matches("group: Dependent care[^$]*Day care[^$]*group: Pharmacy", phone.Do("tap ReceiptListViewButton", "tap Category"));
        }

        [Fact]
        public void RelabelledReceiptStartsAClaimThatCarriesItsImage()
        {
            var phone = TestPhone.AlexOnDashboard();
            // Yesterday's date keeps the service date in the past. The numbered steps fill the
            // claim form's fields and pickers by their place on the screen.
            phone.Do("tap MenuButton", "tap My Receipt Folder", "tap Pharmacy receipt", "tap Edit", "type ReceiptFileText Pharmacy copay March", "tap Save", "choose Reimburse Myself", "tap Dismiss",
                "date 4 " + System.DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "type 6 CVS Pharmacy", "type 8 1234", "tap Next",
                "tap 3", "tap Alex Rivera", "tap 5", "tap Medical", "tap 7", "tap Office visit");

            // The receipt's image is the only document the new claim carries.
            Assert.Contains(string.Format(Strings.DocumentsCounter, 1), phone.Run("tap Next"));
            // The confirmation text contains #number; the captured digits identify the new claim.
            var claim = Regex.Match(phone.Do("tap Confirm", "ok"), @"#(\d+)").Groups[1].Value;
            var claims = phone.Do("tap Home", "tap closecross", "tap Claim Status");
            // Claim Status rows read as "N. row: ... Claim #id". The row number for the new claim
            // is read from the list and then tapped.
            Assert.Contains(string.Format(Strings.DocumentsCounter, 1), phone.Run("tap " + Regex.Match(claims, @"(\d+)\. row: [^\n]*Claim #" + claim).Groups[1].Value));
            // The relabelled receipt stays in the folder after it has been used for a claim.
            Assert.Contains("Pharmacy copay March", phone.Do("back", "tap MenuButton", "tap My Receipt Folder"));
        }

        [Fact]
        public void ReceiptIsViewedThenDeleted()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap My Receipt Folder", "tap Pharmacy receipt");

            // Tapping the image opens the receipt outside the app, which shows up as an "opened: "
            // line.
            Assert.Contains("opened: ", phone.Run("tap secureReceiptImageMobile"));
            // The first Delete asks for confirmation and the second confirms it.
            Assert.Contains(Strings.ReceiptHasBeenDeleted, phone.Do("tap Delete", "tap Delete"));
            var list = phone.Run("tap OK");
            Assert.DoesNotContain("Pharmacy receipt", list);
            // The three seeded receipts, less the deleted one, leave two.
            Assert.Contains(Strings.UploadedReceipts + " (2)", list);
        }
    }
}
