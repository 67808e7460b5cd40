using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Services;
using Xamarin.Essentials;

namespace EvroRa.ViewModel.Settings
{
    /// <summary>
    /// The feedback start page: leads to the feedback form, or dials the employer's customer
    /// service number.
    /// </summary>
    public class FeedbackViewModel : AppViewModel
    {
        private string _phoneNumber;

        protected override PageName PageName => PageName.Feedback;

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public RelayCommand FeedbackCommand { get; private set; }

        public RelayCommand CallUsCommand { get; private set; }

        public FeedbackViewModel(IAccountService accountService)
        {
            FeedbackCommand = new RelayCommand(async () => await Feedback());
            CallUsCommand = new RelayCommand(async () => await CallUs());

            // The same number as the feedback form: the employer's customer service number, or
            // the fallback when the user has no employer or the employer has no number.
            PhoneNumber = "800-555-0100";

            if (accountService.CurrentUser != null && accountService.CurrentUser.SelectedEmployer != null && !string.IsNullOrEmpty(accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber))
            {
                PhoneNumber = accountService.CurrentUser.SelectedEmployer.CustomerServiceNumber;
            }
        }

        private async Task Feedback()
        {
            // Disabled during the push so a second tap cannot stack another form.
            FeedbackCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Feedback, PageName);
            // false: the form is not reached from login, so sending it leads to the dashboard.
            await Navigation.PushAsync<SubmitFeedbackViewModel>(new Tuple<bool>(false));
            AnalyticsHelper.Track(PageName.SubmitFeedback, PageName);
            FeedbackCommand.CanRun = true;
        }

        private async Task CallUs()
        {
            CallUsCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.CallUs, PageName);

            await WaitAnimation();
            // The dialer opens with the number filled in; the member still places the call.
            PhoneDialer.Open(PhoneNumber);
            // Keeps the link disabled for a second while the dialer opens, which stops repeated
            // taps.
            await Task.Delay(1000);

            CallUsCommand.CanRun = true;
        }
    }
}
