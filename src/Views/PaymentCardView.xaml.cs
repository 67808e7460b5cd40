/*
 * Xamarin.Forms content view whose constructor loads its layout from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
	public partial class PaymentCardView : ContentView
	{
		public PaymentCardView()
		{
			InitializeComponent();
		}
	}
}
