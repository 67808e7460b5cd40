using EvroRa.Services.Interface;

namespace EvroRa.Services
{
    /// <summary>
    /// An IFontService implementation that declares no members of its own.
    /// </summary>
    public class FontService : IFontService
    {
    }
}
