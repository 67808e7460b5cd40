/*
 * Exposes named font sizes that live in the application's resource dictionary, so code can read
 * them as typed PointFontSize values. Every getter follows one pattern: it looks up a fixed key in
 * Application.Current.Resources on each read and casts the result. Nothing is cached, so a value
 * replaced in the dictionary is seen on the next read.
 */
using EvroRa.Controls.Extended;
using Xamarin.Forms;

namespace EvroRa.Resources
{
    public static class FontSizes
    {

		public static PointFontSize FontSizeXSmall
        {
			get
			{
                // Needs Application.Current to be set and its resources to hold this key with a
                // PointFontSize value. The cast throws on any other type, so read these only after
                // the dictionary is loaded.
                return (PointFontSize)(Application.Current.Resources["FontSizeXSmall"]);
			}
        }



		public static PointFontSize FontSizeSmall1
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeSmall1"]);
			}
		}

		public static PointFontSize FontSizeSmall2
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeSmall2"]);
			}
		}

		public static PointFontSize FontSizeMedium1
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeMedium1"]);
			}
		}

		public static PointFontSize FontSizeMedium2
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeMedium2"]);
			}
		}

		public static PointFontSize FontSizeLarge1
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeLarge1"]);
			}
		}

		public static PointFontSize FontSizeXXSmall
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeXXSmall"]);
			}
		}

		public static PointFontSize FontSizeLarge2
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeLarge2"]);
			}
		}

		public static PointFontSize FontSizeNumPad
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeNumPad"]);
			}
		}

		public static PointFontSize FontSizeXLarge
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeXLarge"]);
			}
		}

		public static PointFontSize FontSizeXXLarge
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeXXLarge"]);
			}
		}

        public static PointFontSize FontSizeXXXLarge
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizeXXXLarge"]);
			}
		}

		public static PointFontSize FontSizePrivacyTitleText
		{
			get
			{
				return (PointFontSize)(Application.Current.Resources["FontSizePrivacyTitleText"]);
			}
		}
    }
}
