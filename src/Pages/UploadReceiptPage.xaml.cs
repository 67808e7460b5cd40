using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadReceiptPage : BaseContentPage
    {
        public UploadReceiptPage()
        {
            // Loads the XAML; the picked receipt, its label and category, and the Save and Cancel
            // buttons bind to the UploadReceiptViewModel set as BindingContext.
            InitializeComponent();
        }
    }
}
