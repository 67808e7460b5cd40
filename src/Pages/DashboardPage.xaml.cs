/*
 * Sets up a dashboard page whose icon sizes and padding depend on platform, idiom and screen
 * width, and which reacts to its DashboardViewModel once that becomes the binding context. View
 * model property changes drive the page title, and a change to the Coverage title asks for
 * confirmation before opening an external browser. Web view navigation hides the loader and shows
 * or hides a back toolbar item. WebViewNavigated reads the view model without a null check, so it
 * relies on the binding context being set first.
 */
using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.ViewModel;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : BaseContentPage
    {
        /// <summary>
        /// Stays null when the binding context is not a DashboardViewModel, which skips property
        /// handling and analytics tracking.
        /// </summary>
        DashboardViewModel viewModel;
        ToolbarItem backToolbarItem;
        string url;

        public DashboardPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            Title = Strings.HomeNavTitle;
            // Icon sizing runs once, at construction, and is not recomputed later.
            OnChanged();
        }

           void OnChanged()
           {
               if (Device.RuntimePlatform.ToLower().Contains(Device.Android.ToLower()))
               {
                   this.Padding = new Thickness(0, 0, 0, 10);

               }

            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (Device.RuntimePlatform.ToLower().Contains(Device.iOS.ToLower()))
                {
                    SetIconsSize(28, 28);
                }
                else
                {
                    // Only widths of exactly 540 or 768 get 52; any other Android phone width,
                    // such as 720, gets 80.
                    if (Globals.ScreenWidth == 540 ||
                            Globals.ScreenWidth == 768)
                    {
                        SetIconsSize(52, 52);
                    }
                    else
                    {
                        SetIconsSize(80, 80);
                    }
                }
            }
            else
            {
                // Tablets and other non-phone idioms get 28 on every platform.
                SetIconsSize(28, 28);
            }
        }

        void SetIconsSize(double width, double height) 
        {
            tabchild.ImageRightWidth = width;
            tabchild.ImageRightHeight = height;
            transactionsIcon.ImageRightWidth = width;
            transactionsIcon.ImageRightHeight = height;
            claimIcon.ImageRightWidth = width;
            claimIcon.ImageRightHeight = height;
            coverageIcon.ImageRightWidth = width;
            coverageIcon.ImageRightHeight = height;
        }

        public Button TbiSettings
        {
            get { return tbiSettings; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast gives null for other context types instead of throwing.
            viewModel = BindingContext as DashboardViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModelPropertyChanged;
            }

            // Each context change creates a new instance, so later Contains and Remove checks
            // match only this instance.
            backToolbarItem = new ToolbarItem{ Order = ToolbarItemOrder.Primary, Icon = "back", Priority = 1 };

        }

        async void WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            viewModel.ShowLoader = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS every navigation clears the toolbar, so the back item is added again from
                // scratch on each navigation that needs it.
                this.ToolbarItems.Clear();
            }

            url = e.Url;

            // Shows the back item only away from the coverage start page and any URL ending in
            // "/faq/soltetix"; the Contains check keeps it from being added twice.
            if (url != viewModel.CoverageURL && !url.EndsWith(@"/faq/soltetix")
                && !this.ToolbarItems.Contains(backToolbarItem))
            {
                this.ToolbarItems.Add(backToolbarItem);
            }
            else if (Device.RuntimePlatform == Device.Android && this.ToolbarItems.Contains(backToolbarItem))
            {
                this.ToolbarItems.Remove(backToolbarItem);
            }
        }

        async void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                Title = viewModel.Title;
                // Only a title equal to the Coverage string triggers the leave prompt.
                if (Title.Equals(Strings.Coverage))
                {
                    bool accept = await Dialogs.ConfirmAsync(Strings.YouAreNowLeavingSOLTETIXMessage, Strings.Confirm, Strings.ImSureLabel, Strings.NevermindLabel);
                    if (accept)
                    {
                        await Browser.OpenAsync(AppConfig.SOLTETIXUrl, BrowserLaunchMode.External);
                    }
                    // Runs whether or not the user accepted, after the dialog and any browser
                    // launch have completed.
                    viewModel.SelectedIndex = 0;
                }

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel != null)
            {
                // Reports the current page on every appearance, not only the first.
                AnalyticsHelper.Track(viewModel.CurrentPage);
            }
        }
    }
}
