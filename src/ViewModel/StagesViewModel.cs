/*
 * Fills a stage detail page from an InvestmentStageSummary. The constructor wires the chat,
 * settings and close commands and then calls SetStage once. SetStage copies the icon and colors,
 * picks the title, subtitle and up to four what's-next answers by stage number, and appends a
 * status word to the title. Each command disables itself while navigation runs and logs analytics
 * for the tap; chat and settings also log the page opened.
 */
using EvroRa.Common;
using EvroRa.Controls;
using EvroRa.Resources;
using Xamarin.Forms;
using System.Threading.Tasks;
using EvroRa.Analytics;

namespace EvroRa.ViewModel
{
    public class StagesViewModel : AppViewModel
    {
        /// <summary>
        /// Public backing fields. Writing them directly skips SetProperty, so change notification
        /// only happens through the properties below.
        /// </summary>
        public string stageIcon;
        public Color stageIconBackgroundColor;
        public Color stageIconColor;
        public string stageTitle;
        public string stageSubtitle;
        public string stageWhatsNextAnswer1;
        public string stageWhatsNextAnswer2;
        public string stageWhatsNextAnswer3;
        public string stageWhatsNextAnswer4;
        public bool isGridVisible;

        protected override PageName PageName => PageName.Stages;
        /// <summary>
        /// Read only by the settings analytics calls.
        /// </summary>
        public PageName CurrentPage { get; private set; }

        public string StageIcon
        {
            get => stageIcon;
            set => SetProperty(ref stageIcon, value);
        }

        public Color StageIconBackgroundColor
        {
            get => stageIconBackgroundColor;
            set => SetProperty(ref stageIconBackgroundColor, value);
        }

        public Color StageIconColor
        {
            get => stageIconColor;
            set => SetProperty(ref stageIconColor, value);
        }

        public string StageTitle
        {
            get => stageTitle;
            set => SetProperty(ref stageTitle, value);
        }

        public string StageSubtitle
        {
            get => stageSubtitle;
            set => SetProperty(ref stageSubtitle, value);
        }

        public string StageWhatsNextAnswer1
        {
            get => stageWhatsNextAnswer1;
            set => SetProperty(ref stageWhatsNextAnswer1, value);
        }

        public string StageWhatsNextAnswer2
        {
            get => stageWhatsNextAnswer2;
            set => SetProperty(ref stageWhatsNextAnswer2, value);
        }

        public string StageWhatsNextAnswer3
        {
            get => stageWhatsNextAnswer3;
            set => SetProperty(ref stageWhatsNextAnswer3, value);
        }

        public string StageWhatsNextAnswer4
        {
            get => stageWhatsNextAnswer4;
            set => SetProperty(ref stageWhatsNextAnswer4, value);
        }

        public bool IsGridVisible
        {
            get => isGridVisible;
            set => SetProperty(ref isGridVisible, value);
        }

        public RelayCommand SettingsCommand { get; private set; }

        public RelayCommand ChatCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        /// <summary>
        /// currentStage must not be null, since SetStage reads its members without a check.
        /// </summary>
        public StagesViewModel(InvestmentStageSummary currentStage)
        {
            ChatCommand = new RelayCommand(async () => await GoToChat());
            SettingsCommand = new RelayCommand(async () => await Settings());
            CloseCommand = new RelayCommand(async () => await Close());

            SetStage(currentStage);
        }

        #region Navigation

        /// <summary>
        /// The second Track call runs after PushAsync returns and logs the chat page as opened from
        /// this one.
        /// </summary>
        private async Task GoToChat()
        {
            ChatCommand.CanRun = false;

            AnalyticsHelper.Track(UserTapped.Chat, PageName);

            await Navigation.PushAsync<ChatViewModel>();

            AnalyticsHelper.Track(PageName.Chat, PageName);

            ChatCommand.CanRun = true;
        }

        /// <summary>
        /// Same pattern as chat, but both analytics calls are tagged with CurrentPage instead of
        /// PageName.
        /// </summary>
        private async Task Settings()
        {
            SettingsCommand.CanRun = false;
            
            AnalyticsHelper.Track(UserTapped.Settings, CurrentPage);

            await Navigation.PushAsync<SettingsPageViewModel>();
            
            AnalyticsHelper.Track(PageName.Settings, CurrentPage);

            SettingsCommand.CanRun = true;
        }

        /// <summary>
        /// Disabled until PopAsync returns, so repeated taps can't pop extra pages.
        /// </summary>
        private async Task Close()
        {
            CloseCommand.CanRun = false;
            
            AnalyticsHelper.Track(UserTapped.Close, PageName);
            await Navigation.PopAsync();
            
            CloseCommand.CanRun = true;
        }

        #endregion

        #region Methods

        private void SetStage(InvestmentStageSummary stage)
        {
            // Icon and colors are copied for every stage, including stage numbers the switch below
            // does not handle.
            StageIconColor = stage.IconColor;
            StageIconBackgroundColor = stage.IconBackgroundColor;
            StageIcon = stage.Icon;

            // Stage numbers are zero-based while the resource names count from 1, so StageNumber 2
            // shows the Stage3 strings; only that stage makes the grid visible. The number of
            // answers differs per stage (1, 2, 3, 2, 4), and unused answers stay null.
            switch (stage.StageNumber)
            {
                case 0:
                    StageTitle = Strings.Stage1Title;
                    StageSubtitle = Strings.Stage1SubTitle;
                    StageWhatsNextAnswer1 = Strings.Stage1WhatsNextAnswer;
                    break;
                case 1:
                    StageTitle = Strings.Stage2Title;
                    StageSubtitle = Strings.Stage2SubTitle;
                    StageWhatsNextAnswer1 = Strings.Stage2WhatsNextAnswer1;
                    StageWhatsNextAnswer2 = Strings.Stage2WhatsNextAnswer2;
                    break;
                case 2:
                    StageTitle = Strings.Stage3Title;
                    StageSubtitle = Strings.Stage3SubTitle;
                    StageWhatsNextAnswer1 = Strings.Stage3WhatsNextAnswer1;
                    StageWhatsNextAnswer2 = Strings.Stage3WhatsNextAnswer2;
                    StageWhatsNextAnswer3 = Strings.Stage3WhatsNextAnswer3;
                    IsGridVisible = true;
                    break;
                case 3:
                    StageTitle = Strings.Stage4Title;
                    StageSubtitle = Strings.Stage4SubTitle;
                    StageWhatsNextAnswer1 = Strings.Stage4WhatsNextAnswer1;
                    StageWhatsNextAnswer2 = Strings.Stage4WhatsNextAnswer2;
                    break;
                case 4:
                    StageTitle = Strings.Stage5Title;
                    StageSubtitle = Strings.Stage5SubTitle;
                    StageWhatsNextAnswer1 = Strings.Stage5WhatsNextAnswer1;
                    StageWhatsNextAnswer2 = Strings.Stage5WhatsNextAnswer2;
                    StageWhatsNextAnswer3 = Strings.Stage5WhatsNextAnswer3;
                    StageWhatsNextAnswer4 = Strings.Stage5WhatsNextAnswer4;
                    break;
                // An unknown stage number leaves the title and texts null.
                default:
                    break;
            }

            //-1 = Incomplete
            // 0 = Current
            // 1 = Completed
            switch (stage.StageStatus)
            {
                // The status word is appended to whatever title the first switch set. For example,
                // StageNumber 1 with status 0 gives Stage2Title, a space, then InProgress. With an
                // unknown stage number the title starts null, so it becomes just a space followed
                // by the word.
                case -1:
                    StageTitle = StageTitle + " " + Strings.Incomplete;
                    break;
                case 0:
                    StageTitle = StageTitle + " " + Strings.InProgress;
                    break;
                case 1:
                    StageTitle = StageTitle + " " + Strings.Completed;
                    break;
                default:
                    break;
            }

        }

        #endregion
    }
}
