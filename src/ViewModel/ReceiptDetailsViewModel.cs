/*
 * Backs the page for a single receipt. The user can view, share or delete the receipt, or edit its
 * label and category and then save it into a new claim. Init must run before editing, because it
 * loads the category list that ExecuteEdit searches and SaveAndStartClaim reads. Edits stay in
 * FileName and SelectedCategory and are copied onto the receipt only when it is saved. The image
 * address is built from the account's session and employer. It serves viewing and claim
 * attachment, and also sharing once a view has written it into FileSource.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Commands;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Helpers;
using EvroRa.Pages;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.Interface;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class ReceiptDetailsViewModel : AppViewModel
    {
        readonly IAccountService _accountService;

        readonly IReceiptService _receiptService;

        readonly IFileService _fileService;

        ReceiptDataDto _receipt;

        bool _showEdit;

        string _fileName;

        List<ReceiptCategoryDTO> _category;

        ReceiptCategoryDTO _selectedCategory;

        protected override PageName PageName => PageName.ReceiptDetails;

        /// <summary>
        /// The receipt parameter receives the receipt passed by ReceiptViewModel under the name
        /// receipt. Each async command wraps its task in a lambda, so the view triggers it without
        /// awaiting it.
        /// </summary>
        public ReceiptDetailsViewModel(IReceiptService receiptService, IFileService fileService, ReceiptDataDto receipt, IAccountService accountService)
        {
            _accountService = accountService;
            _receiptService = receiptService;
            _fileService = fileService;
            _receipt = receipt;

            NavigateToClaimsCommand = new RelayCommand(async () => await NavigateToClaims());
            DeleteCommand = new RelayCommand(async () => await ExecuteDelete());
            ShareCommand = new RelayCommand(async () => await ExecuteShare());
            SaveCommand = new RelayCommand(async () => await ExecuteSave());
            ViewReceiptCommand = new RelayCommand(ExecuteView);
            EditCommand = new RelayCommand(ExecuteEdit);
            // The page opens in read mode; ExecuteEdit toggles into edit mode.
            ShowEdit = false;
        }

        public RelayCommand NavigateToClaimsCommand { get; }

        public RelayCommand DeleteCommand { get; }

        public RelayCommand ViewReceiptCommand { get; }

        public RelayCommand ShareCommand { get; }

        public RelayCommand EditCommand { get; }

        public RelayCommand SaveCommand { get; }

        public RelayCommand DownloadCommand { get; }

        public ReceiptDataDto Receipt
        {
            get => _receipt;
            set => SetProperty(ref _receipt, value);
        }

        public bool ShowEdit
        {
            get => _showEdit;
            set => SetProperty(ref _showEdit, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public List<ReceiptCategoryDTO> Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public ReceiptCategoryDTO SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value);
        }

        /// <summary>
        /// The full-size image address, built from the receipt id, the session id and the selected
        /// employer's employee id; a missing user or employer leaves that query value empty.
        /// </summary>
        string ImageUrl => AppConfig.Url + "/portal/secureReceiptImageMobile?id=" + Receipt.Id + "&sessionId=" + _accountService?.CurrentUser?.SessionID + "&jobId=" + _accountService?.CurrentUser?.SelectedEmployer?.EmployeeID + "&thumbnail=false";

        async Task NavigateToClaims()
        {
            NavigateToClaimsCommand.CanRun = false;
            // The claimId sent is the fixed value 1, not a value taken from this receipt.
            await Navigation.PushAsync<ClaimDetailsViewModel>(new { claimId = 1 });
            NavigateToClaimsCommand.CanRun = true;
        }

        /// <summary>
        /// Each call reloads FileName and SelectedCategory from the receipt, whether it opens or
        /// closes the editor, so unsaved edits are lost when the editor is reopened.
        /// </summary>
        void ExecuteEdit()
        {
            EditCommand.CanRun = false;
            ShowEdit = !ShowEdit;
            // The edit view starts from the receipt's own label and category.
            FileName = Receipt.FileName;
            // Category ids are strings, so the receipt's numeric service id is compared as text: a
            // service id of 7 matches the category whose Id is "7". A null Category or Service
            // leaves no selection.
            SelectedCategory = Category?.Find(c => c.Id == Receipt.Service?.Id.ToString());
            EditCommand.CanRun = true;
        }

        public override async Task Init()
        {
            await base.Init();
            // The categories come from the receipt service without an await, so they are ready as
            // soon as Init returns.
            Category = _receiptService.GetCategory();
        }

        async Task ExecuteSave()
        {
            SaveCommand.CanRun = false;
            // The receipt is saved only when the chosen action-sheet entry matches ReimburseMyself
            // or PayProvider, and that claim flow then starts; cancel or any other entry leaves it
            // unsaved.
            var items = AppHelper.GetClaimsActionButtons(_accountService);
            var result = await Page.DisplayActionSheet(Strings.AttachToClaim, Strings.CancelMinus, null, items);
            if (result == Strings.ReimburseMyself)
            {
                await SaveAndStartClaim(Strings.ReimburseMyselfScreenTitle, false);
            }
            else if (result == Strings.PayProvider)
            {
                await SaveAndStartClaim(Strings.PayProviderScreenTitle, true);
            }
            SaveCommand.CanRun = true;
        }

        /// <summary>
        /// Saves the edited label and category, then starts the claim flow as the dashboard's
        /// buttons do; step 2 gets the receipt's image through "AttachedReceiptImages" when it
        /// appears. Coming back to this page drops that hand-off.
        /// </summary>
        async Task SaveAndStartClaim(string screenTitle, bool payProvider)
        {
            // Edits reach the receipt only here, just before it is saved.
            _receipt.FileName = FileName;
            if (SelectedCategory != null)
            {
                // This parse reverses the ToString match in ExecuteEdit, so Id "7" becomes 7. A
                // non-numeric Id throws FormatException before anything is saved. With no
                // selection, the receipt keeps its current Service.
                _receipt.Service = new ReceiptServiceDto { Id = int.Parse(SelectedCategory.Id), Name = SelectedCategory.Name };
            }

            await _receiptService.SaveReceipt(_receipt);
            // The button the user picks is not read; the claim flow starts either way.
            await Page.DisplayAlert(Strings.Success, Strings.NewReceiptAdded,
            Strings.AddAnother, Strings.Dismiss);

            // The address is built before the handler is attached, so the handler keeps this
            // receipt's address even if Receipt changes later.
            var images = new List<string> { ImageUrl };
            void HandOn(object sender, Page page)
            {
                if (page.BindingContext is PaymentProcessStep2ViewModel)
                {
                    MessagingCenter.Send<AppViewModel, List<string>>(this, MessageCenter.AttachedReceiptImages, images);
                }

                // The handler stays attached while step 1 appears and detaches once step 2 or this
                // page appears, so it sends the images at most once.
                if (page.BindingContext is PaymentProcessStep2ViewModel || page.BindingContext == this)
                {
                    Application.Current.PageAppearing -= HandOn;
                }
            }

            // The handler is attached before the push, so it already listens when the claim pages
            // start appearing.
            Application.Current.PageAppearing += HandOn;
            await Navigation.PushAsync<PaymentProcessStep1ViewModel>((screenTitle, new ClaimPreprocessDTO(), payProvider));
        }

        void ExecuteView()
        {
            ViewReceiptCommand.CanRun = false;
            // FileSource is overwritten with the full-size image address.
            Receipt.FileSource = ImageUrl;
            AppHelper.OpenFile(Receipt.FileSource);
            ViewReceiptCommand.CanRun = true;
        }

        async Task ExecuteDelete()
        {
            DeleteCommand.CanRun = false;
            // The user's answer arrives through the callback into OnDeleteCallback; this method
            // only shows the popup.
            await Navigation.CurrentPage
                .Navigation.PushPopupAsync(
                    new ConfirmationPopup(
                        Strings.DeleteThisReceiptTitle,
                        Strings.DeleteThisReceiptMessage,
                        Strings.Delete,
                        Strings.CancelMinus,
                        async confirmed => await OnDeleteCallback(confirmed)
                    )
                );
            DeleteCommand.CanRun = true;
        }

        async Task OnDeleteCallback(bool confirmed)
        {
            // Declining does nothing, and a Response of false keeps the page open without a
            // message.
            if (confirmed)
            {
                var deleteReceiptCommand = new DeleteReceiptCommand()
                {
                    employeeId = _accountService?.CurrentUser?.SelectedEmployer?.EmployeeID,
                    sessionId = _accountService?.CurrentUser?.SessionID,
                    id = _receipt.Id
                };
                var result = await _receiptService.DeleteReceipt(deleteReceiptCommand);
                if (result.Response)
                {
                    // After the pop, CurrentPage and CurrentViewModel refer to the page beneath,
                    // so the popup and refresh below act on that page.
                    await Navigation.PopAsync();
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(new BasicPopup(Strings.ReceiptHasBeenDeletedTitle, Strings.ReceiptHasBeenDeleted, Strings.Ok));
                    if (Navigation.CurrentViewModel is ReceiptViewModel viewModel)
                    {
                        // A receipt list underneath is reloaded so that the deleted item
                        // disappears from it.
                        viewModel.RefreshCommand.Execute(null);
                    }
                }
            }
        }

        async Task ExecuteShare()
        {
            ShareCommand.CanRun = false;
            ShowMainLoader = true;
            try
            {


            // FileSource is used as it stands; after ExecuteView it holds the full-size image
            // address.
            var stream = await File.DownloadUri(new Uri(_receipt.FileSource));
            byte[] fileBytes = _fileService.ConvertStreamToByteArray(stream);

            string fileExt;

            // Only the Document type gets ".pdf"; every other file type is written as ".png".
            if (_receipt.FileType == FileType.Document)
            {
                fileExt = ".pdf";
            }
            else
            {
                fileExt = ".png";
            }
            // A receipt labelled "Lunch" of the Document type is written as "Lunch.pdf" in the
            // app's local data folder.
            string targetFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _receipt.FileName + fileExt);
            // File.Create replaces an existing file with the same name, so the share sends the
            // current receipt content.
            using (var fs = System.IO.File.Create(targetFile))
            {
                await fs.WriteAsync(fileBytes, 0, fileBytes.Length);
            }

            // The share sheet gets the written file's path, not the downloaded bytes.
            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
            {
                Title = Strings.UploadedReceipts,
                File = new ShareFile(targetFile)
            });
            }
            finally
            {
                // The loader and the command are reset whether or not the steps before them complete.
                ShowMainLoader = false;
                ShareCommand.CanRun = true;
            }
        }
    }
}
