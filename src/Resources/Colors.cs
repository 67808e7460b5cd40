/*
 * Defines the app's shared palette as static read-only values: Color fields parsed once from hex
 * or RGB when the class is first used, and gradient strings that give a color and a stop position
 * for each end. Several fields hold equal values under different names, but each is a separate
 * field, so changing one leaves its twins as they are.
 */
using EvroRa.Controls;
using Xamarin.Forms;

namespace EvroRa.Resources
{
    public static class Colors
    {
        //Static colors

        public static readonly Color TextDisabled = Color.FromHex("#ffffff");
        /// <summary>
        /// Six hex digits give an opaque RGB color. Color.FromHex also reads eight digits as alpha
        /// first and then RGB, and several fields below rely on that.
        /// </summary>
        public static readonly Color Green = Color.FromHex("#8AC329");

        /// <summary>
        /// Same value as GreenBackground and the color in GradientGreenButton. The three are not
        /// linked.
        /// </summary>
        public static readonly Color SynevanDarkGreen = Color.FromHex("#49840D");
        public static readonly Color SynevanGreen = Color.FromHex("#627D32");
        public static readonly Color SynevanRedError = Color.FromHex("#E32315");
        public static readonly Color DarkGrayForms = Color.FromHex("#627184");
        public static readonly Color LightGray = Color.FromHex("#D8D8D8");
        public static readonly Color GrayBackground = Color.FromHex("#D3D3D3");
        public static readonly Color BorderGray = Color.FromHex("#99A6B9");
        public static readonly Color StagesGrayBackground = Color.FromHex("#F8F8F8");
        public static readonly Color StagesGreenIcon = Color.FromHex("#007000");
        public static readonly Color StagesOrangeIcon = Color.FromHex("#C25608");

        public static readonly Color SynevanOrange = Color.FromHex("#E87722");

        public static readonly Color SynevanMenuOrange = Color.FromHex("#C25608");

        public static readonly Color SynevanGray = Color.FromHex("#444444");

        public static readonly Color AlternativeList = Color.FromHex("#F8F8FA");

        public static readonly Color BackgroundSegmentedControl = Color.FromHex("#A1AEB6");
        
        public static readonly Color GreenBackground = Color.FromHex("#49840D");

        public static readonly Color DefaultColor = Color.FromHex("#FFFFFF");

        /// <summary>
        /// Alpha B3 is 179 of 255, about 70 percent opacity. The 66 on the next line is 102 of 255,
        /// or 40 percent.
        /// </summary>
        public static readonly Color TransparentBlack = Color.FromHex("#B3000000");
        public static readonly Color SemiTransparentBlack = Color.FromHex("#66000000");

        // Buttons
        public static readonly string GradientButtonDisabled = "#667689 0%, #667689 100%";

        /// <summary>
        /// Both stops name one color, so the gradient is a flat fill. The pressed variant below
        /// uses alpha 80, which is 128 of 255, so its white is about half see-through.
        /// </summary>
        public static readonly string GradientStandardButton = "#ffffff 0%, #ffffff 100%";

        public static readonly string GradientStandardPressed = "#80ffffff 0%, #80ffffff 100%";

        public static readonly string GradientGreenButton = "#49840D 0%, #49840D 100%";

        public static readonly Color SynevanBlue = Color.FromHex("#316BBE");
        public static readonly Color SynevanSkyBlue = Color.FromHex("#D9F6FA");
        public static readonly Color SynevanGrey = Color.FromHex("#9F9F9F");
        /// <summary>
        /// Alpha 80 gives this red about 50 percent opacity, the same value GradientRedPressed
        /// uses.
        /// </summary>
        public static readonly Color SynevanRed = Color.FromHex("#80DF0C35");
        public static readonly Color SynevanFontColorLightGrey = Color.FromHex("#636363");

        public static readonly Color SynevanFontColorGrey = Color.FromHex("#222222");

        public static readonly Color SynevanFontColorSecondaryGrey = Color.FromHex("#667689");

        public static readonly Color SynevanGreyBorder = Color.FromHex("#979797");
        public static readonly Color SynevanBorderColorGrey = Color.FromHex("#444444");
        public static readonly Color BlueForms = Color.FromHex("#316BBE");

        // Buttons
        public static readonly string GradientBlueButton = "#316BBE 0%, #316BBE 100%";

        public static readonly string GradientBluePressed = "#00396C 0%, #00396C 100%";
        /// <summary>
        /// Half-transparent form of the green button color, made by putting 80 before the same RGB
        /// digits.
        /// </summary>
        public static readonly string GradientGreenPressed = "#8049840D 0%, #8049840D 100%";

        /// <summary>
        /// Alpha 00 makes the fill fully transparent, whatever the RGB digits are.
        /// </summary>
        public static readonly string GradientTransparentButton = "#00FFFFFF 0%, #00FFFFFF 100%";

        public static readonly string GradientRedButton = "#DF0C35 0%, #DF0C35 100%";

        public static readonly string GradientRedPressed = "#80DF0C35 0%, #80DF0C35 100%";

        /// <summary>
        /// FromRgb takes integer channels from 0 to 255 and yields an opaque color.
        /// </summary>
        public static readonly Color TutorialBackground = Color.FromRgb(16, 16, 14);

        public static readonly Color PaymentCardBackground = Color.FromHex("#0f1c29");

        /// <summary>
        /// Alpha C0 is 192 of 255, about 75 percent opacity over a mid gray.
        /// </summary>
        public static readonly Color PopupBackground = Color.FromHex("#C0808080");

        public static readonly Color DarkRed = Color.FromHex("#ba4444");

        public static readonly Color FiveStagesGrey = Color.FromHex("#F8F8F8");
        public static readonly Color FiveStagesGreen = Color.FromHex("#007000");
        public static readonly Color FiveStagesOrange = Color.FromHex("#C25608");
        public static readonly Color FiveStagesWhite = Color.FromHex("#FFFFFF");

        public static readonly Color MetaPlatformsBlue = Color.FromHex("#4267B2");
    }
}
