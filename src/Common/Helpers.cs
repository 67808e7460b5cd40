using System.IO;

namespace EvroRa.Common
{
    public static class Helpers
    {
        /// <summary>
        /// Copies the whole of the input, from where it stands, into the output.
        /// </summary>
        public static void CopyStream(Stream input, MemoryStream output)
        {
            input.CopyTo(output);
        }
    }
}
