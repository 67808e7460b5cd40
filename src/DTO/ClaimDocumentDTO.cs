/*
 * Carries one page of a claim document as raw bytes together with its file extension.
 */
namespace EvroRa.DTO
{
    public class ClaimDocumentDTO : BaseDto
    {
        public int PageNumber { get; set; }

        public byte[] DocumentBytes { get; set; }

        public string FileExtension { get; set; }
    }
}
