// Stand-in for the Xamarin.Essentials package: a file on the phone, as a picker hands it back.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file given by its full path.
    /// </summary>
    public class FileBase
    {
        public FileBase(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException(nameof(fullPath));
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        /// <summary>
        /// The file's full path.
        /// </summary>
        public string FullPath { get; }

        /// <summary>
        /// The file's name with its extension.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    /// <summary>
    /// A file the user picked.
    /// </summary>
    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }
}
