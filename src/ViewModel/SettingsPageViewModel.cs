/*
 * Builds and handles the settings menu. Init assembles DRAROREXMenu entries from the account
 * service's employer flags, user state and account list, then publishes them through MenuList in
 * one assignment. When the view sets SelectedItem, the setter runs SelectedItemCommand, which
 * calls SelectedItemBehavior. That method matches the tapped entry by its MenuName text and then
 * records analytics and pushes the matching page, shows a dialog, opens a browser or logs out. It
 * ends by clearing SelectedItem so the same entry can be tapped again. CloseSettingsCommand pops
 * the page and blocks repeat runs while the pop is awaited.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.DTO;
using EvroRa.Helpers;
using EvroRa.Model;
using EvroRa.Resources;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;
using EvroRa.ViewModel.Settings;
using Xamarin.Essentials;

namespace EvroRa.ViewModel
{
    public class SettingsPageViewModel : AppViewModel
    {
        private DRAROREXMenu _selectedItem;
        private ObservableCollection<DRAROREXMenu> _menuList;
        private readonly IAccountService accountService;
        private readonly IFeatureFlagManager featureFlagManager;

        protected override PageName PageName => PageName.Settings;
        public RelayCommand<DRAROREXMenu> SelectedItemCommand { get; private set; }

        /// <summary>
        /// Setting a non-null item runs SelectedItemCommand at once. Setting null only updates the
        /// field, which is how SelectedItemBehavior resets the selection without triggering itself
        /// again.
        /// </summary>
        public DRAROREXMenu SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                if (value != null)
                    SelectedItemCommand.Execute(value);
            }
        }

        public RelayCommand CloseSettingsCommand { get; private set; }

        /// <summary>
        /// CanRun is off while PopAsync is awaited, so a second tap on close during the pop does
        /// not pop a further page.
        /// </summary>
        private async Task CloseSettings()
        {
            CloseSettingsCommand.CanRun = false;
            AnalyticsHelper.Track(UserTapped.Close, PageName);
            await Navigation.PopAsync();
            CloseSettingsCommand.CanRun = true;
        }

        public ObservableCollection<DRAROREXMenu> MenuList
        {
            get => _menuList;
            set => SetProperty(ref _menuList, value);
        }

        /// <summary>
        /// Both commands wrap async lambdas that await the private methods below.
        /// </summary>
        public SettingsPageViewModel(IAccountService accountService, IFeatureFlagManager featureFlagManager)
        {
            this.accountService = accountService;
            this.featureFlagManager = featureFlagManager;
            CloseSettingsCommand = new RelayCommand(async () => await CloseSettings(), true);
            SelectedItemCommand = new RelayCommand<DRAROREXMenu>(async m => await SelectedItemBehavior(m), true);
        }

        /// <summary>
        /// Base initialization is awaited first, and entries appear in the order they are added.
        /// For example, take an employer with payment cards enabled, one FSA account, no optional
        /// centers, no receipt folder or communications, no commuter link and no HSID login. It
        /// gets BankAccounts, PaymentCard, EligibilityScanner, Profile, Dependents, FAQs,
        /// QualityMedicalExpenseSearch, FeedbackNavigationTitle, PrivacyPolicy, TermsOfUse, LogOut.
        /// CurrentUser and its SelectedEmployer are read without null checks, so they must be set
        /// before Init runs.
        /// </summary>
        public override async Task Init()
        {
            await base.Init();

            var menuList = new ObservableCollection<DRAROREXMenu>();
            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.DirectDepositIcon, MenuName = Strings.BankAccounts });
            // With the null-conditional, a null EmployerSettings yields null rather than false.
            // The payment card entry therefore appears only when settings exist and the link is
            // explicitly not disabled.
            if (accountService.EmployerSettings?.DisablePaymentCardLink == false)
            {
                menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.ProviderIcon, MenuName = Strings.PaymentCard });
            }

            // The scanner entry is added if any account is HSA or FSA. The break stops at the
            // first match, so several such accounts still give one entry. A null list adds
            // nothing.
            if (accountService.AccountOverviewList != null)
            {
                foreach (var item in accountService.AccountOverviewList)
                {
                    if (item.IsHsa() || item.IsFSA())
                    {
                        menuList.Add(new DRAROREXMenu
                        {
                            ImagePath = SVGPath.BardCodeIcon,
                            MenuName = Strings.EligibilityScanner
                        });
                        break;
                    }
                }
            }

            // Comparing with true means a null flag hides the entry, the same as false.
            if (accountService.CurrentUser.SelectedEmployer.ShowDocumentCenter == true)
            {
                menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.FolderOpen, MenuName = Strings.DocumentCenter });
            }

            if (accountService.CurrentUser.SelectedEmployer.ShowContributionCenter)
            {
                menuList.Add(new DRAROREXMenu
                {
                    ImagePath = SVGPath.HSAContributionIcon,
                    MenuName = Strings.HSAContribution
                });
            }

            if (accountService.CurrentUser.SelectedEmployer.ShowInvestmentCenter)
            {
                menuList.Add(new DRAROREXMenu
                {
                    ImagePath = SVGPath.InvestmentCenterIcon,
                    MenuName = Strings.InvestmentCenter
                });
            }

            if (accountService.CurrentUser.SelectedEmployer.ShowHSABeneficiaries)
            {
                menuList.Add(new DRAROREXMenu
                {
                    ImagePath = SVGPath.HSABeneficiariesIcon,
                    MenuName = Strings.Beneficiaries
                });
            }
            if (accountService.CommuterBenefitsLink != null)
            {
                menuList.Add(new DRAROREXMenu
                {
                    ImagePath = SVGPath.CommuterIcon,
                    MenuName = Strings.CommuterBenefits
                });
            }

            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.HomeIcon, MenuName = Strings.Profile });
            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.HeartIcon, MenuName = Strings.Dependents });
            if (accountService.CurrentUser.SelectedEmployer.ShowReceiptFolder)
            {
                menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.MyreceiptFolder, MenuName = Strings.MyReceiptFolder });
            }
            // As with the payment card check, a null EmployerSettings hides this entry.
            if (accountService.EmployerSettings?.ShowCommunicationPreferences == true)
            {
                menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.BellIcon, MenuName = Strings.Communications });
            }
            if (accountService.CurrentUser.IsUsingHsidLogin)
            {
                menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.PadLockIcon, MenuName = Strings.AccountRecovery });
            }
            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.CommentIcon, MenuName = Strings.FAQs });
            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.SearchIcon, MenuName = Strings.QualityMedicalExpenseSearch });
            menuList.Add(new DRAROREXMenu
            {
                ImagePath = SVGPath.FeedbackIcon,
                MenuName = Strings.FeedbackNavigationTitle
            });
            menuList.Add(new DRAROREXMenu
            {
                ImagePath = SVGPath.PrivacyStatementIcon,
                MenuName = Strings.PrivacyPolicy
            });
            menuList.Add(new DRAROREXMenu
            {
                ImagePath = SVGPath.PrivacyStatementIcon,
                MenuName = Strings.TermsOfUse
            });
            menuList.Add(new DRAROREXMenu { ImagePath = SVGPath.LogoutIcon, MenuName = Strings.LogOut });
            // The collection is filled while still local and assigned once, so the view sees a
            // single MenuList change rather than one notification per added entry.
            MenuList = menuList;
        }

        /// <summary>
        /// Each branch compares MenuName with a Strings value, the same values Init used as labels,
        /// so routing follows the localized text. The checks are separate ifs, not an else chain,
        /// so every check runs on each tap. Text that matches no branch only reaches the final
        /// reset. Most branches record a tap event, await the push, then record the page event.
        /// </summary>
        private async Task SelectedItemBehavior(DRAROREXMenu m)
        {
            if (m.MenuName == Strings.Profile)
            {
                AnalyticsHelper.Track(UserTapped.Profile, PageName);
                await Navigation.PushAsync<MyProfileViewModel>();
                AnalyticsHelper.Track(PageName.MyProfile, PageName);
            }

            if (m.MenuName == Strings.Dependents)
            {
                AnalyticsHelper.Track(UserTapped.Dependents, PageName);
                // The tuple (true, false, false) is passed as the navigation parameter.
                await Navigation.PushAsync<DependentListViewModel>((true, false, false));
                AnalyticsHelper.Track(PageName.Dependents, PageName);
            }

            if (m.MenuName == Strings.BankAccounts)
            {
                // ShowMainLoader stays on until the push completes and the page event is recorded.
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.BankAccounts, PageName);
                await Navigation.PushAsync<BankingViewModel>();
                AnalyticsHelper.Track(PageName.BankAccounts, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.AccountRecovery)
            {
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.AccountRecovery, PageName);
                await Navigation.PushAsync<AccountRecoveryPageViewModel>();
                AnalyticsHelper.Track(PageName.AccountRecovery, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.PaymentCard)
            {
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.PaymentCards, PageName);
                // The SeparateEntity feature flag picks which payment card view model is pushed.
                // Both receive the same one-element tuple holding true.
                if (featureFlagManager.IsEnabled(Features.SeparateEntity))
                {
                    await Navigation.PushAsync<PaymentCardViewModel>(ValueTuple.Create(true));
                }
                else
                {
                    await Navigation.PushAsync<PaymentCardViewModelOld>(ValueTuple.Create(true));
                }
                AnalyticsHelper.Track(PageName.PaymentCards, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.Beneficiaries)
            {
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.Beneficiaries, PageName);
                await Navigation.PushAsync<BeneficiariesViewModel>();
                AnalyticsHelper.Track(PageName.Beneficiaries, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.Communications)
            {
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.Communications, PageName);
                await Navigation.PushAsync<CommunicationViewModel>();
                AnalyticsHelper.Track(PageName.Communications, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.HSAContribution)
            {
                ShowMainLoader = true;
                AnalyticsHelper.Track(UserTapped.HSAContributions, PageName);
                await Navigation.PushAsync<HSAContributionViewModel>();
                AnalyticsHelper.Track(PageName.HSAContributions, PageName);
                ShowMainLoader = false;
            }

            if (m.MenuName == Strings.InvestmentCenter)
            {
                AnalyticsHelper.Track(UserTapped.InvestmentCenter, PageName);
                await Navigation.PushAsync<InvestmentCenterViewModel>();
                AnalyticsHelper.Track(PageName.InvestmentCenter, PageName);
            }
            if (m.MenuName == Strings.CommuterBenefits)
            {
                await Navigation.PushAsync<CommuterBenefitsViewModel>();
                AnalyticsHelper.Track(PageName.CommuterBenefits, PageName);
            }

            // Camera permission is requested only when it is not already granted. Navigation
            // happens either way, and the scanner gets the title plus whether access ended up
            // granted; a denied request yields (EligibilityScanner, false).
            if (m.MenuName == Strings.EligibilityScanner)
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                    status = await Permissions.RequestAsync<Permissions.Camera>();

                var hasCameraAccess = status == PermissionStatus.Granted;
                await Navigation.PushAsync<FSAEligibilityScannerViewModel>((Strings.EligibilityScanner, hasCameraAccess));
                AnalyticsHelper.Track(PageName.FSAScanner, PageName);
            }

            if (m.MenuName == Strings.DocumentCenter)
            {
                AnalyticsHelper.Track(UserTapped.DocumentCenter, PageName);
                await Navigation.PushAsync<DocumentCenterViewModel>();
                AnalyticsHelper.Track(PageName.DocumentCenter, PageName);
            }

            if (m.MenuName == Strings.FAQs)
            {
                AnalyticsHelper.Track(UserTapped.FrequentlyAskedQuestions, PageName);
                await Navigation.PushAsync<FaqViewModel>();
                AnalyticsHelper.Track(PageName.FrequentlyAskedQuestions, PageName);
            }

            if (m.MenuName == Strings.QualityMedicalExpenseSearch)
            {
                // The app is left only after the user confirms. The URL then opens in the external
                // browser, and this entry records no analytics.
                var isOk = await Dialogs.ConfirmAsync(Strings.YouAreNowLeavingQMEMessage, Strings.Confirm,
                    Strings.ImSureLabel, Strings.NevermindLabel);
                if (isOk)
                {
                    await Browser.OpenAsync(AppConfig.QMEUrl, BrowserLaunchMode.External);
                }
            }

            if (m.MenuName == Strings.FeedbackNavigationTitle)
            {
                AnalyticsHelper.Track(UserTapped.Feedback, PageName);
                await Navigation.PushAsync<FeedbackViewModel>();
                AnalyticsHelper.Track(PageName.Feedback, PageName);
            }

            if (m.MenuName == Strings.MobileChat)
            {
                AnalyticsHelper.Track(UserTapped.Chat, PageName);
                await Navigation.PushAsync<ChatViewModel>();
                AnalyticsHelper.Track(PageName.Chat, PageName);
            }

            if (m.MenuName == Strings.PrivacyTitle)
            {
                AnalyticsHelper.Track(UserTapped.TermsOfService, PageName);
                await Navigation.PushAsync<PrivacyStatementViewModel>();
                AnalyticsHelper.Track(PageName.PrivacyStatement, PageName);
            }
            if (m.MenuName == Strings.TermsOfUse)
            {
                AnalyticsHelper.Track(UserTapped.TermsOfUse, PageName);
                await Navigation.PushAsync<TermsOfUseViewModel>();
                AnalyticsHelper.Track(PageName.TermsOfUse, PageName);
            }

            if (m.MenuName == Strings.PrivacyPolicy)
            {
                AnalyticsHelper.Track(UserTapped.PrivacyPolicy, PageName);
                await Navigation.PushAsync<PrivacyPolicyViewModel>();
                AnalyticsHelper.Track(PageName.PrivacyPolicy, PageName);

            }

            // The && short-circuits, so the logout prompt appears only for the log out entry. The
            // tap is tracked and Logout awaited only when the user answers Yes.
            if (m.MenuName == Strings.LogOut && await DisplayAlert(null, Strings.LogoutPrompt, Strings.Yes, Strings.No, new CancellationTokenSource()))
            {
                AnalyticsHelper.Track(UserTapped.LogOut, PageName);
                await Logout();
            }

            if (m.MenuName == Strings.MyReceiptFolder)
            {
                AnalyticsHelper.Track(UserTapped.ReceiptFolder, PageName);
                await Navigation.PushAsync<ReceiptViewModel>();
                AnalyticsHelper.Track(PageName.ReceiptFolder, PageName);
            }

            // This goes through the setter with null, which skips the command, so the same entry
            // can be chosen again.
            SelectedItem = null;
        }
    }
}
