using System.Linq;
using EvroRa.DTO;
using EvroRa.ViewModel;
using EvroRa.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPage : BaseContentPage
    {
        private readonly DataTemplate _gridTemplate = new DataTemplate(() => new ReceiptGridView());
        private readonly DataTemplate _listTemplate = new DataTemplate(() => new ReceiptListView());

        public ReceiptPage()
        {
            InitializeComponent();
            // The folder opens in the grid layout, as ReceiptViewModel.IsGrid starts true.
            SetLayout(true);
        }

        private ReceiptViewModel ViewModel => BindingContext as ReceiptViewModel;

        /// <summary>
        /// The list or grid button of the header: the items are laid out again and the view model
        /// regroups what it has loaded for the new layout.
        /// </summary>
        private void OnViewTypeChanged(object sender, bool isGrid)
        {
            if (ViewModel == null || ViewModel.IsGrid == isGrid)
            {
                return;
            }

            ViewModel.IsGrid = isGrid;
            SetLayout(isGrid);
            ViewModel.GroupUngroupDataCommand.Execute(null);
        }

        private void SetLayout(bool isGrid)
        {
            receiptList.ItemTemplate = isGrid ? _gridTemplate : _listTemplate;
            receiptList.ItemsLayout = isGrid
                ? new GridItemsLayout(2, ItemsLayoutOrientation.Vertical)
                : (IItemsLayout)new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        }

        /// <summary>
        /// A tapped receipt opens its details. The selection is cleared at once, so tapping the same
        /// receipt again after coming back opens it again.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(e.CurrentSelection.FirstOrDefault() is ReceiptDataDto receipt))
            {
                return;
            }

            receiptList.SelectedItem = null;

            if (ViewModel != null && ViewModel.GoToReceiptDetailsCommand.CanRun)
            {
                ViewModel.GoToReceiptDetailsCommand.Execute(receipt);
            }
        }
    }
}
