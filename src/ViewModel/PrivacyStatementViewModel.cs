/*
 * Supplies the privacy statement page URL and a ShowLoader flag for the view to bind. Init
 * finishes the base initialization and then sets Url to the same PRIVACY_POLICY_URL that
 * PrivacyPolicyViewModel uses.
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
    public class PrivacyStatementViewModel : AppViewModel
    {
        private string _url;
        private bool _showLoader;

        protected override PageName PageName => PageName.PrivacyStatement;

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
            // The assignment runs on the main thread, so the bound view is updated from the UI
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Url = DataService.PRIVACY_POLICY_URL;
            });
        }
    }
}
