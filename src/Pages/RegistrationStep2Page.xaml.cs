/*
 * Backs a page derived from BaseContentPage whose XAML is compiled at build time; constructing it
 * only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Resources;
using EvroRa.Controls;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationStep2Page : BaseContentPage
    {
        public RegistrationStep2Page()
        {
            // Builds the controls declared in the page's XAML; without this call none of that
            // content is created.
            InitializeComponent();
        }
    }
}
