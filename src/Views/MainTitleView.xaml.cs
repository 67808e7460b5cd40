/*
 * Xamarin.Forms content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTitleView : ContentView
    {
        public MainTitleView()
        {
            // Builds the XAML-declared content; those controls exist only after this call.
            InitializeComponent();
        }
    }
}
