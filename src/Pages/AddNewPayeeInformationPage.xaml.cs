/*
 * Code-behind for the add-payee form. The constructor sets the title and shows a navigation bar
 * without a back button. A binding-context hook recolours the state picker whenever the view
 * model's SelectedState changes. The appearing/disappearing pair records an analytics page view
 * and attaches CheckForEmoticons to four text fields, then detaches it again.
 */
using EvroRa.Analytics;
using EvroRa.Effects;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewPayeeInformationPage : BaseContentPage
    {
        public AddNewPayeeInformationPage()
        {
            InitializeComponent();

            Title = Strings.AddPayeeHeader;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only an AddNewPayeeInformationViewModel context gets the colour hook; any other
            // context, including null, leaves the picker colour unchanged.
            if (BindingContext is AddNewPayeeInformationViewModel context)
            {
                context.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(context.SelectedState))
                    {
                        // A SelectedState of 0 shows the secondary grey; any other value shows the
                        // regular grey.
                        SelectState.TextColor = context.SelectedState == 0 ? Colors.SynevanFontColorSecondaryGrey : Colors.SynevanFontColorGrey;
                    }
                };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsHelper.Track(PageName.AddPayee);

            // Attached on each appearance and removed in OnDisappearing, so repeated navigation
            // leaves exactly one handler per field.
            TxtName.TextChanged += CheckForEmoticons;
            TxtAddress1.TextChanged += CheckForEmoticons;
            TxtAddress2.TextChanged += CheckForEmoticons;
            TxtCity.TextChanged += CheckForEmoticons;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            TxtName.TextChanged -= CheckForEmoticons;
            TxtAddress1.TextChanged -= CheckForEmoticons;
            TxtAddress2.TextChanged -= CheckForEmoticons;
            TxtCity.TextChanged -= CheckForEmoticons;
        }
    }
}
