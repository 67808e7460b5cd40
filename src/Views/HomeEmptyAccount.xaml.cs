/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]

  public partial class HomeEmptyAccount : ContentView
  {
    public HomeEmptyAccount()
    {
      // Builds the child elements declared in the XAML.
      InitializeComponent();
    }
  }
}
