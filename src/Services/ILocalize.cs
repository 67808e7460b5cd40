using System.Globalization;

namespace EvroRa.Services
{
    /// <summary>
    /// The device's language (a platform provides it).
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo culture);
    }
}
