/*
 * Wraps a document attached to a claim, built either from a local file or from a picked
 * FileResult, behind one shape with a name, path, thumbnail and type. Each public constructor
 * first runs the private one to get a fresh GUID id, then stores a delegate that reads the bytes
 * later; GetBytes just awaits that delegate. GetFileSize reads the length from disk through Path
 * and reports any failure to App Center, returning an empty string.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using EvroRa.Common;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace EvroRa.Models
{
    public class ClaimDocument
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }        
        public string Thumbnail { get; set; }
        public ClaimDocumentType Type { get; set; }

        /// <summary>
        /// Set by each public constructor, so the file is read only when GetBytes is called, not
        /// when the document is created.
        /// </summary>
        private readonly Func<Task<byte[]>> _getBytes;

        private ClaimDocument()
        {
            Id = Guid.NewGuid().ToString();
        }

        public ClaimDocument(Common.File file) : this()
        {
            Name = file.NameWithoutExtension;
            Path = file.FullPath;
            // A PDF mime type selects the Pdf type and the bundled pdf icon as thumbnail; any
            // other type is treated as an image that previews from its own path.
            Type = file.GetMimeType() == "application/pdf" ? ClaimDocumentType.Pdf : ClaimDocumentType.Image;
            Thumbnail = file.GetMimeType() == "application/pdf" ? "pdf_file.png" : file.FullPath;
            _getBytes = async () => await file.GetDataAsync();
        }

        public ClaimDocument(FileResult fileResult) : this()
        {
            Name = System.IO.Path.GetFileNameWithoutExtension(fileResult.FileName);
            Path = fileResult.FullPath;
            // A picked result is always taken as a PDF here, without checking its mime type.
            Type = ClaimDocumentType.Pdf;
            Thumbnail = "pdf_file.png";
            _getBytes = async () =>
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The read stream is copied fully into memory so the caller gets a plain byte
                    // array.
                    var stream = await fileResult.OpenReadAsync();
                    Common.Helpers.CopyStream(stream, memoryStream);
                    return memoryStream.ToArray();
                }
            };
        }

        public async Task<byte[]> GetBytes()
        {
            return await _getBytes();
        }

        public string GetFileSize()
        {
            try
            {
                FileInfo fileInfo = new FileInfo(Path);
                var size = FileSizeFormatter.FormatSize(fileInfo.Length);
                return size;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "name", Name },
                    { "path", Path },
                    { "Id", Id }
                });
            }
            // Reached only when reading the size threw, for example when Path is null or the file
            // no longer exists.
            return string.Empty;
        }

    }
}
