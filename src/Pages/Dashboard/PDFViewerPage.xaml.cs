/*
 * Shows a document from the local path held by its bound view model in the page's viewer, and logs
 * an analytics event for the document viewer each time the page appears.
 */
using EvroRa.Analytics;
using EvroRa.Resources;
using EvroRa.ViewModel.Dashboard;
using System;
using Xamarin.Forms;

namespace EvroRa.Pages.Dashboard
{
    public partial class PDFViewerPage : BaseContentPage
    {
        PDFViewerViewModel viewModel;

        public PDFViewerPage()
        {
            InitializeComponent();
            Title = Strings.DocumentViewerNavigationTitle;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, String.Empty);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or differently typed binding context leaves the viewer's current Uri
            // unchanged.
            viewModel = (BindingContext as PDFViewerViewModel);
            if (viewModel != null)
                viewer.Uri = viewModel.LocalImagePath;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including returns from pushed pages.
            AnalyticsHelper.Track(PageName.DocumentViewer);
        }
    }
}
