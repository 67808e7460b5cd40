/*
 * Hosts the login web view and turns its navigations into app actions. Phone links open the
 * dialer, and some callback URLs reload the view with a configured sign-in or skip address or
 * close the page. On the final callback page, a quoted value is pulled from the page's HTML and
 * handed to the bound view model's login command. Each time the page appears, it also records
 * analytics, stops the app on a jailbroken or rooted device, warns on an unsupported Android
 * version and builds an app-link entry.
 */
using EvroRa;
using EvroRa.Analytics;
using EvroRa.Common;
using EvroRa.Controls;
using EvroRa.Helpers;
using EvroRa.Models;
using EvroRa.Resources;
using EvroRa.ViewModel;
using EvroRa.Views;
using Microsoft.AppCenter.Crashes;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage
    {
        /// <summary>
        /// Set from the binding context and left null unless that context is a LoginViewModel; the
        /// callback handler uses it to run the login command.
        /// </summary>
        LoginViewModel viewModel = null;
        IAppLinkEntry appLink;

        public LoginPage()
        {
            InitializeComponent();           

            // Puts the page itself in the accessibility tree under the localized login name, so
            // screen readers announce it.
            AutomationProperties.SetIsInAccessibleTree(this, true);
            AutomationProperties.SetName(this, Strings.Login);
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Url))
                return;

            // Only URLs containing the callback marker start the HTML read, which is dispatched to
            // the main thread and awaited there.
            RunSafe.SafeInvoke(() =>
            {
                if (e.Url.Contains(Constants.Callback))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var htmlString = await this.Hsidwebview.EvaluateJavaScriptAsync(Constants.DocHTML);
                        var value = GetLoginResponseValue(htmlString);
                        if (!string.IsNullOrEmpty(value))
                        {
                           viewModel.LoginCommand.Execute(value);
                        }
                    });
                }
            });
            // Reached for every non-empty URL, callback or not, so the spinner stops even before
            // the asynchronous HTML read completes.
            WebLoadIndicator.IsRunning = false;
            WebLoadIndicator.IsEnabled = false;
        }

        /// <summary>
        /// Returns the text between the first and last single quote. For x'abc'y, start is 1 and
        /// end is 5, so Substring(2, 3) gives abc. With fewer than two quotes, end is not past
        /// start and null is returned. For '' the result is empty, and the caller ignores it.
        /// </summary>
        string GetLoginResponseValue(string loginResponse)
        {
            if (string.IsNullOrEmpty(loginResponse))
                return null;
            var quote = "'";
            var start = loginResponse.IndexOf(quote);
            var end = loginResponse.LastIndexOf(quote);
            if (start >= 0 && end > start)
            {
                var responseValueStart = start + 1;
                return loginResponse.Substring(responseValueStart, end-responseValueStart);
            }
            return null;
        }

        void WebviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Url))
                return;
            // Checked first so phone links never load in the web view: the prefix is stripped, the
            // rest goes to the dialer and navigation is cancelled.
            if (e.Url.StartsWith(Constants.PhoneUrlPrefix))
            {
                PhoneDialer.Open(e.Url.Remove(0, Constants.PhoneUrlPrefix.Length));
                e.Cancel = true;
                return;
            }
            if (e.Url.Contains(Constants.SkipCallback))
            {
                // Appends the text between the first and second '=' to the skip URL; the original
                // navigation is not cancelled.
                string[] urlSession = e.Url.Split('=');
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Hsidwebview.Source = AppConfig.SkipUrl + urlSession[1];
                });
                return;
            }
            if (e.Url.Contains(Constants.TargetCallback))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Hsidwebview.Source = AppConfig.HsidUrl;
                });
            }
            else if (e.Url.Contains(Constants.InitUrl))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Navigation.PopAsync();
                });
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as LoginViewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.Login);            
            // Any non-null message counts as a detection. Touch ID is turned off, a fixed alert
            // text is shown instead of the message, and the process is killed once the alert is
            // dismissed.
            var message = App.GetJailBreakAlertMessage();
            if (message != null)
            {
                AppHelper.DisableTouchId();
                await DisplayAlert("Security Error", "This device has been detected as jailbroken/rooted, prohibiting use of this application.", "Ok");
                Process.GetCurrentProcess().Kill();
            }

            if (App.UnsupportedAndroidVersion)
            {
                await DisplayAlert("Unsupported Android Version", "The minimum version of Android required to update this app any further is Android Marshmallow.", "Ok");
            }

            appLink = GetAppLink();

        }

        /// <summary>
        /// Builds an active app-link entry with a fixed title, description and URI, plus key-value
        /// pairs for content type, app and company.
        /// </summary>
        private AppLinkEntry GetAppLink()
        {
            var pageType = GetType().ToString();
            var appLink = new AppLinkEntry()
            {
                Title = "Login Page",
                Description = "Login to MyDRAROREX",
                AppLinkUri = new Uri("http://links.example/link/applogin", UriKind.RelativeOrAbsolute),
                IsLinkActive = true,
            };

            appLink.KeyValues.Add("contentType", "LoginPage");
            appLink.KeyValues.Add("appName", "myDRAROREX");
            appLink.KeyValues.Add("companyName", "IxsaVo");

            return appLink;
        }
    }
}
