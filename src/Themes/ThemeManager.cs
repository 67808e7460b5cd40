using System;
using Xamarin.Forms;

namespace EvroRa.Themes
{
    /// <summary>
    /// Puts a theme (a ResourceDictionary class in this namespace, such as Default) into the app
    /// resources, where the pages' StaticResource and DynamicResource styles and font sizes are
    /// looked up.
    /// </summary>
    public static class ThemeManager
    {
        static ResourceDictionary _currentTheme;

        /// <summary>
        /// Loads the theme with this name into Application.Current.Resources, in place of the
        /// theme loaded before; elements bound with DynamicResource take the new values.
        /// </summary>
        public static void ChangeTheme(string themeName)
        {
            var application = Application.Current
                ?? throw new InvalidOperationException("The theme is loaded into the running application; there is none yet.");

            var themeType = typeof(ThemeManager).Assembly.GetType($"{typeof(ThemeManager).Namespace}.{themeName}");
            if (themeType == null || !typeof(ResourceDictionary).IsAssignableFrom(themeType))
                throw new ArgumentException($"There is no theme named '{themeName}'.", nameof(themeName));

            var theme = (ResourceDictionary)Activator.CreateInstance(themeType);

            var merged = application.Resources.MergedDictionaries;
            if (_currentTheme != null)
                merged.Remove(_currentTheme);
            merged.Add(theme);
            _currentTheme = theme;
        }
    }
}
