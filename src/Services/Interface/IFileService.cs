using System.IO;
using System.Threading.Tasks;

namespace EvroRa.Services.Interface
{
    /// <summary>
    /// Files on the phone (a platform provides it).
    /// </summary>
    public interface IFileService
    {
        Task<Common.File> LoadFileAsync(string path);
        Task SaveFileAsync(Common.File file);
        byte[] ConvertStreamToByteArray(Stream stream);
    }
}
