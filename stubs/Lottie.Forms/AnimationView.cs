// Stand-in for AnimationView of the Lottie.Forms package: a view that plays a Lottie animation
// file. Without a renderer nothing moves; it keeps the animation's name and whether it plays.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>Plays the Lottie animation named by Animation.</summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(
            nameof(Animation), typeof(string), typeof(AnimationView), null,
            propertyChanged: (b, o, n) => ((AnimationView)b).UpdateIsPlaying());

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(AnimationView), false,
            propertyChanged: (b, o, n) => ((AnimationView)b).UpdateIsPlaying());

        public static readonly BindableProperty LoopProperty = BindableProperty.Create(
            nameof(Loop), typeof(bool), typeof(AnimationView), false);

        static readonly BindablePropertyKey IsPlayingPropertyKey = BindableProperty.CreateReadOnly(
            nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);

        public static readonly BindableProperty IsPlayingProperty = IsPlayingPropertyKey.BindableProperty;

        /// <summary>The animation file (e.g. "scroll.json") among the app's assets.</summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Whether the animation starts as soon as it is set.</summary>
        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>Whether the animation starts over when it ends.</summary>
        public bool Loop
        {
            get => (bool)GetValue(LoopProperty);
            set => SetValue(LoopProperty, value);
        }

        /// <summary>Whether the animation is playing: it has one and AutoPlay is on.</summary>
        public bool IsPlaying => (bool)GetValue(IsPlayingProperty);

        void UpdateIsPlaying() => SetValue(IsPlayingPropertyKey, AutoPlay && !string.IsNullOrEmpty(Animation));
    }
}
