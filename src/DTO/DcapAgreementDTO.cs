namespace EvroRa.DTO
{
    /// <summary>
    /// Gathers the member and provider names, the provider signature, and the claim and provider
    /// details for one agreement. Does not derive from BaseDto.
    /// </summary>
    public class DcapAgreementDTO
    {
        public string MemberName { get; set; }

        public string ProviderSignature { get; set; }

        public string ProviderName { get; set; }

        public string ProviderPrintedName { get; set; }

        public ClaimInformationDTO ClaimInformationDTO { get; set; }

        public ProviderDetailsDTO ProviderDetailsDTO { get; set; }
    }
}
