/*
 * Backs the second step of a claim-payment flow, where the user picks who the service was for, a
 * service category and type, optional description, invoice and memo text, and up to five attached
 * documents shown three per page. Claim data lives in a `ClaimPreprocessDTO` that is shared with
 * `PaymentProcessStep1ViewModel.NewClaim`, and documents live in the static `ClaimDocsList`, so
 * both survive navigation between steps until a cancel or a finished save sets them to null.
 * Selections made on other pages come back through MessagingCenter handlers registered in the
 * constructor, which set the selected properties and so refresh labels and the save flag. Going
 * forward validates the fields, copies them into the claim through `SavePaymentInformation`, and
 * either preprocesses a new claim on the server or passes an existing one straight to the
 * confirmation page. Saving for later submits with the create-processing option and then leaves
 * the flow in a way that depends on how the page was opened.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using ZXing.Mobile;
using EvroRa.Models;
using System.Collections.Generic;
using Xamarin.Essentials;
using EvroRa.Common;
using EvroRa.Analytics;
using EvroRa.Enums;
using EvroRa.Dependencies;
using EvroRa.Services;
using EvroRa.Services.Interface;
using EvroRa.DTO;
using EvroRa.Logging;
using EvroRa.Helpers;
using System.Threading;
using Xamarin.Forms;
using EvroRa.Resources;
using EvroRa.Pages;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System.IO;
using System.Net;
using Environment = System.Environment;
using Newtonsoft.Json;
using ClaimDocument = EvroRa.Models.ClaimDocument;
using Xamarin.Forms.PlatformConfiguration;
using EvroRa.Services.FeatureFlags;
using Xamarin.Forms.Extended;
using EvroRa.Views;

namespace EvroRa.ViewModel
{
    public class PaymentProcessStep2ViewModel : ClaimViewModelBase
    {
        /// <summary>
        /// Static, so one list is shared by every instance of this view model and outlives any
        /// single page. The constructor creates it when it is null, and cancel, completed save or a
        /// server failure set it back to null.
        /// </summary>
        public static ObservableCollection<ClaimDocument> ClaimDocsList { get; set; }
        /// <summary>
        /// Backing field for the page of documents currently shown, at most DOCUMENT_PAGE_SIZE
        /// items taken from ClaimDocsList by ReloadDocuments.
        /// </summary>
        private ObservableCollection<ClaimDocument> _visibleDocumentsList;
        public ObservableCollection<ClaimDocument> PagedDocumentsList
        {
            get
            {
                return _visibleDocumentsList;
            }
            set
            {
                SetProperty(ref _visibleDocumentsList, value);
            }
        }

        /// <summary>
        /// Claim passed to the constructor. Its ClaimId decides whether the page opens on the
        /// shared new claim or on this claim, and it is passed on again when the flow restarts at
        /// step 1.
        /// </summary>
        ClaimPreprocessDTO _editClaim;
        /// <summary>
        /// Set only in the constructor, when the shared step-1 claim already carries a ClaimId but
        /// editClaim does not. It makes selections write back into
        /// PaymentProcessStep1ViewModel.NewClaim and skips the server preprocess call.
        /// </summary>
        private readonly bool _isEditing;
        /// <summary>
        /// Set only in the constructor, when editClaim has a ClaimId. After a save the page then
        /// simply pops, and going forward skips the server preprocess call.
        /// </summary>
        private readonly bool _isSubmiting;
        /// <summary>
        /// True when the screen title contains "Myself". Only then does the service-type handler
        /// skip the pay-provider restrictions.
        /// </summary>
        private bool _isReimburseSelf;
        private ClaimPreprocessDTO _newClaim;
        public ClaimPreprocessDTO NewClaim
        {
            get => _newClaim;
            set => SetProperty(ref _newClaim, value);
        }

        private readonly IAccountService _accountService;
        private readonly IClaimService _claimService;
        private string _navigationBarTitle;
        private readonly IImageService _imageService;
        private readonly IFileService _fileService;
        private DependentDTO _selectedMember;
        private ServiceTypeDTO _selectedServiceType;
        private string _selectedServiceCategory;
        private string _serviceForLabel;
        private string _documentsAttached;
        private string _serviceType;
        private string _serviceCategory;
        private string _descriptionTextLabel;
        private bool _isPayProviderFlow;
        private string _accountInvoiceNumberTextLabel;
        private string _checkMemoTextLabel;
        private string _picture;
        private bool _canContinue;
        private bool _canGoBack;
        private bool _isDocumentsEnabled;
        private bool _isAllowSave;
        /// <summary>
        /// With a page size of 3, the five-document limit gives at most two pages: documents 1 to
        /// 3, then 4 and 5.
        /// </summary>
        private const int MAX_DOCUMENTS = 5;
        private const int DOCUMENT_PAGE_SIZE = 3;
        private bool _showDocuments;
        private bool _enableDocumentUpload;
        private bool _canAddMoreDocuments;
        private bool _documentsPrevPageIsVisible;
        private bool _documentsNextPageIsVisible;

        protected override PageName PageName => PageName.PaymentProcessStep2;

        public string NavigationBarTitle
        {
            get => _navigationBarTitle;
            set => SetProperty(ref _navigationBarTitle, value);
        }

        /// <summary>
        /// In edit mode the chosen dependent's name and id are also written into the shared step-1
        /// claim, so both steps stay in agreement. A null value only clears the backing field and
        /// leaves the label as it was.
        /// </summary>
        public DependentDTO SelectedMember
        {
            get => _selectedMember;
            set
            {
                SetProperty(ref _selectedMember, value);

                if (_selectedMember == null) return;

                if (_isEditing)
                {
                    ServiceForLabel = _selectedMember.Name;
                    PaymentProcessStep1ViewModel.NewClaim.ServiceForName = _selectedMember.Name;
                    PaymentProcessStep1ViewModel.NewClaim.ServiceFor = _selectedMember.Id;
                }
                else
                {
                    ServiceForLabel = _selectedMember.Name;
                }
            }
        }

        /// <summary>
        /// Stays false until a type or category is chosen or cleared. No shown code sets it back to
        /// false, so once true it stays true for the life of the instance. SendClaimPreprocess
        /// reloads the service list only while it is still false.
        /// </summary>
        bool _typeHasChanged = false;
        /// <summary>
        /// Outside edit mode, choosing a type in the wellness category has side effects. If the
        /// title contains the pay-provider title, the user is alerted and sent to the dashboard,
        /// because that flow cannot use such a type. Otherwise the service-for member is reset to
        /// the first entry of ServiceFors.
        /// </summary>
        public ServiceTypeDTO SelectedServiceType
        {
            get => _selectedServiceType;
            set
            {
                SetProperty(ref _selectedServiceType, value);

                if (_selectedServiceType == null)
                {
                    _typeHasChanged = true;
                    return;
                }
                else
                {
                    if (_isEditing)
                    {
                        ServiceType = _selectedServiceType.Name;
                        PaymentProcessStep1ViewModel.NewClaim.ServiceTypeName = _selectedServiceType.Name;
                        PaymentProcessStep1ViewModel.NewClaim.ServiceCategoryName = _selectedServiceType.SectionName;
                        if (!string.IsNullOrEmpty(_selectedServiceType.ServiceTypeId)) PaymentProcessStep1ViewModel.NewClaim.ServiceTypeId = _selectedServiceType.ServiceTypeId;
                    }
                    else
                    {
                        ServiceType = _selectedServiceType.Name;
                        PaymentProcessStep1ViewModel.NewClaim.ServiceCategoryName = _selectedServiceType.SectionName;
                        if (_selectedServiceType.SectionName.Equals(Strings.WellnessCategory, StringComparison.OrdinalIgnoreCase))
                        {
                            if (NavigationBarTitle.Contains(Strings.PayProviderScreenTitle))
                            {
                                DisplayChangeFlowAlertAndBlock();
                                _typeHasChanged = true;
                            }
                            else
                            {
                                // DisplayChangeServiceForAlert does its name comparison before its
                                // first await, so it checks the member chosen before SetMainMember
                                // replaces it. The alert shows only when that member differs from
                                // the first ServiceFors entry.
                                DisplayChangeServiceForAlert();
                                _typeHasChanged = true;
                                SetMainMember();
                                ServiceForLabel = SelectedMember.Name;
                            }
                        }
                        else
                        {
                            _typeHasChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the flow the same way a confirmed cancel does: it navigates to the dashboard,
        /// clears the navigation root and nulls the shared claim and document list.
        /// </summary>
        private async Task DisplayChangeFlowAlertAndBlock()
        {
            await Application.Current.MainPage.DisplayAlert(null, Strings.PayProviderBlocked, Strings.Ok);
            await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
            ClearNavigationRoot();
            ClaimDocsList = null;
            PaymentProcessStep1ViewModel.NewClaim = null;
            NewClaim = null;
        }

        /// <summary>
        /// Compares by Name against the first ServiceFors entry, which SetMainMember treats as the
        /// main member.
        /// </summary>
        public async Task DisplayChangeServiceForAlert()
        {
            if (!SelectedMember.Name.Equals(_claimService.ClaimPrefillData.ServiceFors.FirstOrDefault().Name))
                await Application.Current.MainPage.DisplayAlert(null,
                        Strings.MainMemberUsageTypeOnlyMessage, Strings.Ok);
        }

        /// <summary>
        /// ServiceType is cleared first, because a type picked under an earlier category no longer
        /// applies. Since the ServiceType getter turns null into an empty string, this also turns
        /// IsAllowSave off until a type is chosen again.
        /// </summary>
        public string SelectedServiceCategory
        {
            get => _selectedServiceCategory;
            set
            {
                // reset Service Type
                ServiceType = null;

                SetProperty(ref _selectedServiceCategory, value);
                if (_isEditing)
                {
                    ServiceCategory = _selectedServiceCategory;
                    PaymentProcessStep1ViewModel.NewClaim.ServiceCategoryName = _selectedServiceCategory;
                    // In edit mode the current type's id, when it has one, is copied again so the
                    // shared claim keeps a type id after the category changes.
                    if (!string.IsNullOrEmpty(_selectedServiceType?.ServiceTypeId)) PaymentProcessStep1ViewModel.NewClaim.ServiceTypeId = _selectedServiceType.ServiceTypeId;
                }
                else
                {
                    ServiceCategory = _selectedServiceCategory;
                    PaymentProcessStep1ViewModel.NewClaim.ServiceCategoryName = _selectedServiceCategory;
                    _typeHasChanged = true;
                }
            }
        }

        /// <summary>
        /// The getter stores an empty string in place of null, so callers never get null even
        /// before any value has been set.
        /// </summary>
        public string ServiceForLabel
        {
            get => _serviceForLabel ?? (_serviceForLabel = string.Empty);
            set
            {
                SetProperty(ref _serviceForLabel, value);
                // ServiceForLabel and ServiceType both need text before saving is allowed. The
                // setters for these two and for ServiceCategory each recompute IsAllowSave, so its
                // value comes from whichever setter ran last.
                IsAllowSave = !string.IsNullOrEmpty(_serviceForLabel) && !string.IsNullOrEmpty(ServiceType);
            }
        }

        public string DocumentsAttached
        {
            get => _documentsAttached;
            set => SetProperty(ref _documentsAttached, value);
        }

        public string ServiceType
        {
            get => _serviceType ?? (_serviceType = string.Empty);
            set
            {
                SetProperty(ref _serviceType, value);
                IsAllowSave = !string.IsNullOrEmpty(_serviceForLabel) && !string.IsNullOrEmpty(ServiceType);
            }
        }

        public string ServiceCategory
        {
            get => _serviceCategory;
            set
            {
                SetProperty(ref _serviceCategory, value);
                // Unlike the other two setters, this one checks the category rather than the type.
                // Setting a category with a member already chosen therefore turns IsAllowSave on
                // even while no type is selected.
                IsAllowSave = !string.IsNullOrEmpty(_serviceForLabel) && !string.IsNullOrEmpty(_serviceCategory);
            }
        }

        public string DescriptionTextLabel
        {
            get => _descriptionTextLabel;
            set => SetProperty(ref _descriptionTextLabel, value);
        }

        public bool IsPayProviderFlow
        {
            get => _isPayProviderFlow;
            set => SetProperty(ref _isPayProviderFlow, value);
        }

        public string AccountInvoiceNumberTextLabel
        {
            get => _accountInvoiceNumberTextLabel;
            set => SetProperty(ref _accountInvoiceNumberTextLabel, value);
        }

        public string CheckMemoTextLabel
        {
            get => _checkMemoTextLabel;
            set => SetProperty(ref _checkMemoTextLabel, value);
        }

        public string Picture
        {
            get => _picture;
            set => SetProperty(ref _picture, value);
        }

        public bool CanContinue
        {
            get => _canContinue;
            set => SetProperty(ref _canContinue, value);
        }

        public bool CanGoBack
        {
            get => _canGoBack;
            set => SetProperty(ref _canGoBack, value);
        }

        public bool IsDocumentsEnabled
        {
            get => _isDocumentsEnabled;
            set => SetProperty(ref _isDocumentsEnabled, value);
        }

        public bool IsAllowSave
        {
            get => _isAllowSave;
            set => SetProperty(ref _isAllowSave, value);
        }

        public bool ShowDocuments
        {
            get => _showDocuments;
            set => SetProperty(ref _showDocuments, value);
        }

        public bool EnableDocumentUpload
        {
            get => _enableDocumentUpload;
            set => SetProperty(ref _enableDocumentUpload, value);
        }

        public bool CanAddMoreDocuments
        {
            get => _canAddMoreDocuments;
            set => SetProperty(ref _canAddMoreDocuments, value);
        }

        public bool DocumentsPrevPageIsVisible
        {
            set => SetProperty(ref _documentsPrevPageIsVisible, value);
            get => _documentsPrevPageIsVisible;
        }

        public bool DocumentsNextPageIsVisible
        {
            set => SetProperty(ref _documentsNextPageIsVisible, value);
            get => _documentsNextPageIsVisible;
        }

        public RelayCommand CancelPaymentCommand { get; private set; }
        /// <summary>
        /// The command is disabled while the confirmation is open so it cannot run twice. Only a
        /// "Yes" answer throws away the shared claim and document list and moves to the dashboard.
        /// </summary>
        private async Task CancelPayment()
        {
            CancelPaymentCommand.CanRun = false;
            ShowMainLoader = false;
            AnalyticsHelper.Track(UserTapped.CancelClaim, PageName);
            var displayAlert = await DisplayAlert(null, Strings.CancelClaimProcessMessage, Strings.Yes, Strings.No,
                new CancellationTokenSource());

            if (displayAlert)
            {
                await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
                ClearNavigationRoot();
                ClaimDocsList = null;
                PaymentProcessStep1ViewModel.NewClaim = null;
                NewClaim = null;
            }

            CancelPaymentCommand.CanRun = true;
        }

        public RelayCommand PreviousStepCommand { get; set; }
        /// <summary>
        /// Waits for the animation before popping back to step 1. The shared NewClaim and
        /// ClaimDocsList stay as they are, so step 1 sees the same data.
        /// </summary>
        private async Task PreviousStep()
        {
            PreviousStepCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.PreviousStep, PageName);
            await WaitAnimation();
            await Navigation.PopAsync();
            PreviousStepCommand.CanRun = true;
        }

        bool _isCommand = true;
        public RelayCommand ServiceTypeListCommand { get; set; }
        /// <summary>
        /// A service type can only be picked after a category, so without one the user is only
        /// alerted. Otherwise GetServicesList(true) opens the type list page for the chosen
        /// category.
        /// </summary>
        private async Task ServiceTypeList()
        {
            if (string.IsNullOrEmpty(SelectedServiceCategory))
            {
                await DisplayAlert(null,
                    Strings.SelectServiceCategory,
                    Strings.Ok,
                    new CancellationTokenSource());
            }
            else
            {
                _isCommand = true;

                ServiceTypeListCommand.CanRun = false;
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.ServiceList, PageName);
                await GetServicesList(_isCommand);
                ShowMainLoader = false;
                ServiceTypeListCommand.CanRun = true;
            }
        }

        public RelayCommand ServiceCategoryListCommand { get; set; }
        /// <summary>
        /// Loads the service types for the claim's date of service and opens the category list
        /// page. The chosen category comes back through the "serviceCategoryName" message.
        /// </summary>
        private async Task ServiceCategoryList()
        {
            _isCommand = true;

            ServiceCategoryListCommand.CanRun = false;
            ShowMainLoader = true;
            AnalyticsHelper.Track(UserTapped.ServiceCategory, PageName);
            await GetServiceCategoriesList(_isCommand);
            ShowMainLoader = false;
            ServiceCategoryListCommand.CanRun = true;
        }

        private bool _canGoNext;
        public RelayCommand GoNextCommand { get; set; }
        public bool CanGoNext
        {
            get => _canGoNext;
            // The field holds the value itself; SetProperty raises the change notification.
            set => SetProperty(ref _canGoNext, value);
        }
        /// <summary>
        /// CanGoNext stays false during validation so the button cannot be pressed twice, and is
        /// turned on again whether or not validation passed.
        /// </summary>
        private async Task GoNext()
        {
            CanGoNext = false;
            AnalyticsHelper.Track(UserTapped.NextStep, PageName);
            await WaitAnimation();
            var validate = await ValidateStep2();

            if (validate)
            {
                CanGoNext = true;
                await SendClaimPreprocess();
            }
            CanGoNext = true;
        }

        public RelayCommand SelectMemberCommand { get; private set; }
        /// <summary>
        /// Passes the current service type to the dependent list page along with three flags. The
        /// chosen member reaches this view model through the "selectedItem" message handler.
        /// </summary>
        private async Task SelectMember()
        {
            SelectMemberCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.SelectDependent, PageName);
            var param = new Tuple<bool, bool, bool, ServiceTypeDTO>(false, true, false, SelectedServiceType);
            await Navigation.PushAsync<DependentListViewModel>(param);
            AnalyticsHelper.Track(PageName.Dependents, PageName);
            SelectMemberCommand.CanRun = true;
        }

        public RelayCommand SavePaymentCommand { get; private set; }
        /// <summary>
        /// Saving for later needs both a member and a type. Only after the user confirms does it
        /// submit with CreateClaimProcessing(true), which also leaves the page on success.
        /// </summary>
        private async Task SavePayment()
        {
            SavePaymentCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.SaveClaim, PageName);
            if (string.IsNullOrEmpty(ServiceForLabel) || string.IsNullOrEmpty(ServiceType))
            {
                ShowMainLoader = false;
                await DisplayAlert(null, Strings.YouNeedToCompleteService, Strings.Ok, new CancellationTokenSource());
            }
            else
            {
                var displayAlert = await DisplayAlert(null, Strings.CompleteItLater, Strings.Yes, Strings.No, new CancellationTokenSource());
                if (displayAlert)
                {
                    ShowMainLoader = true;

                    await CreateClaimProcessing(true);

                    ShowMainLoader = false;
                }
            }

            SavePaymentCommand.CanRun = true;
        }

        public RelayCommand<string> RemoveDocumentCommand { get; private set; }
        /// <summary>
        /// Single throws unless exactly one document has the given id. ReloadDocuments then moves
        /// the current page back if it no longer exists, for example from page 2 to page 1 when the
        /// fourth of four documents is removed.
        /// </summary>
        private void RemoveDocument(string id)
        {
            RemoveDocumentCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.RemoveDocument, PageName);
            ClaimDocsList.Remove(ClaimDocsList.Single(d => d.Id == id));
            ReloadDocuments();
            RemoveDocumentCommand.CanRun = true;
        }

        /// <summary>
        /// One-based page number into ClaimDocsList. ReloadDocuments keeps it within the number of
        /// pages whenever documents exist.
        /// </summary>
        private int _documentsPage = 1;
        public RelayCommand DocumentsNextPageCommand { get; }
        private void DocumentsNextPage()
        {
            DocumentsNextPageCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.DocumentsNextPage, PageName);
            _documentsPage++;
            ReloadDocuments();
            DocumentsNextPageCommand.CanRun = true;
        }

        public RelayCommand DocumentsPreviousPageCommand { get; }
        private void DocumentsPreviousPage()
        {
            DocumentsPreviousPageCommand.CanRun = false;
            _documentsPage--;
            AnalyticsHelper.Track(UserTapped.DocumentsPreviousPage, PageName);
            ReloadDocuments();
            DocumentsPreviousPageCommand.CanRun = true;
        }

        /// <summary>
        /// The constructor works in one of three modes. With no ClaimId on editClaim it works on
        /// the shared step-1 claim and allows going back. With a ClaimId on editClaim it is
        /// submitting that claim and back navigation is off. It is editing when the shared claim
        /// itself already has a ClaimId.
        /// </summary>
        public PaymentProcessStep2ViewModel(IAccountService accountService, IClaimService claimService, IFileService fileService, string screenTitle, IFeatureFlagManager featureFlagManager, ClaimPreprocessDTO editClaim = null)
        {
            _accountService = accountService;
            _claimService = claimService;
            _imageService = DependencyService.Get<IImageService>();
            _fileService = fileService;

            FeatureFlagManager = featureFlagManager;
            _editClaim = editClaim;
            CanGoNext = true;

            // editClaim is dereferenced without a null check, so callers are expected to pass a
            // claim object even for a new claim.
            if (editClaim.ClaimId == null)
            {
                NewClaim = PaymentProcessStep1ViewModel.NewClaim;
                CanGoBack = true;
            }
            else
            {
                NewClaim = editClaim;
                _isSubmiting = true;
                CanGoBack = false;
            }

            _isReimburseSelf = screenTitle.Contains("Myself");

            NavigationBarTitle = screenTitle;

            // A claim that already has a PayToId is treated as pay-provider even when the title
            // says otherwise.
            IsPayProviderFlow = (NavigationBarTitle == Strings.PayProviderScreenTitle) || NewClaim.PayToId != null;

            ReloadCache();

            if (ClaimDocsList == null)
            {
                ClaimDocsList = new ObservableCollection<ClaimDocument>();
            }

            // The document list may already hold items from an earlier visit to this step, so the
            // add limit and the first page are worked out from it before anything else runs.
            CanAddMoreDocuments = ClaimDocsList.Count < MAX_DOCUMENTS;
            PagedDocumentsList = new ObservableCollection<ClaimDocument>();
            ReloadDocuments();

            if (editClaim.ClaimId != null)
            {
                SetPreprocessClaimData();
            }

            if (NewClaim != null && !string.IsNullOrEmpty(NewClaim.ClaimId) && editClaim.ClaimId == null)
            {
                _isEditing = true;
                SetPreprocessClaimData();
            }

            // Every subscription here uses Application.Current as the subscriber, so the
            // Unsubscribe before each Subscribe removes the handler of any earlier instance. Only
            // the newest view model then reacts to that message.
            MessagingCenter.Unsubscribe<App, List<string>>(Application.Current, "ImagesSelected");
            MessagingCenter.Subscribe<App, List<string>>(Application.Current, "ImagesSelected", async (App s, List<string> images) =>
            {
                await OnPhotoReceived(images, false);
            });

            MessagingCenter.Unsubscribe<AppViewModel, List<string>>(Application.Current, "AttachedReceiptImages");
            MessagingCenter.Subscribe<AppViewModel, List<string>>(Application.Current, "AttachedReceiptImages", async (sender, arg) =>
            {
                await OnPhotoReceived(arg, true);
            });

            CanContinue = IsDocumentsEnabled = true;

            EnableDocumentUpload = !_accountService.EmployerSettings.DisableDocumentUpload;

            MessagingCenter.Unsubscribe<ServiceTypeListViewModel, ServiceTypeDTO>(Application.Current, "serviceTypeName");
            // A chosen service type is checked in order: dependents not allowed for a non-primary
            // member, then pay-provider not allowed, then pay-provider not allowed on this type.
            // The first failing check shows a popup and the type is not applied. The two
            // pay-provider checks are skipped in the reimburse-myself flow.
            MessagingCenter.Subscribe<ServiceTypeListViewModel, ServiceTypeDTO>(Application.Current, "serviceTypeName", async (sender, serviceType) =>
            {
                if (!serviceType.AllowsDependentClaim && SelectedMember != null && !SelectedMember.IsPrimary)
                {
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(new BasicPopup(Strings.Error,
                        Strings.ServiceTypeNotAllowedErrorMessage), true);
                }
                else if (!serviceType.AllowPayProvider && !_isReimburseSelf)
                {
                    // This popup offers to switch to the reimburse-myself flow, and
                    // SelectedServiceTypeCallback handles the answer.
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(new TwoOptionsPopUp(string.Empty,
                        Strings.PayProviderError, Strings.ReimburseMyselfScreenTitle, Strings.CancelMinus, SelectedServiceTypeCallback), true);
                    ShowMainLoader = false;
                }
                else if (!serviceType.AllowPayProviderOnServiceType && !_isReimburseSelf)
                {
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(new TwoOptionsPopUp(string.Empty,
                        Strings.PayProviderServiceType, Strings.ReimburseMyselfScreenTitle, Strings.CancelMinus, SelectedServiceTypeCallback), true);
                    ShowMainLoader = false;
                }
                else
                {
                    // Only a type that passes every check is applied, which runs the
                    // SelectedServiceType setter with its wellness-category handling.
                    SelectedServiceType = serviceType;
                }
            });

            MessagingCenter.Unsubscribe<ServiceCategoryListViewModel, string>(Application.Current, "serviceCategoryName");
            MessagingCenter.Subscribe<ServiceCategoryListViewModel, string>(Application.Current, "serviceCategoryName",
                    (sender, arg) =>
                    {
                        SelectedServiceCategory = arg;
                    });

            MessagingCenter.Subscribe<AppViewModel, DependentDTO>(Application.Current, "selectedItem",
                    (sender, arg) =>
                    {
                        SelectedMember = arg;
                    });

            ShowAttachmentActionSheetCommand = new RelayCommand(async () =>
            {
                await ShowAttachmentActionSheet(_accountService);
            });

            AttachDocumentCommand = new RelayCommand<AttachmentAction>(async attachmentAction =>
            {
                await AttachDocument(attachmentAction);
            });

            SavePaymentCommand = new RelayCommand(async () =>
            {
                await SavePayment();
            });

            CancelPaymentCommand = new RelayCommand(async () =>
            {
                await CancelPayment();
            });

            PreviousStepCommand = new RelayCommand(async () =>
            {
                await PreviousStep();
            });

            GoNextCommand = new RelayCommand(async () =>
            {
                await GoNext();
            });

            ServiceTypeListCommand = new RelayCommand(async () =>
            {
                await ServiceTypeList();
            });

            ServiceCategoryListCommand = new RelayCommand(async () =>
            {
                await ServiceCategoryList();
            });

            SelectMemberCommand = new RelayCommand(async () =>
            {
                await SelectMember();
            });

            RemoveDocumentCommand = new RelayCommand<string>(RemoveDocument);

            DocumentsNextPageCommand = new RelayCommand(DocumentsNextPage);
            DocumentsPreviousPageCommand = new RelayCommand(DocumentsPreviousPage);
        }

        /// <summary>
        /// A "yes" restarts at step 1 with the reimburse-myself title and the original editClaim.
        /// The loader is hidden whatever the answer.
        /// </summary>
        async Task SelectedServiceTypeCallback(bool answer)
        {
            if (answer)
            {
                await Navigation.PushAsync<PaymentProcessStep1ViewModel>(
                            new Tuple<string, ClaimPreprocessDTO, bool>(Strings.ReimburseMyselfScreenTitle, _editClaim, false));
            }
            ShowMainLoader = false;
        }

        /// <summary>
        /// Fills the shared list from the claim's stored document ids only when the list is empty,
        /// so documents already attached on an earlier visit are not loaded a second time. Ids
        /// whose file fails to load are skipped.
        /// </summary>
        private async Task InitClaimDocsList()
        {
            if (!ClaimDocsList.Any() && NewClaim.ClaimDocs != null)
            {
                foreach (var item in NewClaim.ClaimDocs)
                {
                    var file = await _fileService.LoadFileAsync(item.imageId);
                    if (file != null) ClaimDocsList.Add(new ClaimDocument(file));
                }
            }
        }

        /// <summary>
        /// Copies the saved claim's text fields into the bound properties. The first three go
        /// through setters that also recompute IsAllowSave.
        /// </summary>
        private void SetPreprocessClaimData()
        {
            ServiceForLabel = NewClaim.ServiceForName;
            ServiceType = NewClaim.ServiceTypeName;
            ServiceCategory = NewClaim.ServiceCategoryName;

            DescriptionTextLabel = NewClaim.Description;
            AccountInvoiceNumberTextLabel = NewClaim.AccountInvoiceNumber;
            CheckMemoTextLabel = NewClaim.CheckMemo;

            ShowMainLoader = false;
        }

        /// <summary>
        /// The service list is fetched only when the claim already names a type, so that the type
        /// object, and through it its category, can be resolved. Documents are loaded after that.
        /// </summary>
        public override async Task Init()
        {
            if (!string.IsNullOrEmpty(NewClaim.ServiceTypeName))
                await GetServicesList(false, true);
            await InitClaimDocsList();
        }

        /// <summary>
        /// The service-type request is always sent. What happens to the response depends on the
        /// flags: an initial load of a saved claim, a user opening the type list, or a silent
        /// refresh that resolves the selected type by its saved name. With no category and no
        /// initial load the response is only fetched.
        /// </summary>
        public async Task GetServicesList(bool isCommand, bool initialLoad = false)
        {
            var sTypeCommand = new ServiceTypeCommand
            {
                employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                sessionId = _accountService.CurrentUser.SessionID,
                DateOfService = NewClaim.DateOfService
            };

            var response = await _claimService.ServiceTypes(sTypeCommand);

            // The category is set before the type because the category setter clears ServiceType.
            // Setting the type afterwards puts the type's name back into the label.
            if (initialLoad && NewClaim.ClaimId != null && NewClaim.ServiceTypeName != null)
            {
                var success = await HandleResponseAsync(response);
                if (success)
                {
                    if (response != null && response.Types != null && response.Types.Count > 0)
                    {
                        foreach (var item in response.Types)
                        {
                            if (NewClaim.ServiceTypeName.Equals(item.Name))
                            {
                                SelectedServiceCategory = item.SectionName;
                                SelectedServiceType = item;
                                break;
                            }
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(SelectedServiceCategory))
            {
                var success = await HandleResponseAsync(response);
                if (success)
                {
                    // The list page opens even when no types came back. That case is only written
                    // to the log.
                    if (isCommand)
                    {
                        if (response == null || response.Types == null || response.Types.Count == 0)
                        {
                            _log.Error(new ServiceTypeListException());
                        }

                        await Navigation.PushAsync<ServiceTypeListViewModel>(
                            new Tuple<string, ServiceTypeListDTO>(SelectedServiceCategory, response));
                    }
                    else
                    {
                        // Looks the type up again by its saved name only when none is selected
                        // yet. It then matches the member, which only does anything in edit mode.
                        if (!string.IsNullOrEmpty(NewClaim.ServiceTypeName) && SelectedServiceType == null)
                        {
                            SelectedServiceType = response.Types.ToObservableCollection().FirstOrDefault(c => c.Name.Equals(NewClaim.ServiceTypeName));
                        }
                        GetMember();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same service-type request as GetServicesList, because categories are taken from
        /// the returned types. Any exception is logged and shown as a generic service error.
        /// </summary>
        public async Task GetServiceCategoriesList(bool isCommand)
        {
            try
            {
                var sTypeCommand = new ServiceTypeCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                    DateOfService = NewClaim.DateOfService
                };

                var response = await _claimService.ServiceTypes(sTypeCommand);
                var success = await HandleResponseAsync(response);

                if (success)
                {
                    // No types for the date of service means no claim can be made for that date.
                    // The date is shown as MM/dd/yyyy, the shared state is cleared and this page
                    // is taken off the stack after the dashboard is pushed.
                    if (response.Types.Count == 0)
                    {
                        ShowMainLoader = false;
                        await DisplayAlert(null, Strings.DateOfServiceError + " "
                            + Convert.ToDateTime(NewClaim.DateOfService).ToString("MM/dd/yyyy"),
                            Strings.Ok, new CancellationTokenSource());

                        ClaimDocsList = null;
                        PaymentProcessStep1ViewModel.NewClaim = null;
                        await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
                        Navigation.Remove(this);
                        return;
                    }

                    if (isCommand)
                    {
                        if (response == null || response.Types == null || response.Types.Count == 0)
                        {
                            _log.Error(new ServiceTypeListException());
                        }

                        await Navigation.PushAsync<ServiceCategoryListViewModel>(
                            new Tuple<ServiceTypeListDTO>(response));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(NewClaim.ServiceTypeName) && SelectedServiceType == null)
                        {
                            SelectedServiceType = response.Types.ToObservableCollection().FirstOrDefault(c => c.Name.Equals(NewClaim.ServiceTypeName));
                        }
                        GetMember();
                    }
                }
            }
            catch (Exception ex)
            {
                LogFactory.Get(this).Error($"Error getting service categories list: {ex.Message}");
                await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
            }
        }

        /// <summary>
        /// Takes the first ServiceFors entry as the main member. An empty list makes SelectedMember
        /// null, which the setter ignores.
        /// </summary>
        public void SetMainMember()
        {
            SelectedMember = _claimService.ClaimPrefillData.ServiceFors.FirstOrDefault();
        }

        /// <summary>
        /// Only in edit mode, a member is matched either by a ServiceForName equal to the trimmed
        /// saved name or by an Id equal to the saved ServiceFor. When nothing matches, the current
        /// selection is kept.
        /// </summary>
        public void GetMember()
        {
            if (!string.IsNullOrEmpty(NewClaim.ServiceForName) && _isEditing)
            {
                var member = _claimService.ClaimPrefillData.ServiceFors.FirstOrDefault(c =>
                    c.ServiceForName.Equals(NewClaim.ServiceForName.Trim()) || c.Id.Equals(NewClaim.ServiceFor));
                if (member != null)
                {
                    SelectedMember = member;
                }
            }
        }

        /// <summary>
        /// Runs after ValidateStep2 passes. It makes sure the claim fields are complete through
        /// SavePaymentInformation and then moves to the confirmation page. If that method returns
        /// false, nothing happens and no message is shown.
        /// </summary>
        public async Task SendClaimPreprocess()
        {
            // When the user has not touched the type or category, the list is reloaded so
            // SelectedServiceType can be rebuilt from the saved name before the type id is read.
            if (!_typeHasChanged)
            {
                ShowMainLoader = true;
                await GetServicesList(false);
                ShowMainLoader = false;
            }

            GetMember();

            if (SavePaymentInformation())
            {
                var submitCommand = new SubmitClaimCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                };

                // Only a brand-new claim is sent to the server for preprocessing. Edited and
                // submitted claims skip the call and go to confirmation with NewClaim as it is.
                if (!_isEditing && !_isSubmiting)
                {
                    var response = await _claimService.SubmitClaim(submitCommand, ClaimSubmitOptions.Preprocess, NewClaim);
                    if (response != null)
                    {
                        var success = await HandleResponseAsync(response);
                        if (success)
                        {
                            // The confirmation page gets the server's preprocessed claim, not
                            // NewClaim. Navigation happens inside the callback given to
                            // DisplayDocsRequiredIfNeed along with the current document count.
                            await DisplayDocsRequiredIfNeed(_accountService, ClaimDocsList?.Count ?? 0, async b =>
                            {
                                await Navigation.PushAsync<PaymentProcessConfirmationViewModel>(
                                    new Tuple<ClaimPreprocessDTO, string, bool>(response, _navigationBarTitle, _isEditing));
                            });
                            AnalyticsHelper.Track(PageName.PaymentProcessStep2, PageName);
                        }
                        else
                        {
                            // Status codes R001 and R002 end the flow the same way a null response
                            // does: an error, cleared shared state and a move to the dashboard.
                            // Any other failure leaves the user on this page.
                            if (response.Status == "R001" || response.Status == "R002")
                            {
                                ShowMainLoader = false;
                                await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                                ClaimDocsList = null;
                                PaymentProcessStep1ViewModel.NewClaim = null;
                                await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
                                Navigation.Remove(this);
                            }
                        }
                    }
                    else
                    {
                        ShowMainLoader = false;
                        await DisplayAlert(Strings.Error, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                        ClaimDocsList = null;
                        PaymentProcessStep1ViewModel.NewClaim = null;
                        await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
                        Navigation.Remove(this);
                    }
                }
                else
                {
                    await DisplayDocsRequiredIfNeed(_accountService, ClaimDocsList?.Count ?? 0, async b =>
                    {
                        await Navigation.PushAsync<PaymentProcessConfirmationViewModel>(
                            new Tuple<ClaimPreprocessDTO, string, bool>(NewClaim, _navigationBarTitle, _isEditing));
                        AnalyticsHelper.Track(PageName.PaymentProcessStep2, PageName);
                    });
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, each with its own
        /// message. Member and type must not be placeholders, dependents must be allowed or the
        /// member must be primary, and the invoice number and memo must be unchanged by
        /// CharLimiter.PureAscii.
        /// </summary>
        private async Task<bool> ValidateStep2()
        {
            try
            {
                if (string.IsNullOrEmpty(ServiceForLabel) || ServiceForLabel.Equals(Strings.ServiceForPlaceholder))
                {
                    ShowMainLoader = false;
                    await DisplayAlert(null, Strings.SelectWhoThisService, Strings.Ok, new CancellationTokenSource());
                    return false;
                }

                if (string.IsNullOrEmpty(ServiceType) || ServiceType.Equals(Strings.ServiceTypePlaceholder))
                {
                    ShowMainLoader = false;
                    await DisplayAlert(null, Strings.SelectServiceType, Strings.Ok, new CancellationTokenSource());
                    return false;
                }

                // A missing type counts as not allowing dependents and a missing member counts as
                // not primary, so if either is null the claim is rejected unless both allow it.
                bool allowDependentClaim = SelectedServiceType?.AllowsDependentClaim ?? false;
                bool isPrimary = SelectedMember?.IsPrimary ?? false;

                if (!allowDependentClaim && !isPrimary)
                {
                    ShowMainLoader = false;
                    await Navigation.CurrentPage.Navigation.PushPopupAsync(
                        new BasicPopup(Strings.Error, Strings.ServiceTypeNotAllowedErrorMessage), true);
                    return false;
                }

                if (AccountInvoiceNumberTextLabel != null &&
                    !AccountInvoiceNumberTextLabel.Equals(CharLimiter.PureAscii(AccountInvoiceNumberTextLabel)))
                {
                    ShowMainLoader = false;
                    await DisplayAlert(null, Strings.FillAccountInvoiceNumber, Strings.Ok, new CancellationTokenSource());
                    return false;
                }

                if (CheckMemoTextLabel != null && !CheckMemoTextLabel.Equals(CharLimiter.PureAscii(CheckMemoTextLabel)))
                {
                    ShowMainLoader = false;
                    await DisplayAlert(null, Strings.FillCheckMemo, Strings.Ok, new CancellationTokenSource());
                    return false;
                }

                IsDocumentsEnabled = true;
                CanContinue = true;

                return true;
            }
            catch (Exception e)
            {
                // On an unexpected error the current field values are sent to App Center Crashes,
                // with the selected type and member serialized as JSON or recorded as "Was null".
                // Documents and continuing are then turned off.
                var jsonServiceType = "Was null";
                if (SelectedServiceType != null)
                    jsonServiceType = JsonConvert.SerializeObject(SelectedServiceType, Formatting.Indented);
                var jsonMember = "Was null";
                if (SelectedMember != null)
                    jsonMember = JsonConvert.SerializeObject(SelectedMember, Formatting.Indented);
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "ServiceForLabel", ServiceForLabel },
                    { "ServiceType", ServiceType },
                    { "SelectedServiceType", jsonServiceType},
                    { "SelectedMember", jsonMember},
                    { "AccountInvoiceNumberTextLabel", AccountInvoiceNumberTextLabel },
                    { "CheckMemoTextLabel", CheckMemoTextLabel }
                });
                await DisplayAlert(null, Strings.ServiceError, Strings.Ok, new CancellationTokenSource());
                IsDocumentsEnabled = false;
                CanContinue = false;

                return false;
            }
        }

        /// <summary>
        /// Submits with the create-processing option. With comesFromCommand it shows success,
        /// clears the shared state and leaves the page. Otherwise it only replaces NewClaim with
        /// the server's response.
        /// </summary>
        private async Task CreateClaimProcessing(bool comesFromCommand)
        {
            // Reloads the service list first so that SelectedServiceType, and with it the type id,
            // is resolved before the fields are copied.
            await GetServicesList(false);

            if (SavePaymentInformation())
            {
                var submitCommand = new SubmitClaimCommand
                {
                    employeeId = _accountService.CurrentUser.SelectedEmployer.EmployeeID,
                    sessionId = _accountService.CurrentUser.SessionID,
                };

                var response = await _claimService.SubmitClaim(submitCommand, ClaimSubmitOptions.FCCreateProcessing, NewClaim);
                var success = await HandleResponseAsync(response);
                if (success)
                {
                    if (comesFromCommand)
                    {
                        // Edited and submitted claims ask the claims list to reload, passing the
                        // response's ChargeId and false.
                        if (_isEditing || _isSubmiting)
                        {
                            MessagingCenter.Send<object, Tuple<string, bool>>(this, "reloadClaimsList", new Tuple<string, bool>(response.ChargeId, false));
                        }
                        ShowMainLoader = false;
                        await DisplayAlert(Strings.Success, Strings.ClaimSuccesfullySaved, Strings.Ok, new CancellationTokenSource());
                        ClaimDocsList = null;
                        PaymentProcessStep1ViewModel.NewClaim = null;

                        if (_isSubmiting)
                        {
                            await Navigation.PopAsync();
                        }
                        else if (_isEditing)
                        {
                            ShowMainLoader = true;
                            // In edit mode the page below this one, at index Count - 2, is removed
                            // before popping, so the user goes back two levels in one step.
                            Navigation.Remove(Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                            await Navigation.PopAsync();
                            ShowMainLoader = false;
                        }
                        else
                        {
                            ShowMainLoader = true;
                            await Navigation.PushAsync<DashboardViewModel>(new NavigationData<PageName>(PageName));
                            Navigation.Remove(this);
                            // Android doesn't change immediately, added a bit of delay for a better user experience
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                await Task.Delay(500);
                            }
                            ShowMainLoader = false;
                        }
                    }
                    else
                    {
                        // NewClaim is replaced only on success and when not started from the save
                        // command.
                        NewClaim = response;
                    }
                }
            }
            else
            {
                await DisplayAlert(null, Strings.YouMustCompleteAllFields, Strings.Ok, new CancellationTokenSource());
            }
        }

        /// <summary>
        /// Copies the bound fields into NewClaim and returns whether both ids needed to submit are
        /// present. The Optional placeholder is stored as an empty string and other text is
        /// trimmed.
        /// </summary>
        protected bool SavePaymentInformation()
        {
            NewClaim.ServiceTypeName = ServiceType;
            NewClaim.ServiceForName = ServiceForLabel;
            NewClaim.Description = DescriptionTextLabel == Strings.Optional ? string.Empty : DescriptionTextLabel?.Trim();
            NewClaim.AccountInvoiceNumber = AccountInvoiceNumberTextLabel == Strings.Optional ? string.Empty : AccountInvoiceNumberTextLabel?.Trim();
            NewClaim.CheckMemo = CheckMemoTextLabel == Strings.Optional ? string.Empty : CheckMemoTextLabel?.Trim();


            // With a type selected, an empty ServiceType label stores that empty label instead of
            // the id, which makes this method return false. With no type selected, the id saved by
            // OnPop is used only when the claim has none yet.
            if (SelectedServiceType != null)
            {
                NewClaim.ServiceTypeId = !string.IsNullOrEmpty(ServiceType) ? SelectedServiceType.ServiceTypeId : ServiceType;
            }
            else if (NewClaim.ServiceTypeId == null)
            {
                NewClaim.ServiceTypeId = SettingsHelper.GetSettingsString("ServiceTypeId");
            }

            // With no member selected, the ServiceFor value saved by OnPop is always used, even if
            // the claim already had one.
            if (SelectedMember != null)
            {
                NewClaim.ServiceFor = !string.IsNullOrEmpty(ServiceForLabel) ? SelectedMember.Id : ServiceForLabel;
            }
            else
            {
                NewClaim.ServiceFor = SettingsHelper.GetSettingsString("ServiceFor");
            }

            if (string.IsNullOrEmpty(NewClaim.ServiceTypeId) || string.IsNullOrEmpty(NewClaim.ServiceFor)) return false;

            return true;
        }

        public void ReloadCache()
        {
        }

        /// <summary>
        /// Saves the claim fields under fixed settings keys when the page is popped.
        /// SavePaymentInformation reads the "ServiceTypeId" and "ServiceFor" keys back later as
        /// fallbacks.
        /// </summary>
        public override void OnPop(bool modal)
        {
            base.OnPop(modal);
            SavePaymentInformation();
            SettingsHelper.SaveSettings("ServiceTypeName", NewClaim.ServiceTypeName);
            SettingsHelper.SaveSettings("Description", NewClaim.Description);
            SettingsHelper.SaveSettings("AccountInvoiceNumber", NewClaim.AccountInvoiceNumber);
            SettingsHelper.SaveSettings("CheckMemo", NewClaim.CheckMemo);
            SettingsHelper.SaveSettings("ServiceForName", NewClaim.ServiceForName);
            SettingsHelper.SaveSettings("ServiceTypeId", NewClaim.ServiceTypeId);
            SettingsHelper.SaveSettings("ServiceFor", NewClaim.ServiceFor);
        }
        /// <summary>
        /// Downloads the whole file at the URL in one synchronous call and writes it to local
        /// application data as receiptDocs_ followed by the current ticks. It returns that path so
        /// the file can be loaded like a picked image.
        /// </summary>
        private string GetImageBitmapFromUrl(string url)
        {
            using var webClient = new WebClient();
            var imageBytes = webClient.DownloadData(url);

            Stream stream = new MemoryStream(imageBytes);

            // A URL containing "pdf" anywhere gets a .pdf extension. Every other URL is saved as
            // .png.
            string extension = url.Contains("pdf") ? "pdf" : "png";
            var fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), string.Format("receiptDocs_{0}.{1}", DateTime.Now.Ticks, extension));

            using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(fileStream);
            }

            return fileName;
        }

        /// <summary>
        /// Attaching is blocked while one file is handled. A file that would go past MAX_DOCUMENTS
        /// is refused with a message, and ReloadDocuments(true) moves to the page where a new
        /// document appears.
        /// </summary>
        protected override async Task OnDocumentReceived(FileResult fileResult)
        {
            if (fileResult != null)
            {
                ShowMainLoader = true;
                AttachDocumentCommand.CanRun = false;
                CanAddMoreDocuments = false;
                try
                {
                    if (ClaimDocsList.Count < MAX_DOCUMENTS)
                    {
                        ClaimDocsList.Add(new ClaimDocument(fileResult));
                        await ReloadDocuments(true);

                        DocumentsAttached = string.Format(Strings.DocumentsCounter, ClaimDocsList.Count());
                        ShowDocuments = true;
                    }
                    else
                    {
                        // Android doesn't change immediately, added a bit of delay for a better user experience
                        await Task.Delay(500);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(null, string.Format(Strings.MaxDocuments, MAX_DOCUMENTS),
                                    Strings.Ok, new CancellationTokenSource());
                        });
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    await Task.Delay(500);
                    ShowError(Strings.AddDocumentError);
                }

                // Recomputed after both success and failure, so the add button matches the real
                // list size again.
                CanAddMoreDocuments = ClaimDocsList.Count < MAX_DOCUMENTS;
                AttachDocumentCommand.CanRun = true;
                ShowMainLoader = false;
            }
        }
        /// <summary>
        /// Takes the whole batch or none of it. With 3 documents attached, 2 new images make 5 and
        /// are accepted, but 3 new images make 6 and all are refused.
        /// </summary>
        protected override async Task OnPhotoReceived(List<string> images, bool isReceipt)
        {
            if (images != null)
            {
                ShowMainLoader = true;
                AttachDocumentCommand.CanRun = false;
                CanAddMoreDocuments = false;

                if (ClaimDocsList == null)
                {
                    ClaimDocsList = new ObservableCollection<ClaimDocument>();
                }

                try
                {
                    // Receipt images arrive as URLs and are downloaded to a local file first.
                    // Other images are already local paths.
                    if (ClaimDocsList?.Count + images?.Count <= MAX_DOCUMENTS)
                    {
                        ShowMainLoader = true;
                        foreach (var item in images)
                        {
                            var itemToLoad = item;
                            if (isReceipt)
                            {
                                itemToLoad = GetImageBitmapFromUrl(item);
                            }

                            var file = await Resolver.Get<IFileService>().LoadFileAsync(itemToLoad);

                            await HandleImageToPush(file);

                            // Each image queues its own reload on the main thread. Each reload
                            // passes added = true, so the page moves forward when the new document
                            // no longer fits on the current one.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await ReloadDocuments(true);
                            });
                        }

                        ShowDocuments = true;
                        GC.Collect();
                    }
                    else
                    {
                        // Android doesn't change immediately, added a bit of delay for a better user experience
                        await Task.Delay(500);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(null, string.Format(Strings.MaxDocuments, MAX_DOCUMENTS),
                                    Strings.Ok, new CancellationTokenSource());
                        });
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    await Task.Delay(500);
                    ShowError(Strings.AddDocumentError);
                }

                CanAddMoreDocuments = ClaimDocsList?.Count < MAX_DOCUMENTS;
                AttachDocumentCommand.CanRun = true;
                ShowMainLoader = false;
            }
        }

        /// <summary>
        /// With an image service available, the image data is resized by ImageResizer with 960 by
        /// 960 arguments, saved through the file service and then added. Without one, the file is
        /// added as it came.
        /// </summary>
        private async Task HandleImageToPush(Common.File file)
        {
            if (_imageService != null)
            {
                Common.File fileForUpload = file;

                if (file.Data != null)
                {
                    var resizedImage = await ImageResizer.ResizeImage(file.Data, _editClaim.ClaimIdDecoded, 960f, 960f);
                    file.Data = resizedImage;
                }

                if (fileForUpload != null)
                {
                    await Resolver.Get<IFileService>().SaveFileAsync(fileForUpload);
                    ClaimDocsList.Add(new ClaimDocument(fileForUpload));
                }
            }
            else
            {
                ClaimDocsList.Add(new ClaimDocument(file));
            }
        }

        /// <summary>
        /// Works out the page count with ceiling division, adjusts the current page and updates
        /// every paging and counter property at once. The list itself is refilled later on the main
        /// thread. It does its work before returning an already completed Task, so calls that do
        /// not await it still see updated flags.
        /// </summary>
        private Task ReloadDocuments(bool added = false)
        {
            var documentsQuantity = ClaimDocsList?.Count() ?? 0;
            // With 4 documents: (4 + 3 - 1) / 3 = 2 pages. With 0 documents the result is 0, and
            // the current page is left as it was.
            var totalPages = (documentsQuantity + DOCUMENT_PAGE_SIZE - 1) / (DOCUMENT_PAGE_SIZE);
            PagedDocumentsList.Clear();
            if (documentsQuantity > 0)
            {
                if (added)
                {
                    // After an add, the page moves forward once when the documents no longer fit
                    // up to the current page. For example, a fourth document on page 1 gives 4 >
                    // 3, so page 2 is shown.
                    if (documentsQuantity > DOCUMENT_PAGE_SIZE * _documentsPage)
                    {
                        _documentsPage++;
                    }
                }

                // After a removal the current page may no longer exist. With 3 documents left and
                // page 2 showing, it falls back to page 1.
                if (_documentsPage > totalPages)
                {
                    _documentsPage = totalPages;
                }

                // Worked out before the dispatch, so the queued refill uses the page chosen here.
                // Page 2 skips 3 and shows documents 4 and 5.
                var docsToSkip = DOCUMENT_PAGE_SIZE * (_documentsPage - 1);

                // The refill clears again on the main thread so that several queued refills, such
                // as one per added image, still leave exactly one page in the list.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PagedDocumentsList.Clear();
                    PagedDocumentsList.AddRange(ClaimDocsList.Skip(docsToSkip).Take(DOCUMENT_PAGE_SIZE));
                });
            }

            ShowDocuments = documentsQuantity > 0;
            CanAddMoreDocuments = documentsQuantity < MAX_DOCUMENTS;
            DocumentsAttached = string.Format(Strings.DocumentsCounter, documentsQuantity);
            // Next is shown only when there is more than one page and the last page is not
            // showing. With 4 documents on page 1 it shows, and on page 2 it does not.
            DocumentsNextPageIsVisible = documentsQuantity > DOCUMENT_PAGE_SIZE && _documentsPage != totalPages;
            DocumentsPrevPageIsVisible = _documentsPage > 1;

            return Task.CompletedTask;
        }
    }
}
