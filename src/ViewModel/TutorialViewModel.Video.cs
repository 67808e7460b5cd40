/*
 * Drives a six-page tutorial in which Index selects the entry of the parallel Titles, Content,
 * ShowBullets and Positions lists, and the visibility flags are computed from Index and
 * Titles.Count. Next and Previous pause and rewind the shared media manager, move Index, call
 * ResetVideo, then raise change notifications for the computed flags. ResetVideo re-hooks the
 * media events, works out from the page's text and index how long the video may play, and starts
 * playback. On the last page, Next and Let's get started call SkipTapped; Skip only raises
 * ShowSkipPopup.
 */
using EvroRa.Controls;
using EvroRa.Pages;
using EvroRa.Resources;
using EvroRa.Services;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using SampleApp.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class TutorialViewModel : BaseViewModel
    {

        public TimeSpan? TotalDuration { get; set; }

        /// <summary>
        /// One instance is shared by every page; each navigation rewinds and replays it.
        /// </summary>
        private IMediaManager mediaManager = CrossMediaManager.Current;

        public Command PreviousCommand { get; }
        public Command NextCommand { get; }
        public Command LetsGetStartedCommand { get; }

        public Command SkipCommand { get; }

        public int Index { get; set; }
        public List<string> ImageUrls { get; set; }
        public List<string> Titles { get; set; }
        public List<string> Content { get; set; }
        public List<Position> Positions { get; set; }
        public List<bool> ShowBullets { get; set; }
        public string Url { get; set; }
        public double Position { get; set; }
        public error_object ErrorResult { get; set; }
        public bool IsErrorVisible => !ErrorResult.IsNullOrEmpty();

        public bool ShowPrevious => Index != 0;

        /// <summary>
        /// With six titles, Next shows for Index 0 to 4 and Let's get started only at Index 5.
        /// </summary>
        public bool ShowNext => Index != Titles.Count - 1;

        public bool ShowLetsGetStarted => !ShowNext;

        /// <summary>
        /// Throws if Index leaves the range of ShowBullets; the guards in Previous and Next keep it
        /// within 0 to Titles.Count - 1.
        /// </summary>
        public bool ShowBullet => ShowBullets[Index];

        public Color SkipTextColor { get; set; }

        public bool ShowSkipPopup { get; set; }


        public TutorialViewModel()
        {
            Content = new List<string>
            {
                Strings.Tutorial1,
                Strings.Tutorial2,
                Strings.Tutorial7,
                Strings.Tutorial4,
                Strings.Tutorial5,
                Strings.Tutorial6
            };

            Url = "tutorial_video.mp4";

            Titles = new List<string>
            {
                Strings.WelcomeToTheEvroRa,
                Strings.GiftEachChild,
                Strings.GiveOnline,
                Strings.PhysicalGift,
                Strings.LoggingIn,
                Strings.TurningAWish
            };

            ImageUrls = new List<string>
            {
                "tutorial_welcome",
                "tutorial_wishlist",
                "tutorial_online",
                "tutorial_gift",
                "tutorial_login"
            };

            ShowBullets = new List<bool>
            {
                false,
                true,
                true,
                true,
                false,
                false
            };

            Positions = new List<Position>
            {
                Controls.Position.None,
                Controls.Position.First,
                Controls.Position.Third,
                Controls.Position.Second,
                Controls.Position.None,
                Controls.Position.None
            };


            Index = 0;
            PreviousCommand = GetCommand(OnPreviousTapped);
            // The two predicates make Next and Let's get started complementary: Next applies
            // everywhere except the last page, and Let's get started applies only there.
            NextCommand = GetCommand(OnNextTapped, () => !ShowLetsGetStarted);
            LetsGetStartedCommand = GetCommand(OnLetsGetStartedTapped, () => ShowLetsGetStarted);
            SkipCommand = GetCommand(OnSkipTapped);

            SkipTextColor = Colors.SynevanBlue;
            ErrorResult = new error_object();
        }

        public void OnAppearing()
        {
            ResetVideo();
        }

        /// <summary>
        /// Set when playback finishes and cleared on every reset or navigation.
        /// </summary>
        bool mediaEnded;
        private void MediaManager_MediaFinished(object sender, MediaFinishedEventArgs e)
        {
            mediaEnded = true;
        }

        private void MediaManager_MediaItemChanged(object sender, MediaItemEventArgs e)
        {
            // Loops the first page. The condition !ShowPrevious && ShowNext holds only at Index 0,
            // and once the position reaches TotalDuration the video restarts from zero.
            if (mediaManager.Position.TotalSeconds >= TotalDuration.Value.TotalSeconds && !ShowPrevious && ShowNext)
            {
                mediaEnded = false;
                TotalDuration = new TimeSpan(0, 0, 0);
                ResetVideo();
            }
        }

        private void ResetVideo()
        {
            Position = 0;
            mediaEnded = false;
            mediaManager.Pause();
            // Removing both handlers before adding them leaves a single subscription each, however
            // often ResetVideo runs.
            mediaManager.MediaItemChanged -= MediaManager_MediaItemChanged;
            mediaManager.MediaFinished -= MediaManager_MediaFinished;
            mediaManager.MediaItemChanged += MediaManager_MediaItemChanged;
            mediaManager.MediaFinished += MediaManager_MediaFinished;
            mediaManager.Seek(new TimeSpan(0, 0, 0), MediaSeekOption.Current);

            TotalDuration = new TimeSpan(0, 0, 0);
            int totalDurationSeconds = 0;
            if (ShowBullets[Index])
            {
                //animating video calculation start
                //seconds/ per line  (18+4)  + pause(2) + extra(8) = total durations
                var computedTxt = Content[Index].Replace(".", string.Empty);
                // Counts text lines by summing word lengths with periods removed. Each time the
                // running total reaches 40, one line is counted and the total restarts, so a
                // trailing partial line is not counted.
                var txtchars = computedTxt.Split(' ').ToList().Select(X => X.Trim());
                var _linecounter = 0;
                var _totallength = 0;
                foreach (var chr in txtchars)
                {
                    _totallength = _totallength + chr.Length;
                    if (_totallength >= 40)
                    {
                        _linecounter++;
                        _totallength = 0;
                    }
                }

                // Example: words totalling 50 letters give one counted line, so 26 × 2 + 8 = 60
                // seconds. At Index 2 that doubles to 120, and the branch below adds 15 for 135.
                totalDurationSeconds = 26 * (_linecounter + 1) + 8; // 22 is, 18+4 one time animation repeat next line  
                totalDurationSeconds = totalDurationSeconds * Index; // Multiply for other index lines 
            }
            else
            {
                //One time /lineanimation calculation start
                //seconds/ per line  (18+4)
                totalDurationSeconds = 22;
                if (Index == 3)
                    totalDurationSeconds *= 2;
            }

            //if video defined then add extra seconds to total duration
            if (Index == 3 || (Index > 0 && Index < 4))
            {

                // The condition holds exactly for Index 1, 2 and 3, which get 15 extra seconds.
                // Index 0, 4 and 5 stay at 22 seconds.
                TotalDuration = new TimeSpan(0, 0, totalDurationSeconds + 15);

            }
            else
            {
                TotalDuration = new TimeSpan(0, 0, totalDurationSeconds);
            }

            // StopAfter receives the computed span before playback restarts from zero.
            mediaManager.StopAfter(TotalDuration.Value);
            mediaManager.Play();
            // Position was zeroed at the start of the reset and takes the page's value from
            // Positions only here.
            Position = Positions[Index].GetPositionValue();

        }

        /// <summary> 
        /// AnimatedLabelView_AnimationFinished 
        /// </summary> 
        /// <param name="sender"></param> 
        /// <param name="e"></param> 
        public void AnimatedLabelView_AnimationFinished(object sender, EventArgs e)
        {
            // Only on iOS does the end of the label animation call StopAfter with a zero span;
            // other platforms keep the span set in ResetVideo.
            if (Device.RuntimePlatform == Device.iOS)
            {
                mediaManager.StopAfter(new TimeSpan(0, 0, 0));
            }
        }

        public error_object FillError()
        {
            return ErrorResult;
        }

        /// <summary>
        /// Takes the same path as tapping Next on the last page.
        /// </summary>
        private async Task OnLetsGetStartedTapped() =>
            await SkipTapped();

        private async Task OnNextTapped()
        {
            // The video is paused and rewound before Index changes; ResetVideo then pauses,
            // rewinds and replays it for the new page.
            if (ShowNext)
            {
                mediaEnded = false;
                mediaManager.Seek(new TimeSpan(0, 0, 0), MediaSeekOption.Current);
                mediaManager.Pause();

                Index++;
                ResetVideo();

                // These flags are computed from Index and have no setters, so the view sees them
                // only through these explicit notifications.
                OnPropertyChanged(nameof(ShowPrevious));
                OnPropertyChanged(nameof(ShowNext));
                OnPropertyChanged(nameof(ShowLetsGetStarted));
                OnPropertyChanged(nameof(ShowBullet));

            }

            // This is reached only when Next is tapped while already on the last page, so that
            // page is shown before SkipTapped runs.
            else if (ShowLetsGetStarted)
                await SkipTapped();
        }

        private void OnPreviousTapped()
        {
            // The guard keeps Index from going below 0.
            if (ShowPrevious)
            {
                mediaEnded = false;


                mediaManager.Seek(new TimeSpan(0, 0, 0), MediaSeekOption.Current);
                mediaManager.Pause();
                Index--;
                ResetVideo();
                OnPropertyChanged(nameof(ShowPrevious));
                OnPropertyChanged(nameof(ShowNext));
                OnPropertyChanged(nameof(ShowLetsGetStarted));
                OnPropertyChanged(nameof(ShowBullet));

            }
        }

        private async Task OnSkipTapped()
        {
            mediaEnded = false;
            // Skip does not leave the page; it only sets ShowSkipPopup, an auto-property that
            // needs the manual notification below.
            ShowSkipPopup = true;
            OnPropertyChanged(nameof(ShowSkipPopup));
        }


    }
}
