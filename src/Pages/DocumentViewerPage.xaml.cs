/*
 * Displays a document in a web view, logs an analytics view each time the page appears, and hides
 * the bound view model's loader on every second navigation event.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentViewerPage : BaseContentPage
    {
        private DocumentViewerViewModel viewModel;
        /// <summary>
        /// Flips on each Navigated call; the loader is hidden only when this is already true, and
        /// then it resets.
        /// </summary>
        private bool secondLoad = false;

        public DocumentViewerPage()
        {
            InitializeComponent();
            Title = Strings.DocumentViewerNavigationTitle;
			NavigationPage.SetHasNavigationBar(this, true);
			NavigationPage.SetBackButtonTitle(this, string.Empty);
			webview.Navigated += WebView_Navigated;
        }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Becomes null when the binding context is another type.
			viewModel = BindingContext as DocumentViewerViewModel;
			webview.Navigated += WebView_Navigated;
		}

		private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			if (secondLoad)
			{
				viewModel.ShowLoader = false;
				secondLoad = false;
			}
			else
			{
				secondLoad = true;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			AnalyticsHelper.Track(PageName.DocumentViewer);
		}

	}
}
