/*
 * Code-behind for a StackLayout whose content is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditReceiptView : StackLayout
	{
		public EditReceiptView ()
		{
			// Builds the child views declared in the paired XAML markup.
			InitializeComponent ();
		}

	}
}
