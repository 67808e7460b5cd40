using Newtonsoft.Json;

namespace EvroRa.Helpers
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as JSON (Newtonsoft's default settings), e.g. for an analytics event.
        /// </summary>
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
