using System.Linq;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Finds emoji and pictographs in text typed into entries; letters with accents are allowed.
    /// </summary>
    public static class EmoticonHelper
    {
        /// <summary>
        /// True when the text holds an emoji or pictograph: any character outside the Basic
        /// Multilingual Plane (a surrogate pair), a symbol or dingbat from U+2600-U+27BF, or the
        /// joiner and selector that build emoji sequences. Null or empty text has none.
        /// </summary>
        public static bool HasUnsupportedCharacter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            return text.Any(c => char.IsSurrogate(c)
                || (c >= '\u2600' && c <= '\u27BF')
                || c == '\u200D'
                || c == '\uFE0F');
        }
    }
}
