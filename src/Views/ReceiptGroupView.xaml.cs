/*
 * Code-behind for a Xamarin.Forms view whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceiptGroupView : ContentView {
		public ReceiptGroupView() {
			// Builds the XAML-defined children before anything else uses them.
			InitializeComponent();
		}
	}
}
