using Xamarin.Forms;

namespace EvroRa.Common
{
    /// <summary>
    /// Picks the value meant for the platform the app runs on.
    /// </summary>
    public static class ForPlatform
    {
        public static T Get<T>(T iOS, T android, T uwp)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return uwp;
            }
        }
    }
}
