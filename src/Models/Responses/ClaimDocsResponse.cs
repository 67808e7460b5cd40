/*
 * API response describing claim documents: an image id, a document count and a received date as
 * text.
 */
namespace EvroRa.Models.Responses {
    using EvroRa.DTO;
    using EvroRa.Services;

    public class ClaimDocsResponse : ApiResponse
    {
        public string ImageID { get; set; }

        public int NumberOfDocs { get; set; }

        public string RecievedDate { get; set; }
    }
}
