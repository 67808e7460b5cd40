/*
 * Code-behind for a list view that clears the selection after each tap and shades rows alternately
 * by their position in the bound items.
 */
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Views
{

    public partial class InteractiveListView : ContentView
    {
        public InteractiveListView()
        {
            InitializeComponent();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }

        public void OnListItemAppearing(object sender, System.EventArgs e)
        {
            ViewCell viewCell = sender as ViewCell;
            int index = (this.listView.ItemsSource as System.Collections.IList).IndexOf(viewCell.BindingContext);

            // For example, index 3 gives 3 % 2 = 1, so the fourth row takes the alternate colour.
            viewCell.View.BackgroundColor = ((index % 2) == 0) ? Color.White : Colors.AlternativeList;
        }
    }
}
