/*
 * Builds the app's Unity dependency container. Init creates a fresh container, registers the data,
 * claim, font, account, dependents, employee, payment card, media and receipt services as
 * container-wide singletons, and returns a resolver wrapping it. For the foreground app, Init also
 * hands that resolver to Resolver.SetResolver and adds one shared navigation service.
 * RegisterNavigation builds that service, pairing each view model type with the page type named
 * beside it. A background call registers the services only: no navigation service is registered
 * and Resolver.SetResolver is not called.
 */
using EvroRa.Dependencies;
using EvroRa.Helpers;
using EvroRa.Services;
using EvroRa.Services.Interface;
using EvroRa.ViewModel;
using EvroRa.ViewModel.Accounts;
using EvroRa.ViewModel.Dashboard;
using EvroRa.ViewModel.Settings;
using Unity;
using Unity.Lifetime;
using static EvroRa.AppConfig;

namespace EvroRa
{
    public static class AppBootstrap
    {
        /// <summary>
        /// Replaced on every Init call, so it holds the container from the most recent call;
        /// resolvers returned by earlier calls keep wrapping their own older containers.
        /// </summary>
        private static UnityContainer container;

        /// <summary>
        /// Each call starts from an empty container, so registrations from an earlier call, and the
        /// singleton instances they created, are not carried into the new one.
        /// </summary>
        public static UnityDependencyResolver Init(bool forBackgroundService = false)
        {
            container = new UnityContainer();
            var resolver = new UnityDependencyResolver(container);

            
            // ContainerControlledLifetimeManager makes the container create one instance per
            // interface on first resolve and return that same instance to every later resolve from
            // this container; the same holds for each registration below.
            container.RegisterType<IDataService, DataService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IClaimService, ClaimService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFontService, FontService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAccountService, AccountService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDependentsService, DependentsService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IEmployeeService, EmployeeService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPaymentcardService, PaymentcardService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMediaService, MediaService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IReceiptService, ReceiptsService>(new ContainerControlledLifetimeManager());

            // With forBackgroundService true, this method leaves the global resolver untouched, so
            // whatever was set there before stays in place.
            if (!forBackgroundService)
            {
                Resolver.SetResolver(resolver);

                // RegisterInstance stores the one NavigationService built here, so every resolve
                // of INavigationService returns this same object with all its page mappings; a
                // separate call to RegisterNavigation would build a second, independent map.
                container.RegisterInstance<INavigationService>(RegisterNavigation());

                RegisterMapping();
            }
            // The same resolver is returned on both paths, so a background caller can still
            // resolve the nine services registered above.
            return resolver;
        }

        /// <summary>
        /// Passes Resolver.Current, read at call time, to the overload below.
        /// </summary>
        public static void RegisterOverrides()
        {
            RegisterOverrides(Resolver.Current);
        }

        public static void RegisterOverrides(IDependencyResolver resolver)
        {
            resolver.GetContainer();
        }

        /// <summary>
        /// Builds a new NavigationService on each call and registers one page type per view model
        /// type; no view model type appears twice. Only the instance that Init stores is the one
        /// the container resolves.
        /// </summary>
        public static INavigationService RegisterNavigation()
        {
            var navigationService = new NavigationService();
            navigationService.Register<HsidJumpPageViewModel, EvroRa.Pages.Accounts.HsidJumpPage>();
            navigationService.Register<ReceiptViewModel, EvroRa.Pages.Settings.ReceiptPage>();
            navigationService.Register<UploadReceiptViewModel, EvroRa.Pages.UploadReceiptPage>();
            navigationService.Register<LoginViewModel, EvroRa.Pages.LoginPage>();
            navigationService.Register<SubmitFeedbackViewModel, EvroRa.Pages.SubmitFeedbackPage>();
            navigationService.Register<DashboardViewModel, EvroRa.Pages.DashboardPage>();
            navigationService.Register<AccountRecoveryPageViewModel, EvroRa.Pages.Settings.AccountRecoveryPage>();
            navigationService.Register<MyProfileViewModel, EvroRa.Pages.MyProfilePage>();
            navigationService.Register<MultiUserEmployerListViewModel, EvroRa.Pages.Accounts.MultiUserEmployerListPage>();
            navigationService.Register<MakePaymentViewModel, EvroRa.Pages.MakePaymentPage>();
            navigationService.Register<FSAEligibilityScannerViewModel, EvroRa.Pages.FSAEligibilityScannerPage>();
            navigationService.Register<FSAEligibilityViewModel, EvroRa.Pages.FSAEligibility>();
            navigationService.Register<FSAEligibilitySearchResultsViewModel, EvroRa.Pages.FSAEligibilitySearchResults>();
            navigationService.Register<PaymentProcessStep1ViewModel, EvroRa.Pages.PaymentProcessStep1Page>();
            // TouchIdPromptPage and SettingsPage carry no namespace prefix, so they resolve
            // through this file's using directives or the enclosing EvroRa namespace.
            navigationService.Register<TouchIdViewModel, TouchIdPromptPage>();
            navigationService.Register<ClaimDetailsViewModel, EvroRa.Pages.ClaimDetailsPage>();
            navigationService.Register<InvestmentCenterViewModel, EvroRa.Pages.InvestmentCenterPage>();
            navigationService.Register<SettingsPageViewModel, SettingsPage>();
            navigationService.Register<PaymentProcessSuccessfulViewModel, EvroRa.Pages.PaymentProcessSuccessfulPage>();
            navigationService.Register<DocumentViewerViewModel, EvroRa.Pages.DocumentViewerPage>();
            navigationService.Register<PDFViewerViewModel, EvroRa.Pages.Dashboard.PDFViewerPage>();
            navigationService.Register<PaymentProcessStep2ViewModel, EvroRa.Pages.PaymentProcessStep2Page>();
            navigationService.Register<PaymentProcessConfirmationViewModel, EvroRa.Pages.PaymentProcessConfirmationPage>();
            navigationService.Register<ServiceTypeListViewModel, EvroRa.Pages.ServiceTypeListPage>();
            navigationService.Register<DependentListViewModel, EvroRa.Pages.DependentListPage>();
            navigationService.Register<HsaOnDemandViewModel, EvroRa.Pages.HsaOnDemandPage>();
            navigationService.Register<PayeeListViewModel, EvroRa.Pages.PayeeListPage>();
            navigationService.Register<AddNewPayeeInformationViewModel, EvroRa.Pages.AddNewPayeeInformationPage>();
            navigationService.Register<DependentViewModel, EvroRa.Pages.DependentPage>();
            navigationService.Register<BankingViewModel, EvroRa.Pages.BankingPage>();
            navigationService.Register<HsidProfileViewModel, EvroRa.Pages.Settings.HsidProfilePage>();
            navigationService.Register<EditPersonalInformationViewModel, EvroRa.Pages.EditPersonalInformationPage>();
            navigationService.Register<MultiEmployerListViewModel, EvroRa.Pages.MultiEmployersListPage>();
            navigationService.Register<ClaimSearchViewModel, EvroRa.Pages.ClaimSearchPage>();
            navigationService.Register<TransactionSearchViewModel, EvroRa.Pages.TransactionSearchPage>();
            navigationService.Register<UpdateProviderViewModel, EvroRa.Pages.UpdateProviderPage>();
            navigationService.Register<ClaimFilterViewModel, EvroRa.Pages.ClaimFilterPage>();
            navigationService.Register<FaqViewModel, EvroRa.Pages.FaqPage>();
            navigationService.Register<SelectReimbursementViewModel, EvroRa.Pages.SelectReimbursementMethodPage>();
            navigationService.Register<PayClaimViewModel, EvroRa.Pages.PayClaimPage>();
            navigationService.Register<PayAccountsClaimViewModel, EvroRa.Pages.PayAccountsClaimPage>();
            navigationService.Register<FeedbackViewModel, EvroRa.Pages.FeedbackPage>();
            navigationService.Register<PrivacyStatementViewModel, EvroRa.Pages.PrivacyStatementPage>();
            navigationService.Register<TermsOfUseViewModel, EvroRa.Pages.TermsOfUsePage>();
            navigationService.Register<PrivacyPolicyViewModel, EvroRa.Pages.PrivacyPolicyPage>();
            navigationService.Register<TutorialViewModel, EvroRa.Pages.TutorialPage>();
            navigationService.Register<ServiceCategoryListViewModel, EvroRa.Pages.ServiceCategoryListPage>();
            navigationService.Register<CommuterBenefitsViewModel, EvroRa.Pages.CommuterBenefitsPage>();
            navigationService.Register<TransactionFilterViewModel, EvroRa.Pages.TransactionFilterPage>();
            navigationService.Register<ChatViewModel, EvroRa.Pages.ChatPage>();
            // The current and Old payment card view models each get their own page, as do the
            // replace and lost card pairs below, so both variants stay navigable.
            navigationService.Register<PaymentCardViewModel, EvroRa.Pages.PaymentCardPage>();
            navigationService.Register<PaymentCardViewModelOld, EvroRa.Pages.PaymentCardPageOld>();
            navigationService.Register<ReplacePaymentCardViewModel, EvroRa.Pages.ReplacePaymentCardPage>();
            navigationService.Register<ReplacePaymentCardViewModelOld, EvroRa.Pages.ReplacePaymentCardPageOld>();
            navigationService.Register<LostPaymentCardViewModel, EvroRa.Pages.Settings.LostPaymentCardPage>();
            navigationService.Register<LostPaymentCardViewModelOld, EvroRa.Pages.LostPaymentCardPageOld>();
            navigationService.Register<LostPaymentCardAddressConfirmationViewModel, EvroRa.Pages.LostPaymentCardAddressConfirmationPage>();
            navigationService.Register<PaymentCardHoldersViewModel, EvroRa.Pages.PaymentCardHoldersPage>();
            navigationService.Register<DcapCertificationDetailsViewModel, EvroRa.Pages.DcapCertificationDetailsPage>();
            navigationService.Register<DcapCertificationSignatureViewModel, EvroRa.Pages.DcapCertificationSignaturePage>();
            navigationService.Register<DcapAgreementViewModel, EvroRa.Pages.DcapAgreementPage>();
            navigationService.Register<DcapMemberAgreementViewModel, EvroRa.Pages.DcapMemberAgreementPage>();
            navigationService.Register<CommunicationViewModel, EvroRa.Pages.CommunicationPage>();
            navigationService.Register<HSAContributionViewModel, EvroRa.Pages.HSAContributionPage>();
            navigationService.Register<CardValidationViewModel, EvroRa.Pages.Accounts.CardValidationPage>();
            navigationService.Register<BeneficiariesViewModel, EvroRa.Pages.BeneficiariesPage>();
            navigationService.Register<EnvironmentChangePageViewModel, EvroRa.Pages.EnvironmentChangePage>();
            navigationService.Register<ReceiptDetailsViewModel, EvroRa.Pages.ReceiptDetailsPage>();
            navigationService.Register<StagesViewModel, EvroRa.Pages.Dashboard.StagesPage>();
            navigationService.Register<DeleteAccountViewModel, EvroRa.Pages.DeleteAccountPage>();
            navigationService.Register<DocumentCenterViewModel, EvroRa.Pages.Settings.DocumentCenterPage>();
            return navigationService;
        }

        static void RegisterMapping()
        {
        }
    }
}
