/*
 * Collects a feedback category, a comment and an email address, validates them, and sends the
 * result through the device email composer from Plugin.Messaging. The constructor picks the
 * contact phone number, creates the CallUs and RequestFeedback commands, and fills the category
 * picker with padded labels. RequestFeedback runs ValidateFeedback, which alerts and returns false
 * at the first failing rule, and calls SendMail only on success. SendMail builds the body with
 * BuildEmailBody, hands off the message, and then navigates to the dashboard or, when opened from
 * login, to HsidJumpPageViewModel, clearing the navigation root either way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Model.Navigatable;
using EvroRa.Resources;
using EvroRa.Services;
using Plugin.Messaging;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class SubmitFeedbackViewModel : AppViewModel
    {
        private string _phoneNumber;
        private string _feedbackEmail = "";
        private string _feedbackComment;
        private bool _fromLogin;
        private ObservableCollection<string> _selectCategory;
        private int _selectedindex;
        private readonly IEmailTask emailMessenger;
        private readonly IAccountService accountService;

        protected override PageName PageName => PageName.SubmitFeedback;

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public string FeedbackEmail
        {
            get => _feedbackEmail;
            set => SetProperty(ref _feedbackEmail, value);
        }

        public string FeedbackComment
        {
            get => _feedbackComment;
            set => SetProperty(ref _feedbackComment, value);
        }

        public bool FromLogin
        {
            get => _fromLogin;
            set => SetProperty(ref _fromLogin, value);
        }

        public ObservableCollection<string> SelectCategory
        {
            get => _selectCategory;
            set => SetProperty(ref _selectCategory, value);
        }

        public int SelectedIndex
        {
            get => _selectedindex;
            set => SetProperty(ref _selectedindex, value);
        }

        public RelayCommand CallUsCommand { get; private set; }

        /// <summary>
        /// The command stays disabled for the tap, the wait animation and a further one-second
        /// delay, so a double tap doesn't open the dialer twice. The tel: URI hands PhoneNumber to
        /// the platform dialer.
        /// </summary>
        private async Task CallUs()
        {
            CallUsCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.CallUs, PageName);

            await WaitAnimation();
            Device.OpenUri(new Uri("tel:" + PhoneNumber));
            await Task.Delay(1000);

            CallUsCommand.CanRun = true;
        }

        public RelayCommand RequestFeedbackCommand { get; private set; }

        /// <summary>
        /// CanRun is restored whether validation fails or the mail is sent, because SendMail
        /// handles its own exceptions.
        /// </summary>
        private async Task RequestFeedback()
        {
            RequestFeedbackCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.SubmitFeedback, PageName);
             
            bool isFeedBackComplete = await ValidateFeedback();

            if (isFeedBackComplete)
                await SendMail(emailMessenger);

            RequestFeedbackCommand.CanRun = true;
        }

        public SubmitFeedbackViewModel(IAccountService accountService, bool fromLogin)
        {
            this.accountService = accountService;
            FromLogin = fromLogin;

            CallUsCommand = new RelayCommand(async () => await CallUs());
            RequestFeedbackCommand = new RelayCommand(async () => await RequestFeedback());

            // Fetched once and passed to SendMail; when it is null, SendMail does nothing, with no
            // alert and no navigation.
            emailMessenger = CrossMessaging.Current.EmailMessenger;
            PhoneNumber = "800-555-0100";

            // Keeps the built-in number unless a user, a selected employer and a non-empty
            // employer number are all present.
            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                PhoneNumber = accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }

            // set strings in observablecollection for dropdown, padding the strings to all be the same length, so that accessibility readers have an accurate length for screen dimming
            int maxLengthString = new[] {Strings.FeedbackCategoryPlaceholder.Length, Strings.QuestionsAbout.Length, Strings.ReportIssue.Length, Strings.SharePositive.Length, Strings.CommentOnEase.Length, Strings.RequestFeature.Length, Strings.Other.Length}.Max();
            // ValidateFeedback depends on this order: index 0 is the placeholder and index 1 is
            // the questions category. Example: if the longest label has 20 characters, a
            // 5-character label gets 15 trailing spaces.
            SelectCategory = new ObservableCollection<string>
            {
                Strings.FeedbackCategoryPlaceholder.PadRight(maxLengthString), 
                Strings.QuestionsAbout.PadRight(maxLengthString), 
                Strings.ReportIssue.PadRight(maxLengthString), 
                Strings.SharePositive.PadRight(maxLengthString), 
                Strings.CommentOnEase.PadRight(maxLengthString), 
                Strings.RequestFeature.PadRight(maxLengthString),
                Strings.Other.PadRight(maxLengthString)
            };
        }

        /// <summary>
        /// Checks run in a fixed order: category, then comment, then email presence, then email
        /// format. The user sees only the first problem, and each failing branch clears
        /// ShowMainLoader before its alert.
        /// </summary>
        private async Task<bool> ValidateFeedback()
        {
            // -1 means nothing is picked and 0 is the placeholder row, so both count as no
            // category.
            if (SelectedIndex == -1 || SelectedIndex == 0)
            {
                ShowMainLoader = false;
                await DisplayAlert(Strings.NoticeHeader, Strings.SelectCategoryError, Strings.Ok);
                return false;
            }
            // Questions are sent to the phone line rather than to email: the alert formats
            // PhoneNumber into the advice text and submission stops.
            if (SelectedIndex == 1)
            {
                ShowMainLoader = false;
                await DisplayAlert(Strings.NoticeHeader, string.Format(Strings.FeedbackCustomerAdvice, PhoneNumber), Strings.Ok);
                return false;
            }
            // remove any carriage returns/line breaks
            FeedbackComment = Regex.Replace(FeedbackComment ?? string.Empty, @"\s+", " ");

            // remove leading/trailing whitespace
            FeedbackComment = FeedbackComment.Trim();

            // The normalised text was written back to FeedbackComment before this length check, so
            // the field shows it too. Example: "  hi\n\nthere  " becomes "hi there", which is 8
            // characters and fails the 10-character minimum. The allowed range is 10 to 250
            // characters, and the placeholder text itself is rejected.
            if (string.IsNullOrEmpty(FeedbackComment) || FeedbackComment.Equals(Strings.FeedbackCommentsPlaceholder) || FeedbackComment.Length < 10 || FeedbackComment.Length > 250)
            {
                ShowMainLoader = false;
                await DisplayAlert(Strings.NoticeHeader, Strings.FeedbackLengthError, Strings.Ok);
                return false;
            }

            // An empty address gets its own required-field message before the format check runs.
            if (string.IsNullOrEmpty(FeedbackEmail))
            {
                ShowMainLoader = false;
                await DisplayAlert(Strings.NoticeHeader, Strings.EmailRequired, Strings.Ok);
                return false;
            }

            if (!AppHelper.IsEmailValid(FeedbackEmail))
            {
                ShowMainLoader = false;
                await DisplayAlert(Strings.NoticeHeader, Strings.EmailError, Strings.Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Three outcomes are possible. On a successful hand-off it navigates and returns early. If
        /// the device can't send email, the setup alert shows and the user stays on this page. Any
        /// exception shows the not-sent alert and is logged.
        /// </summary>
        private async Task SendMail(IEmailTask emailMessenger)
        {
            try
            {
                if (emailMessenger != null)
                {
                    if (emailMessenger.CanSendEmail)
                    {
                        // App.EmailTo wins when set; the fixed fallback address is used only when
                        // it is null or empty.
                        var sTo = App.EmailTo;
                        if (string.IsNullOrEmpty(sTo))
                            sTo = "AppFeedback@feedback.example";
                        var emailMessage = new EmailMessageBuilder()
                                           .To(sTo)
                                           .Subject(Strings.AppFeedbackSubject)
                                           .Body(BuildEmailBody())
                                           .Build();

                        // Navigation follows straight after this call, without waiting for any
                        // result from the email composer.
                        emailMessenger.SendEmail(emailMessage);

                        ShowMainLoader = false;

                        if (!FromLogin)
                        {
                            await Navigation.PushAsync<DashboardViewModel>(new SourcePageParameter<PageName>(PageName));
                            ClearNavigationRoot();
                        }
                        else
                        {
                            await Navigation.PushAsync<HsidJumpPageViewModel>();
                            ClearNavigationRoot();
                        }

                        return;
                    }

                    await DisplayAlert(null, Strings.AppFeedbackEmailSetupError, Strings.Ok);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(null, Strings.EmailNotSent, Strings.Ok);
                LogFactory.Get(this).Error(ex);
            }
        }
        public override void OnRevisit(bool modal, bool fromModal)
        {
            base.OnRevisit(modal, fromModal);
        }

        /// <summary>
        /// The body is built only when Globals.HasGlobals is true. It holds the trimmed comment,
        /// then a support block with device and app details. The employee ID line is added only
        /// when the selected employer has a non-empty ID.
        /// </summary>
        private string BuildEmailBody()
        {
            var employeeId = string.Empty;
            var body = string.Empty;

            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.EmployeeID))
            {
                employeeId = $"\nEmployee ID : {accountService.CurrentUser.SelectedEmployer.EmployeeID}";
            }

            if (Globals.HasGlobals)
            {
                // The Device ID line is left out when DeviceUniqueId is null or empty.
                var deviceID = Globals.HasGlobals && string.IsNullOrEmpty(Globals.DeviceUniqueId) ? string.Empty : $"\nDevice ID : {Globals.DeviceUniqueId}";

                body = $"{FeedbackComment}\n" +
                        $"{Environment.NewLine}** Support Information **" +
                        $"{employeeId}" +
                        $"\nModel : {Globals.Model}" +
                        $"\nManufacturer : {Globals.Manufacturer}" +
                        $"{deviceID}" +
                        $"\nDevice Type : {Device.Idiom}" +
                        $"\nOS Version : {Globals.OSVersion}" +
                        $"\nScreen Logic Height : {Globals.LogicalScreenHeight}" +
                        $"\nScreen Logic Width : {Globals.LogicalScreenWidth}" +
                        $"\nApp Version : {Globals.AppVersion}";
            }

            return body;
        }
    }
}
