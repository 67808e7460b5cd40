using System.Collections.Generic;
using EvroRa.Enums;

namespace EvroRa.DTO
{
    /// <summary>
    /// Employer-level feature switches. A Disable* flag set to true turns its feature off, while
    /// ShowCommunicationPreferences works the opposite way. Since bools default to false, features
    /// stay enabled unless set.
    /// </summary>
    public class EmployerSettingsDTO : BaseDto
    {
        public bool DisableProfileUpdates { get; set; }

        public bool DisableDependentUpdates { get; set; }

        public bool DisablePayProvider { get; set; }

        public bool DisableDisplayChat { get; set; }

        public bool DisablePaymentCardLink { get; set; }

        public bool ShowCommunicationPreferences { get; set; }

        public bool DisableDcapEcertify { get; set; }

        public bool DisableEmailOptionInMfa { get; set; }

        public bool DisableReimburseMyself { get; set; }

        public bool DisableDocumentUpload { get; set; }

        public EmployerExperience EmployerExperience { get; set; }

        public List<MarketingCampaign> MarketingCampaigns { get; set; }
    }

    /// <summary>
    /// Identifies one marketing campaign by id and type. Does not derive from BaseDto.
    /// </summary>
    public class MarketingCampaign
    {
        public string Id { get; set; }

        public string Type { get; set; }
    }
}
