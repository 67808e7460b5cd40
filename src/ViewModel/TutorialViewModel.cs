/*
 * Runs a four-step tutorial; each step has a title, body text and a video path from the platform
 * service. Next and Previous change the step and call SetContent, which picks the strings by
 * Position and builds the video file name from it. Pressing Next on the last step only switches
 * the view to a single get-started state. Skip and LetsGetStarted both call FinishTutorial, which
 * saves the finished flag, stops playback and navigates to the dashboard.
 */
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Dependencies;
using EvroRa.Helpers;
using EvroRa.Model.Navigatable;
using EvroRa.Resources;
using EvroRa.Services;
using Plugin.MediaManager;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class TutorialViewModel : AppViewModel
    {
        public TutorialViewModel()
        {
            PreviousCommand = new RelayCommand(Previous);
            NextCommand = new RelayCommand(Next);
            SkipCommand = new RelayCommand(Skip);
            LetsGetStartedCommand = new RelayCommand(LetsGetStarted);

            _platformService = Resolver.Get<IPlatformService>();
            CrossMediaManager.Current.Repeat = true;
            SetContent();
        }

        /// <summary>
        /// position runs 1 to 4 and is the counter Next and Previous test, while Position runs 0 to
        /// 3 and picks the content. Both always move together, so position equals Position + 1.
        /// </summary>
        private int _position;
        private int position = 1;
        private readonly IPlatformService _platformService;
        protected override PageName PageName => PageName.Tutorial;

        private string _url;
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private Color _skipTextColor = Colors.SynevanBlue;
        public Color SkipTextColor
        {
            get => _skipTextColor;
            set => SetProperty(ref _skipTextColor, value);
        }

        private string _content;
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public int Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        private bool _showLetsGetStarted;
        public bool ShowLetsGetStarted
        {
            get => _showLetsGetStarted;
            set => SetProperty(ref _showLetsGetStarted, value);
        }

        private bool _showBullet = true;
        public bool ShowBullet
        {
            get => _showBullet;
            set => SetProperty(ref _showBullet, value);
        }

        private bool _showPrevious;
        public bool ShowPrevious
        {
            get => _showPrevious;
            set => SetProperty(ref _showPrevious, value);
        }

        private bool _showNext = true;
        public bool ShowNext
        {
            get => _showNext;
            set => SetProperty(ref _showNext, value);
        }

        public RelayCommand LetsGetStartedCommand { get; private set; }

        /// <summary>
        /// CanRun stays off until FinishTutorial completes, so repeated taps can't start a second
        /// navigation.
        /// </summary>
        private async void LetsGetStarted()
        {
            LetsGetStartedCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.GetStarted, PageName);
            await FinishTutorial();
            LetsGetStartedCommand.CanRun = true;
        }

        public RelayCommand NextCommand { get; private set; }

        private void Next()
        {
            NextCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.NextStep, PageName);
            // At the fourth step Position stays at 3 and only visibility changes. Bullets, Next
            // and Previous are hidden and the Skip text turns transparent, leaving only the
            // get-started button.
            if (position >= 4)
            {
                ShowLetsGetStarted = true;
                ShowBullet = false;
                ShowNext = false;
                ShowPrevious = false;
                SkipTextColor = Color.Transparent;
            }
            else
            {
                // Example: from step 2 (position 2, Position 1), Next gives position 3 and
                // Position 2, so SetContent shows FindClaims with tutorial03.mp4.
                position++;
                Position++;
                ShowPrevious = true;
                SetContent();
            }
            NextCommand.CanRun = true;
        }

        public RelayCommand PreviousCommand { get; private set; }

        private void Previous()
        {
            PreviousCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.PreviousStep, PageName);
            // SetContent runs before the check, so the earlier step's content shows in both cases;
            // Previous is hidden only once the first step is reached again.
            position--;
            Position--;
            SetContent();
            if (position == 1)
            {
                ShowPrevious = false;
            }
            PreviousCommand.CanRun = true;
        }

        public RelayCommand SkipCommand { get; private set; }

        private async void Skip()
        {
            SkipCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Skip, PageName);
            await FinishTutorial();
            SkipCommand.CanRun = true;
        }

        /// <summary>
        /// Only Android starts playback here; on other platforms this method does nothing.
        /// </summary>
        public void OnAppearing()
        {
            // Manually call Play on Android. Auto-play doesn't work due to permissions requiremets.
            if (Device.RuntimePlatform == Device.Android)
            {
                PlayTutorial();
            }
        }

        private void PlayTutorial()
        {
            CrossMediaManager.Current.Play(Url);
        }

        /// <summary>
        /// Saves FinishedTutorial before stopping playback and pushing the dashboard. It then
        /// removes this view model from navigation and clears the navigation root.
        /// </summary>
        private async Task FinishTutorial()
        {
            SettingsHelper.SaveSettings("FinishedTutorial", true);
            await CrossMediaManager.Current.Stop();
            await Navigation.PushAsync<DashboardViewModel>(new SourcePageParameter<PageName>(PageName));
            Navigation.Remove(this);
            ClearNavigationRoot();
        }

        private void SetContent()
        {
            switch(Position)
            {
                case 0:
                    Title = Strings.HowToMakePayment;
                    Content = Strings.HowToMakePaymentBody;
                    break;
                case 1:
                    Title = Strings.LookAtYourList;
                    Content = Strings.LookAtYourListBody;
                    break;
                case 2:
                    Title = Strings.FindClaims;
                    Content = Strings.FindClaimsBody;
                    break;
                case 3:
                    Title = Strings.SetupDirect;
                    Content = Strings.SetupDirectContent;
                    break;
            }

            // The file number is Position + 1, so Position 0 gives tutorial01.mp4 and Position 3
            // gives tutorial04.mp4. A Position outside 0 to 3 leaves Title and Content unchanged
            // but still builds a path.
            Url = _platformService.GetResourcePath($"tutorial0{Position + 1}.mp4");
        }
    }
}
