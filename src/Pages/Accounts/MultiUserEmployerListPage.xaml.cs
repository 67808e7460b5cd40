/*
 * Page whose constructor just loads its XAML-defined layout through InitializeComponent.
 */
using EvroRa.Resources;
using Xamarin.Forms;
using EvroRa.Helpers;

namespace EvroRa.Pages.Accounts
{
    public partial class MultiUserEmployerListPage : BaseContentPage
    {
        public MultiUserEmployerListPage()
        {
            InitializeComponent();
        }
    }
}
