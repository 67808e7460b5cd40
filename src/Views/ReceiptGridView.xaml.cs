/*
 * Grid built from compiled XAML that shows its selection view only when constructed as selectable.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptGridView : Xamarin.Forms.Grid
	{
		public ReceiptGridView (bool IsSelectable = false)
		{
			InitializeComponent ();

            // Must follow InitializeComponent, which assigns selectedView from the XAML.
            selectedView.IsVisible = IsSelectable;
		}
	}
}
