/*
 * Returns fixed sample objects: a claim details header, a step 1 header made by formatting
 * Strings.PaymentStep1HeaderText with "User", and a step 2 sample flagged for ancillary benefits
 * with three sample documents. Each property is an anonymous-type object built anew on every read,
 * so its members can only be reached by name, for example through binding.
 */
using System.Collections.ObjectModel;
using EvroRa.Resources;

namespace EvroRa
{
    public static class DesignModeData
    {
        public static object ClaimDetails => new
        {
            HeaderText = "DOCUMENTS(3)"
        };
        
        public static object PaymentProcessStep1 => new
        {
            HeaderText = string.Format(Strings.PaymentStep1HeaderText, "User")
        };

        public static object PaymentProcessStep2 => new
        {
            HeaderText = "DOCUMENTS (3)",
            ClaimingAncillaryBenefits = true,
            AncillaryBenefitsDocument = new ObservableCollection<object>
            {
                new { AncillaryId = "", AncillaryName = "IMG_0123", ImagePaths = "pdf_file.png"},
                new { AncillaryId = "", AncillaryName = "login_bg", ImagePaths = "login_bg.png" },
                new { AncillaryId = "", AncillaryName = "IMG_0456", ImagePaths = "pdf_file.png"}
            }
        };
    }
}
