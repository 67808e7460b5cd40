/*
 * Links a stored document's name and path to its claim and charge ids.
 */
namespace EvroRa.Models
{
    public class SavedDocs
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string ClaimId { get; set; }
        public string ChargeId { get; set; }
        public string ClaimIdDecoded { get; set; }
    }
}
