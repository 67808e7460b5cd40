/*
 * Shows the tutorial view model's pages. Once a TutorialViewModel arrives as binding context, the
 * page listens to its property changes and bounces AnimatedLabel when ShowLetsGetStarted turns
 * true. The first size allocation sets the video's size from its holder and the top safe-area
 * inset, then shows it. Each appearance restarts the view model's video and records a Tutorial
 * analytics event.
 */
using EvroRa.Analytics;
using EvroRa.Dependencies;
using EvroRa.Services;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : ContentPage
    {
        private TutorialViewModel viewModel;
        /// <summary>
        /// Null until the first size allocation; once set, it stops OnSizeAllocated from sizing the
        /// video again.
        /// </summary>
        private Size? _videoViewSize;
        private IPlatformService _platformService;

        public TutorialPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            _videoViewSize = null;
            _platformService = Resolver.Get<IPlatformService>();
        }

        /// <summary>
        /// OnBindingContextChanged
        /// </summary> 
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The binding context is expected to be a TutorialViewModel, and it must be set before
            // the page appears because OnAppearing calls into it.
            viewModel = BindingContext as TutorialViewModel;

            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// ViewModel_PropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the change to true reacts; going back off the last page raises the same name
            // with false, and that is ignored.
            if (e.PropertyName == "ShowLetsGetStarted" && viewModel.ShowLetsGetStarted)
            {
                // The label makes three dips of 4 units: the first takes 400 ms, the later ones 50
                // ms. Each TranslateTo(0, 0) while the label is already at rest holds it for 50
                // ms, so the whole run lasts 400 + 8 × 50 = 800 ms.
                await AnimatedLabel.TranslateTo(0, 4, 400, Easing.CubicOut);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.CubicIn);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.Linear);
                await AnimatedLabel.TranslateTo(0, 4, 50, Easing.CubicOut);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.CubicIn);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.Linear);
                await AnimatedLabel.TranslateTo(0, 4, 50, Easing.CubicOut);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.CubicIn);
                await AnimatedLabel.TranslateTo(0, 0, 50, Easing.Linear);
            }
        }

        /// <summary>
        /// OnSizeAllocated
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            //Width & Height Aspect ratio is 0.4897314376

            if (!_videoViewSize.HasValue)
            {
                // Uses the holder's measured height, not the height argument. Example: a holder
                // 800 high with a top inset of 44 gives a video 756 high and about 370.24 wide.
                var videoHeight = VideoHolderView.Height - _platformService.SafeAreaInsets.Top;
                _videoViewSize = new Size(videoHeight * 0.4897314376, videoHeight);
                VideoView.HeightRequest = _videoViewSize.Value.Height;
                VideoView.WidthRequest = _videoViewSize.Value.Width;
                VideoView.IsVisible = true;
            }
        }

        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restarts the video for the current page each time the page is shown.
            viewModel.OnAppearing();

            // Analytics
            AnalyticsHelper.Track(PageName.Tutorial);
        }
    }
}
