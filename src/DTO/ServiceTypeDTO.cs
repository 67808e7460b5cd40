/*
 * Describes one service type by id, section and name, with flags for whether dependent claims and
 * paying a provider are allowed.
 */
using EvroRa.Services;

namespace EvroRa.DTO
{
    public class ServiceTypeDTO : BaseDto
    {
        public string ServiceTypeId { get; set; }
        public string SectionName { get; set; }
        public string Name { get; set; }
        public bool AllowsDependentClaim { get; set; }
        public bool AllowPayProvider { get; set; }
        public bool AllowPayProviderOnServiceType { get; set; }
    }
}
