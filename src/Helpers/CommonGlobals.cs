using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Facts about the device and the app, handed to Globals.SetGlobals by whoever hosts the app.
    /// What Xamarin.Forms knows (screen sizes, platform) and what the app can keep itself (a device
    /// id, its version) is filled in here; a platform overrides the rest (model, maker, OS
    /// version).
    /// </summary>
    public abstract class CommonGlobals
    {
        private const string DeviceUniqueIdKey = "DeviceUniqueId";

        /// <summary>
        /// An id for this install, made on first use and kept in Preferences, so the server sees
        /// the same device on every sign-in.
        /// </summary>
        public virtual string DeviceUniqueId
        {
            get
            {
                var id = Preferences.Get(DeviceUniqueIdKey, null);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    Preferences.Set(DeviceUniqueIdKey, id);
                }
                return id;
            }
        }

        /// <summary>
        /// "IPhone" or "Android", as the server's login calls expect.
        /// </summary>
        public virtual string DeviceType => Keys.PlatformDevice;

        /// <summary>
        /// The app's version.
        /// </summary>
        public virtual string AppVersion => typeof(CommonGlobals).Assembly.GetName().Version.ToString();

        public virtual string Model => null;

        public virtual string Manufacturer => null;

        public virtual string OSVersion => null;

        /// <summary>
        /// Screen width in pixels.
        /// </summary>
        public virtual double ScreenWidth => Device.Info.PixelScreenSize.Width;

        /// <summary>
        /// Screen height in pixels.
        /// </summary>
        public virtual double ScreenHeight => Device.Info.PixelScreenSize.Height;

        /// <summary>
        /// Screen width in device-independent units.
        /// </summary>
        public virtual double LogicalScreenWidth => Device.Info.ScaledScreenSize.Width;

        /// <summary>
        /// Screen height in device-independent units.
        /// </summary>
        public virtual double LogicalScreenHeight => Device.Info.ScaledScreenSize.Height;
    }
}
