/*
 * Backs a modal that shows one charge document, either from a local image file or from a remote
 * viewer URL. The constructor stores the charge, image and local path. Init, which runs after
 * construction, reads the session and employee IDs from the current user and then picks the
 * source. With no local path it switches to the service view and builds an encrypted query that is
 * appended to DataService.EncryptedUrl; otherwise it loads the file into DocumentLocalSource.
 * CloseModalCommand pops the page and logs the tap.
 */
using System;
using EvroRa.Common;
using Xamarin.Forms;
using System.Threading.Tasks;
using EvroRa.Services;
using static EvroRa.Services.DataService;
using EvroRa.Analytics;
using EvroRa.Helpers;

namespace EvroRa.ViewModel
{
    public class DocumentViewerViewModel : AppViewModel
    {
        /// <summary>
        /// Static, so these hold the values from the most recent Init of any instance; they feed
        /// the encrypted query string.
        /// </summary>
        private static string sessionId;
        private static string employeeId;
        private bool _showLoader;
        private string _documentViewURL;
        private ImageSource _documentLocalSource;
        private bool _localVisible;
        private bool _serviceVisible;

        private readonly IAccountService accountService;
        private readonly string localImagePath;
        private readonly string chargeId;
        private readonly string imageId;

        protected override PageName PageName => PageName.DocumentViewer;

        // GETTERS/SETTERS
        public bool ShowLoader
        {
            get { return _showLoader; }
            set
            {
                SetProperty(ref _showLoader, value);
            }
        }

        public string DocumentViewURL
        {
            get { return _documentViewURL; }
            set
            {
                SetProperty(ref _documentViewURL, value);
            }
        }
        public ImageSource DocumentLocalSource
        {
            get { return _documentLocalSource; }
            set
            {
                SetProperty(ref _documentLocalSource, value);
            }
        }

        public bool LocalVisible
        {
            get { return _localVisible; }
            set
            {
                SetProperty(ref _localVisible, value);
            }
        }
        public bool ServiceVisible
        {
            get { return _serviceVisible; }
            set
            {
                SetProperty(ref _serviceVisible, value);
            }
        }

        #region Commands

        // CLOSE MODAL COMMAND
        public RelayCommand CloseModalCommand { get; private set; } // Close Modal Command

        private readonly string locationId = "YOUR_LOCATION_ID";

        private async Task CloseModal()
        {
            // Blocks further runs until PopAsync completes, so a double tap cannot pop twice.
            CloseModalCommand.CanRun = false;
            
            // TRACK TAP
            AnalyticsHelper.Track(UserTapped.Close, PageName);

            // CLOSE MODAL
            await Navigation.PopAsync();

            CloseModalCommand.CanRun = true;
        }

        #endregion

        public DocumentViewerViewModel(IAccountService accountService, string chargeId, string imageId, string localImagePath)
        {
            this.accountService = accountService;

            // DEFINING COMMANDS
            CloseModalCommand = new RelayCommand(async () => await CloseModal());
            
            this.localImagePath = localImagePath;
            this.chargeId = chargeId;
            this.imageId = imageId;
        }

        public override async Task Init()
        {
            sessionId = accountService.CurrentUser.SessionID;
            employeeId = accountService.CurrentUser.SelectedEmployer.EmployeeID;

            // A null or empty local path selects the remote viewer. LocalVisible and
            // ServiceVisible are always set opposite to each other.
            if (string.IsNullOrEmpty(localImagePath))
            {
                ServiceVisible = true;
                LocalVisible = false;
                ShowLoader = true;

                // DocumentViewURL is assigned inside a main-thread callback, so it may be set
                // after Init returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // CREATE ENCRYPTED CONTENT
                    string encryptedContent = EncryptUtils.Encrypt(string.Format("sessionId={0}&locationId={1}&jobId={2}&claimrequestId={3}&imageId={4}&noformatting=true&tag={5}", sessionId, locationId, employeeId, chargeId, imageId, new Random().Next()));
                    // The query carries the session, location, employee, charge and image IDs plus
                    // a random tag, so two calls normally yield different ciphertext and URLs. The
                    // encrypted text is appended to the base URL as is.
                    DocumentViewURL = DataService.EncryptedUrl + encryptedContent;
                });
            }
            else
            {
                ServiceVisible = false;
                LocalVisible = true;

                // No loader is shown on this path; the file image is bound directly.
                DocumentLocalSource = ImageSource.FromFile(localImagePath);
            }
        }
    }
}
