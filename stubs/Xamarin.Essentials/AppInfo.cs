// Stand-in for the Xamarin.Essentials package: the app's build number.
using System.Reflection;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Facts about the installed app.
    /// </summary>
    public static class AppInfo
    {
        private static string _buildString;

        /// <summary>
        /// The build number. Defaults to the version of the program that hosts the app (the
        /// stand-in phone); the phone or tests may set it.
        /// </summary>
        public static string BuildString
        {
            get => _buildString ?? Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0";
            set => _buildString = value;
        }
    }
}
