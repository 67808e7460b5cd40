/*
 * Code-behind for a BaseContentPage subclass whose compiled XAML markup supplies the page's entire
 * layout.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationStep1Page : BaseContentPage
    {
        public RegistrationStep1Page()
        {
            // Builds the XAML-declared controls; named element fields stay null until this call
            // runs.
            this.InitializeComponent();
        }
    }
}
