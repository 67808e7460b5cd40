/*
 * Supplies the privacy policy page URL and a ShowLoader flag for the view to bind. Init finishes
 * the base initialization first and then sets Url.
 */
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class PrivacyPolicyViewModel : AppViewModel
    {
        private string _url;
        private bool _showLoader;

        protected override PageName PageName => PageName.TermsOfUse;

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        public override async Task Init()
        {
            await base.Init();
            // Url is set on the main thread, so its property change reaches the bound view from
            // the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Url = DataService.PRIVACY_POLICY_URL;
            });
        }
    }
}
