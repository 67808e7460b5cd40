// Stand-in for VideoView of the Plugin.MediaManager.Forms package. TutorialPage.xaml looks for it
// in the app assembly (xmlns ...;assembly=EvroRa), so this file is compiled into EvroRa, not into
// the Plugin.MediaManager stand-in. No video plays here: it holds what it would show.
using Xamarin.Forms;

namespace Plugin.MediaManager.Forms
{
    /// <summary>How the video fits the view.</summary>
    public enum VideoAspectMode
    {
        None,
        AspectFit,
        AspectFill,
        Fill
    }

    /// <summary>A view that shows the video at Source.</summary>
    public class VideoView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(object), typeof(VideoView), null);

        public static readonly BindableProperty AspectModeProperty = BindableProperty.Create(
            nameof(AspectMode), typeof(VideoAspectMode), typeof(VideoView), VideoAspectMode.AspectFit);

        /// <summary>The video: its address or path.</summary>
        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>How the video fits the view.</summary>
        public VideoAspectMode AspectMode
        {
            get => (VideoAspectMode)GetValue(AspectModeProperty);
            set => SetValue(AspectModeProperty, value);
        }
    }
}
