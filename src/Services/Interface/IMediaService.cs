/*
 * Declares one async media request, chosen by a MediaOptions value.
 */
using System.Threading.Tasks;
using EvroRa.Enums;

namespace EvroRa.Services.Interface
{
    public interface IMediaService
    {
        Task GetMediaAsync(MediaOptions option);
    }
}
