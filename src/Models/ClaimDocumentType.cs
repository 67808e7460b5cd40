/*
 * Names the two kinds of claim document: an image or a PDF.
 */
namespace EvroRa.Models
{
    public enum ClaimDocumentType
    {
        Image,
        Pdf
    }
}
