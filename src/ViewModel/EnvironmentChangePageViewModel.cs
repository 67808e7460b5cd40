/*
 * Backs a settings page where the app environment, feature flags and app timeout can be edited and
 * then saved. The constructor copies the current values from AppConfig and the feature flag
 * manager into the properties the page binds to. Nothing is written back until the save command
 * runs: it applies the parsed environment, the flag list and the timeout, and then pops the page.
 * Two further commands push popups built with fixed arguments.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Essentials;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Enums;
using EvroRa.Pages.Shared;
using EvroRa.Services;
using EvroRa.Services.FeatureFlags;


namespace EvroRa.ViewModel
{
    public class EnvironmentChangePageViewModel : AppViewModel
	{
		private readonly IFeatureFlagManager _featureFlagManager;
		private readonly INavigationService _navigationService;

		private List<FeatureFlag> _features;

		private List<string> environmentList;
		private string currentAppEnvironment;
		private int customAppTimeOut;

		public List<string> EnvironmentList
		{
			get { return environmentList; }
			set { environmentList = value; }
		}
		public string CurrentAppEnvironment
		{
			get { return currentAppEnvironment; }
			set { currentAppEnvironment = value; }
		}
		public List<FeatureFlag> Features
		{
			get => _features;
			set => SetProperty(ref _features, value);
		}
		public int CustomAppTimeOut
		{
			get => customAppTimeOut;
			set => customAppTimeOut = value;
		}

		public RelayCommand SaveEnvironmentChangesCommand { get; set; }
		public RelayCommand ShowMarketingPopupCommand { get; set; }
		public RelayCommand ShowBadUploadCommand { get; set; }
		protected override PageName PageName => default(PageName);

		public EnvironmentChangePageViewModel(IFeatureFlagManager featureFlagManager, INavigationService navigationService)
		{
			_featureFlagManager = featureFlagManager;
			_navigationService = navigationService;
			SaveEnvironmentChangesCommand = new RelayCommand(async () => await OnSaveEnvironmentChangesCommand());
			ShowMarketingPopupCommand = new RelayCommand(async () => await OnShowPopupMarketingCommand());
			ShowBadUploadCommand = new RelayCommand(async () => await OnShowBadUploadCommand());
			Features = featureFlagManager.Features;
			CustomAppTimeOut = AppConfig.AppTimeoutInSeconds;
			// Every AppEnvironment member's name is listed here, so any picker choice can be
			// parsed back to the enum in OnSaveEnvironmentChangesCommand.
			var list = Enum.GetValues(typeof(AppEnvironment))
											.Cast<AppEnvironment>()
											.Select(p => p.ToString());
			EnvironmentList = new List<string>(list);
			CurrentAppEnvironment = AppConfig.Environment.ToString();
		}

		async Task OnShowBadUploadCommand()
		{
			await Navigation.CurrentPage.Navigation.PushPopupAsync(new FailedDocumentUploadPopup("Name", "#ClaimId"));
		}

		private async Task OnSaveEnvironmentChangesCommand()
		{
			// The parse ignores case. If CurrentAppEnvironment matches no member, the environment
			// stays as it was, but the flags and the timeout below are still saved.
			var newEnv = Enum.TryParse(this.CurrentAppEnvironment, true, out AppEnvironment environment);
			if (newEnv)
			{
				AppConfig.SetAppEnvironment(environment);
			}
			_featureFlagManager.SetFeatures(Features);
			AppConfig.AppTimeoutInSeconds = CustomAppTimeOut;
			// The page is popped only after all three settings have been written.
			await _navigationService.PopAsync();
		}

		private async Task OnShowPopupMarketingCommand()
		{
			Preferences.Remove("MarketingCampaignId");
			await Navigation.CurrentPage.Navigation.PushPopupAsync(new HsaFsaMarketingPopup(""));
		}
	}
}
