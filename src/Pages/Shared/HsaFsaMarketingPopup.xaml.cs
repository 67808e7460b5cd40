/*
 * A popup page with three handlers that each close every open popup. The shop handler then opens
 * an external page in the browser, and the dismiss handler first records the campaign id in app
 * preferences.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace EvroRa.Pages.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HsaFsaMarketingPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private readonly string campaignId;

        public HsaFsaMarketingPopup(string campaignId)
        {
            this.campaignId = campaignId;
            InitializeComponent();
        }

        async void CloseButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopAllPopupAsync();
        }

        async void GoToShop_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAllPopupAsync();
            await Browser.OpenAsync("https://shop.example/hsa-fsa-shop/?utm_source=app&utm_medium=banner&utm_content=mobile-app-pop-up&utm_campaign=partner-banners-2022");
        }
        
        async void GotItThanks_OnTapped(object sender, EventArgs e)
        {
            // This is saved before the popups close, so it is recorded even if popping throws.
            // Dismissing with the close button saves nothing.
            Preferences.Set("MarketingCampaignId", campaignId);
            await Navigation.PopAllPopupAsync();
        }
    }
}
