using System.IO;
using EvroRa.Resources;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// Issue 10's jobs, run on the stand-in phone as a member does them: dependent-care
    /// certification, the FSA eligibility scanner and the receipt folder.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class DcapReceiptJobTests
    {
        [Fact]
        public void DependentCareClaimIsCertifiedAndTheSignedAgreementStandsWithIt()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap Claim Status", "tap Little Acorns", "tap eCertify Claim", "pick 11 Illinois",
                "type AddressLine1TextBox 44 Oak Street", "type CityTextBox Springfield", "type ZipCode 6270", "type ProviderTextBox care@acorns.example");

            Assert.Contains(Strings.FillProviderDetails, phone.Run("tap Next"));
            Assert.Contains("IL", phone.Do("ok", "type ZipCode 62704", "tap Next"));
            Assert.Contains(Strings.SignDCAP, phone.Do("tap Next", "tap Next"));
            Assert.Contains(Strings.TypeProviderName, phone.Do("ok", "tap blank", "tap Next"));
            Assert.Contains(Strings.SignedSuccesfully, phone.Do("ok", "type SignersNameTextBox Pat Acorn", "tap Next", "tap Confirm"));

            Assert.Contains(string.Format(Strings.DocumentsCounter, 2), phone.Do("ok", "back", "tap Little Acorns"));
        }

        [Fact]
        public void ScannerFromSettingsGivesVerdictsForCodesAndNames()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap FSA Eligibility Scanner");

            Assert.Contains(Strings.RequestFSACode, phone.Run("tap Submit"));
            Assert.Contains(Strings.ProductEligible, phone.Do("type 2 099900000017", "tap Submit"));
            Assert.Contains(Strings.ProductNotEligible, phone.Do("back", "type 2 099900000048", "tap Submit"));
            Assert.Contains("Allergy Relief Tablets", phone.Do("back", "type 2 count", "tap Submit"));
            Assert.Contains(Strings.ProductEligible, phone.Run("tap Allergy Relief"));
        }

        [Fact]
        public void ScannerFromTheHomeBarcodePanelTakesAScan()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("pick 14 3", "tap barcode", "tap Scan");

            var screen = phone.Run("scan 099900000031");

            Assert.Contains("Sunscreen SPF 50", screen);
            Assert.Contains(Strings.ProductEligible, screen);
        }

        [Theory]
        [InlineData(nameof(Strings.TakePhoto), "receipt.png")]
        [InlineData(nameof(Strings.Documents), "receipt.pdf")]
        public void TakenPhotoOrPickedDocumentIsSavedAsAReceiptAndListed(string choice, string fileName)
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, fileName);
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap My Receipt Folder", "tap Add Document", "choose " + Strings.ResourceManager.GetString(choice), "file " + file, "type ReceiptFileText Pharmacy copay");

            Assert.Contains(Strings.NewReceiptAdded, phone.Run("tap Save"));
            var list = phone.Run("ok");
            Assert.Contains("Pharmacy copay", list);
            Assert.Contains(Strings.UploadedReceipts + " (4)", list);
        }

        [Fact]
        public void ReceiptIsViewedThenDeleted()
        {
            var phone = TestPhone.AlexOnDashboard();
            phone.Do("tap MenuButton", "tap My Receipt Folder", "tap Pharmacy receipt");

            Assert.Contains("opened: ", phone.Run("tap secureReceiptImageMobile"));
            Assert.Contains(Strings.ReceiptHasBeenDeleted, phone.Do("tap Delete", "tap Delete"));
            var list = phone.Run("tap OK");
            Assert.DoesNotContain("Pharmacy receipt", list);
            Assert.Contains(Strings.UploadedReceipts + " (2)", list);
        }
    }
}
