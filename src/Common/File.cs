using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvroRa.Common
{
    /// <summary>
    /// A file the app attaches or shows: its path, and its bytes when they are held in memory or
    /// behind an open stream.
    /// </summary>
    public class File
    {
        private Stream _stream;

        public string FullPath { get; private set; }
        public byte[] Data { get; set; }

        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(FullPath);

        public static File FromData(string fullPath, byte[] data)
        {
            return new File { FullPath = fullPath, Data = data };
        }

        public static File FromStreamFile(FileStream stream, string fullPath)
        {
            return new File { FullPath = fullPath, _stream = stream };
        }

        /// <summary>
        /// Opens the document at the address: a local file, or a download.
        /// </summary>
        public static async Task<Stream> DownloadUri(Uri uri)
        {
            if (uri.IsFile)
                return System.IO.File.OpenRead(uri.LocalPath);

            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri));
            }
        }

        public string GetMimeType()
        {
            switch (Path.GetExtension(FullPath)?.ToLowerInvariant())
            {
                case ".pdf":
                    return "application/pdf";
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                default:
                    return "application/octet-stream";
            }
        }

        /// <summary>
        /// The bytes held, else those of the stream (read once and kept), else the file's.
        /// </summary>
        public async Task<byte[]> GetDataAsync()
        {
            if (Data == null && _stream != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    await _stream.CopyToAsync(memoryStream);
                    _stream.Dispose();
                    _stream = null;
                    Data = memoryStream.ToArray();
                }
            }
            return Data ?? System.IO.File.ReadAllBytes(FullPath);
        }
    }
}
