/*
 * A claim-document record that keeps the received date both as text and as a DateTime; nothing
 * here keeps the two in step.
 */
using System;
namespace EvroRa
{
    public class ClaimDocs
    {
        public string imageId { get; set; }

        public int numberOfDocs { get; set; }

        public string recievedDate { get; set; }

        public DateTime receivedDateFormatted { get; set; }
    }
}
