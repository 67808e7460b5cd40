/*
 * Code-behind for the second payment step: the constructor sets up the navigation bar and
 * per-platform layout, and OnBindingContextChanged wires the text editors to the view model. Each
 * editor shows the localized Optional string in a secondary grey while its view model field is
 * empty. Focusing it clears that field and switches to the regular grey. Any edit that introduces
 * an unsupported character is reverted to the previous text. Appearing logs a page view.
 */
using Xamarin.Forms;
using EvroRa.Analytics;
using EvroRa.Helpers;
using EvroRa.ViewModel;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class PaymentProcessStep2Page : BasePaymentContentPage
    {
        /// <summary>
        /// Taken from BindingContext; stays null when the context is another type, and the editor
        /// handlers read it.
        /// </summary>
        private PaymentProcessStep2ViewModel _viewModel;

        public PaymentProcessStep2Page()
        {
            InitializeComponent();
            // In the designer only the XAML is loaded; navigation and platform setup are skipped.
            if (DesignMode.IsDesignModeEnabled)
                return;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            // On Android these three entries don't take input themselves, so touches pass to the
            // elements beneath them.
            if (Device.RuntimePlatform == Device.Android)
            {
                EntryServiceFor.InputTransparent = true;
                EntryServiceType.InputTransparent = true;
                EntryServiceCategory.InputTransparent = true;
            }
            // Only on iOS and only when Globals.ScreenWidth is exactly 1125 are the step dots
            // centred and expanded vertically.
            if (Device.RuntimePlatform == Device.iOS && Globals.ScreenWidth == 1125)
            {
                stepsDots.VerticalOptions = LayoutOptions.CenterAndExpand;
            }
            // Each time IsEnabled changes, the accessibility name is set again from the item's
            // current text.
            tbiSave.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName.Equals("IsEnabled"))
                {
                    AutomationProperties.SetName(tbiSave, tbiSave.Text);
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context of any other type leaves _viewModel null and wires nothing.
            _viewModel = BindingContext as PaymentProcessStep2ViewModel;

            if (_viewModel == null) return;
            editorDescription.Focused += (sender, e) =>
            {
                // The field is cleared only while it still holds the Optional string. If the user
                // has typed "12", focusing keeps "12".
                if (_viewModel.DescriptionTextLabel == EvroRa.Resources.Strings.Optional)
                {
                    _viewModel.DescriptionTextLabel = string.Empty;
                    editorDescription.TextColor = EvroRa.Resources.Colors.SynevanFontColorGrey;
                }
            };
            // Null or empty becomes Optional, so the colour check below picks the secondary grey.
            // Saved text keeps the regular grey.
            if (string.IsNullOrEmpty(_viewModel.DescriptionTextLabel))
            {
                _viewModel.DescriptionTextLabel = EvroRa.Resources.Strings.Optional;
            }
            editorDescription.TextColor = _viewModel.DescriptionTextLabel == EvroRa.Resources.Strings.Optional
                ? EvroRa.Resources.Colors.SynevanFontColorSecondaryGrey
                : EvroRa.Resources.Colors.SynevanFontColorGrey;

            editorDescription.TextChanged += (sender, e) =>
            {
                // The whole edit is undone by restoring e.OldTextValue, not only the offending
                // character.
                if (EmoticonHelper.HasUnsupportedCharacter(((EvroRa.Controls.Extended.ExpandableEditor) sender).Text))
                {
                    ((EvroRa.Controls.Extended.ExpandableEditor) sender).Text = e.OldTextValue;
                }
            };

            // The account/invoice number and memo editors are wired only in the pay-provider flow.
            // Otherwise their view model fields stay as they are, with no Optional text.
            if (_viewModel.IsPayProviderFlow)
            {
                editorAccountInvoiceNumber.Focused += (sender, e) =>
                {
                    if (_viewModel.AccountInvoiceNumberTextLabel == EvroRa.Resources.Strings.Optional)
                    {
                        _viewModel.AccountInvoiceNumberTextLabel = string.Empty;
                        editorAccountInvoiceNumber.TextColor = EvroRa.Resources.Colors.SynevanFontColorGrey;
                    }
                };
                if (string.IsNullOrEmpty(_viewModel.AccountInvoiceNumberTextLabel))
                {
                    _viewModel.AccountInvoiceNumberTextLabel = EvroRa.Resources.Strings.Optional;
                }
                editorAccountInvoiceNumber.TextColor = _viewModel.AccountInvoiceNumberTextLabel == EvroRa.Resources.Strings.Optional
                    ? EvroRa.Resources.Colors.SynevanFontColorSecondaryGrey
                    : EvroRa.Resources.Colors.SynevanFontColorGrey;
                editorAccountInvoiceNumber.TextChanged += (sender, e) =>
                {
                    if (EmoticonHelper.HasUnsupportedCharacter(((EvroRa.Controls.Extended.ExpandableEditor) sender).Text))
                    {
                        ((EvroRa.Controls.Extended.ExpandableEditor) sender).Text = e.OldTextValue;
                    }
                };
                editorCheckMemo.Focused += (sender, e) =>
                {
                    if (_viewModel.CheckMemoTextLabel == EvroRa.Resources.Strings.Optional)
                    {
                        _viewModel.CheckMemoTextLabel = string.Empty;
                        editorCheckMemo.TextColor = EvroRa.Resources.Colors.SynevanFontColorGrey;
                    }
                };
                if (string.IsNullOrEmpty(_viewModel.CheckMemoTextLabel))
                {
                    _viewModel.CheckMemoTextLabel = EvroRa.Resources.Strings.Optional;
                }
                editorCheckMemo.TextColor = _viewModel.CheckMemoTextLabel == EvroRa.Resources.Strings.Optional
                    ? EvroRa.Resources.Colors.SynevanFontColorSecondaryGrey
                    : EvroRa.Resources.Colors.SynevanFontColorGrey;

                editorCheckMemo.TextChanged += (sender, e) =>
                {
                    if (EmoticonHelper.HasUnsupportedCharacter(((EvroRa.Controls.Extended.ExpandableEditor) sender).Text))
                    {
                        ((EvroRa.Controls.Extended.ExpandableEditor) sender).Text = e.OldTextValue;
                    }
                };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Logged on every appearance, including returns to this page, not only on first
            // display.
            AnalyticsHelper.Track(PageName.PaymentProcessStep2);
        }
    }
}
