using System.Linq;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Limits text to the characters the claims back end accepts in free-text fields.
    /// </summary>
    public static class CharLimiter
    {
        /// <summary>
        /// The text with every non-ASCII character removed, so comparing it with the input tells
        /// whether the input was plain ASCII. For example "Caf&#233; 12" gives "Caf 12".
        /// </summary>
        public static string PureAscii(string text)
        {
            return new string(text.Where(c => c <= '\u007F').ToArray());
        }
    }
}
