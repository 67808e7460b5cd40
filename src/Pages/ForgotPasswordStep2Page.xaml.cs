/*
 * Defines a page derived from BaseContentPage whose constructor only loads its XAML layout.
 */
using EvroRa.Resources;
using EvroRa.ViewModel.Accounts;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class ForgotPasswordStep2Page : BaseContentPage
    {
        public ForgotPasswordStep2Page()
        {

            // Builds the controls declared in the page's XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
