/*
 * Code-behind giving a Xamarin.Forms ContentView its layout from the paired XAML.
 */
using Xamarin.Forms;

namespace EvroRa.Views
{
    public partial class HeaderView : ContentView
    {
        public HeaderView ()
        {
            // Builds the elements declared in XAML; before this the view is empty.
            InitializeComponent ();
        }
    }
}
