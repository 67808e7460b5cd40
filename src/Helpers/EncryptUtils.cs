using System;
using EvroRa.Security.RNCryptor;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Builds web addresses whose session details travel encrypted (RNCryptor v2 with a password
    /// the server shares), so the session id never shows in a plain address.
    /// </summary>
    public static class EncryptUtils
    {
        private const string Password = "YOUR_URL_ENCRYPTION_PASSWORD";

        /// <summary>
        /// The text encrypted, Base64 and escaped so it can end a web address as it is.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            return Uri.EscapeDataString(new Encryptor().Encrypt(plainText, Password));
        }

        /// <summary>
        /// The address of an employer web page (e.g. "hpcfaq", "nbtstatements") under
        /// AppConfig.Url, signed in with the given employee and session: its "data" value is the
        /// encrypted "sessionId=...&amp;jobId=...".
        /// </summary>
        public static string BuildEncryptedUrl(string page, string employeeId, string sessionId)
        {
            return $"{AppConfig.Url}/portal/mobile/{page}?data={Encrypt($"sessionId={sessionId}&jobId={employeeId}")}";
        }
    }
}
