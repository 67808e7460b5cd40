/*
 * Lists image resource names as plain strings, without path or file extension, for code elsewhere
 * to load. Nothing here checks that a matching image exists, so a misspelled or renamed asset is
 * not caught in this class.
 */
using EvroRa.Common;

namespace EvroRa.Resources
{
    public static class Images
    {
        // Static images
        public static readonly string SplashBackground = "splashbg";
        /// <summary>
        /// Field names and their values often differ, as here and with SettingsIcon, set_arrowIcon
        /// and BiometryIcon, so search by the string value when renaming an image file.
        /// </summary>
        public static readonly string CheckCircleIco = "circletikBlack";
        public static readonly string AcceptIco = "accept";
        public static readonly string Back = "back";
        public static readonly string PadlockWhiteIco = "padlock";
        public static readonly string PadlockGrayIco = "padlockGray";
        public static readonly string HsaFsaMarketingLogo = "marketing_hsa_fsa_logo";
        public static readonly string CardIcon = "card_icon";
        public static readonly string SynevanLogo = "synevan_logo";
        /// <summary>
        /// ShowPasswordOn names the "show" image and ShowPasswordOff names the "hide" image, so
        /// keep the pair in step if either asset changes.
        /// </summary>
        public static readonly string ShowPasswordOn = "show";
        public static readonly string ShowPasswordOff = "hide";
        public static readonly string TouchIdIco = "touchID_icon";
        public static readonly string BiometricIcon = "biometricIcon";
        public static readonly string FaceIcon = "faceIcon";
        public static readonly string CrossIcon = "cross_black";
        public static readonly string SettingsIcon = "menu";
        public static readonly string UpArrow = "top_arrow";
        public static readonly string DownArrow = "down_arrow";
        public static readonly string BarcodeIcon = "barcode";
        public static readonly string LockCircleIco = "circlepadlockBlack";
        public static readonly string CircleHandsIco = "handshake";
        public static readonly string CalendarGrayIco = "calendarGray";
        public static readonly string CloseCrossIco = "closecross";
        public static readonly string ScrollRight = "scroll_right";
        public static readonly string ScrollLeft = "scroll_left";
		public static readonly string IncompleteIcon = "status_incomplete";
		public static readonly string ProcessingIcon = "status_processing";
		public static readonly string PaidIcon = "status_paid";
        public static readonly string ReadyForAction = "readyforaction";
		public static readonly string TakeActionIcon = "status_take_action";
		public static readonly string set_arrowIcon = "right_arrow";
        /// <summary>
        /// Separate from TouchIdIco, BiometricIcon and FaceIdIco, each of which names a different
        /// image file.
        /// </summary>
        public static readonly string BiometryIcon = "touchIdCircleGray";

        public static readonly string FilterIcon = "filter";

        public static readonly string FaceIdIco = "faceid";
        public static readonly string CameraIco = "ic_camera";
        public static readonly string ImageLoadingIco = "loading";
    }
}
