/*
 * Code-behind for a Xamarin.Forms page, derived from BaseContentPage, whose layout is declared in
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltersPage : BaseContentPage
    {
        public FiltersPage()
        {
            // Builds the XAML-declared controls, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
