namespace EvroRa.Helpers
{
    /// <summary>
    /// The device and app facts the app reads anywhere, from the CommonGlobals set at start. Until
    /// SetGlobals is called, texts read null and sizes 0.
    /// </summary>
    public static class Globals
    {
        private static CommonGlobals _globals;

        /// <summary>
        /// True once SetGlobals has been given the device's facts.
        /// </summary>
        public static bool HasGlobals => _globals != null;

        public static void SetGlobals(CommonGlobals globals)
        {
            _globals = globals;
        }

        public static string DeviceUniqueId => _globals?.DeviceUniqueId;

        public static string DeviceType => _globals?.DeviceType;

        public static string AppVersion => _globals?.AppVersion;

        public static string Model => _globals?.Model;

        public static string Manufacturer => _globals?.Manufacturer;

        public static string OSVersion => _globals?.OSVersion;

        /// <summary>
        /// Screen width in pixels (e.g. 1125 on an iPhone X).
        /// </summary>
        public static double ScreenWidth => _globals?.ScreenWidth ?? 0;

        /// <summary>
        /// Screen height in pixels.
        /// </summary>
        public static double ScreenHeight => _globals?.ScreenHeight ?? 0;

        public static double LogicalScreenWidth => _globals?.LogicalScreenWidth ?? 0;

        public static double LogicalScreenHeight => _globals?.LogicalScreenHeight ?? 0;
    }
}
