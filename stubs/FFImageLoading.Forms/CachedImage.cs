// Stand-in for CachedImage of the FFImageLoading.Forms package: an Image (so Source and Aspect
// bind as on Image) with the caching options the app sets. Nothing is downloaded or cached here:
// no renderer draws it.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>An image that shows LoadingPlaceholder until Source is loaded.</summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(
            nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        /// <summary>Whether the image is decoded at the size of the view instead of its own.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        /// <summary>What is shown while Source loads.</summary>
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }
    }
}
