/*
 * Shows a full-screen biometric prompt without a navigation bar, shrinking its label and icon on
 * Android or short screens. On appearing, an edged display switches the title, label, margin and
 * icon to the face recognition variants.
 */
using EvroRa.Helpers;
using EvroRa.Pages;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TouchIdPromptPage : BaseContentPage
    {
        public TouchIdPromptPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.iOS)
            {
                titleLabel.Margin = new Thickness(0, 15, 0, 0);
            }

            // Any Android device, or a screen height under 1200, gets the medium font and a 75x75
            // icon.
            if (Globals.ScreenHeight < 1200 || Device.RuntimePlatform == Device.Android)
            {
                touchIdLabel.FontSize = FontSizes.FontSizeMedium1;
                ImageId.HeightRequest = 75;
                ImageId.WidthRequest = 75;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the prompt can't be dismissed
            // that way.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (IsEdgedDisplay)
            {
                // Replaces the 15-unit iOS margin set in the constructor.
                titleLabel.Margin = new Thickness(0, 35, 0, 0);
                touchIdLabel.Text = Strings.AcceptFaceId;
                titleLabel.Text = Strings.FaceIdActivation;
                ImageId.Source = Images.FaceIdIco;
            }
        }
    }
}
