/*
 * Builds font family strings. Most go through DecorateFontName, which hands ForPlatform.Get three
 * forms of one font and keeps whichever form it returns.
 */
using Xamarin.Forms;

namespace EvroRa.Resources
{
    public static class Fonts
    {
        /// <summary>
        /// For "SFProText-Bold" the three forms are "SFProText-Bold", "fonts/SFProText-Bold.otf"
        /// and "/Assets/fonts/SFProText-Bold.otf#SFProText-Bold". The file must be an .otf under a
        /// fonts folder.
        /// </summary>
        static string DecorateFontName(string fontFileName, string fontName)
        {
            return EvroRa.Common.ForPlatform.Get(fontName, $"fonts/{fontFileName}.otf",
                $"/Assets/fonts/{fontFileName}.otf#{fontName}");
        }

        public static readonly string SFBold = DecorateFontName("SFProText-Bold", "SFProText-Bold");
        public static readonly string SFBoldItalic = DecorateFontName("SFProText-BoldItalic", "SFProText-BoldItalic");
        public static readonly string SFLight = DecorateFontName("SFProText-Light", "SFProText-Light");
        public static readonly string SFLightItalic = DecorateFontName("SFProText-LightItalic", "SFProText-LightItalic");
        public static readonly string SFRegular = DecorateFontName("SFProText-Regular", "SFProText-Regular");
        public static readonly string SFSemibold = DecorateFontName("SFProText-Semibold", "SFProText-Semibold");
        public static readonly string SFSemiboldItalic = DecorateFontName("SFProText-SemiboldItalic", "SFProText-SemiboldItalic");
        /// <summary>
        /// These two skip DecorateFontName, so the same bare name is used on every platform.
        /// </summary>
        public static readonly string FrutigerBold = "FrutigerBold";
        public static readonly string Frutiger = "Frutiger";
    }
}
