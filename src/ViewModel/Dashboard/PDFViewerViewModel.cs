/*
 * Backs a document viewer page with a local file path to display and a close command that pops the
 * page.
 */
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Services;
using Xamarin.Forms;

namespace EvroRa.ViewModel.Dashboard
{
    public class PDFViewerViewModel : AppViewModel
    {
        private string chargeId;
        private string imageId;
        private readonly IAccountService accountService;
        /// <summary>
        /// Starts as an empty string from its field initializer, and the constructor replaces it
        /// with its argument.
        /// </summary>
        internal string LocalImagePath
        {
            get { return localImagePath; }
            set { localImagePath = value; }
        }

        protected override PageName PageName => PageName.DocumentViewer;

        public RelayCommand CloseModalCommand { get; private set; }

        private async Task CloseModal()
        {
            // Blocked during the pop so repeated taps cannot pop more than one page. Each close is
            // tracked as a Close tap on the document viewer page.
            CloseModalCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Close, PageName);
            await Navigation.PopAsync();
            CloseModalCommand.CanRun = true;
        }
        private string localImagePath = string.Empty;
        /// <summary>
        /// Stores the charge id, image id and account service alongside the path. Only the path and
        /// the close command are exposed.
        /// </summary>
        public PDFViewerViewModel(IAccountService accountService, string chargeId, string imageId, string localImagePath)
        {
            this.accountService = accountService;
            CloseModalCommand = new RelayCommand(async () => await CloseModal());
            LocalImagePath = localImagePath;
            this.chargeId = chargeId;
            this.imageId = imageId;
        }
    }
}
