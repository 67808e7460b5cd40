/*
 * Pairs a filter key with the text shown for it, both set by the constructor.
 */
namespace EvroRa.Models
{
    public class Filter
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }

        public Filter(string key, string displayName)
        {
            Key = key;
            DisplayName = displayName;
        }
    }
}
