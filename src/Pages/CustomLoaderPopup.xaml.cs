/*
 * Popup page built from compiled XAML; the second constructor also shows the given text in its
 * Title element.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Resources;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomLoaderPopup : PopupPage
    {
        public CustomLoaderPopup()
        {
            InitializeComponent();
        }

        public CustomLoaderPopup(string title)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the Title element; before that
            // call it is null.
            Title.Text = title;
        }
    }
}
