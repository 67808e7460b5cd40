using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.Services;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace EvroRa.ViewModel
{
    /// <summary>
    /// Shows the frequently asked questions, an employer web page, in the page's web view.
    /// </summary>
    public class FaqViewModel : AppViewModel
    {
        private string _faqViewUrl;
        private readonly IAccountService _accountService;

        protected override PageName PageName => PageName.FrequentlyAskedQuestions;

        public string FaqViewUrl
        {
            get => _faqViewUrl;
            set => SetProperty(ref _faqViewUrl, value);
        }

        public FaqViewModel(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public override async Task Init()
        {
            await base.Init();
            // FaqViewUrl is set on the main thread because the property change it raises reaches the
            // bound web view. The address carries the signed-in member's session and employee ids.
            Device.BeginInvokeOnMainThread(() =>
            {
                FaqViewUrl = EncryptUtils.BuildEncryptedUrl("faq",
                    _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    _accountService.CurrentUser.SessionID);
            });
        }
    }
}
