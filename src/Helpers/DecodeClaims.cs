using System;
using System.Text;

namespace EvroRa.Helpers
{
    /// <summary>
    /// The server sends claim and charge ids encoded: Base64 of the id's UTF-8 text. Decoded, a
    /// charge id is a number (the claim documents call sends it as a long).
    /// </summary>
    public static class DecodeClaims
    {
        /// <summary>
        /// The plain id shown to the user and sent where a decoded id is needed; for example
        /// "MTIzNDU=" gives "12345". Throws on null or on text that is not Base64.
        /// </summary>
        public static string DecodeClaimId(string encodedId)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encodedId));
        }
    }
}
