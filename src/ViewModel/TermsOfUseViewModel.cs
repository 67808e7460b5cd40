/*
 * Shows the terms of use page: Init runs base initialization, then sets Url to DataService's terms
 * of use address.
 */
using System;
using System.Threading.Tasks;
using EvroRa.Analytics;
using Xamarin.Forms;

namespace EvroRa.ViewModel
{
    public class TermsOfUseViewModel: AppViewModel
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

            // The assignment is queued to the main thread, so Init can return before Url changes.
            Device.BeginInvokeOnMainThread(() => { Url = Services.DataService.TERMS_OF_USE_URL; });
        }
    }
}
