/*
 * Page code-behind whose constructor only builds the controls its paired XAML declares.
 */
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages.Dashboard
{
    public partial class StagesPage : BaseContentPage
    {
        public StagesPage()
        {
            InitializeComponent();
        }
    }
}
