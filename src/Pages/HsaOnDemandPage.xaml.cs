/*
 * Page that lists transactions bound to an HsaOnDemandViewModel and loads more on request. Once
 * the binding context is set, tapping the footer clears IsLoaded and asks FullTransactionsList for
 * the next set of items, and the load button is shown or hidden from CanFetch.
 */
using System;
using EvroRa.Analytics;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HsaOnDemandPage : BaseContentPage {

    HsaOnDemandViewModel _viewModel;
    public HsaOnDemandPage()
    {
      InitializeComponent();
      NavigationPage.SetBackButtonTitle(this, string.Empty);

      // Clearing SelectedItem after each tap keeps the row from staying highlighted, so tapping it
      // again still raises ItemTapped.
      listView.ItemTapped +=
        delegate (Object sender, ItemTappedEventArgs e)
        {
          if (e.Item == null)
            return;

          ((ListView)sender).SelectedItem = null;
        };
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      AnalyticsHelper.Track(PageName.HealthSavingsAccountOnDemand);
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      _viewModel = BindingContext as HsaOnDemandViewModel;
      var tabClick = new TapGestureRecognizer();
      tabClick.Tapped += async (s, e) =>
      {
        _viewModel.IsLoaded = false;

        // This will trigger the incremental call to fetch the next set of items...
        await _viewModel.FullTransactionsList.LoadMoreAsync();
      };

      // CanFetch is read only here, when the binding context changes, so later changes to it do
      // not update the button.
      loadButton.IsVisible = _viewModel.CanFetch;
      loadButton.IsEnabled = _viewModel.CanFetch;
      footer.GestureRecognizers.Add(tabClick);
    }

  }
}
