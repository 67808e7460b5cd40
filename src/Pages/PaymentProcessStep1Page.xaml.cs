/*
 * Code-behind for the first payment step page: it configures the navigation bar, sets up the
 * provider field from the bound view model and reformats the typed payment amount as currency.
 * OnBindingContextChanged stores the view model that OnParentSet and OnBackButtonPressed then use,
 * so the binding context must be set before the page gets a parent. The amount is re-entered into
 * the view model as a "$" string with two decimals, and oldAmount remembers the last formatted
 * value.
 */
using EvroRa.Analytics;
using EvroRa.Effects;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.ViewModel;
using System;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class PaymentProcessStep1Page : BasePaymentContentPage
    {
        PaymentProcessStep1ViewModel viewModel;
        string oldAmount = "";

        public PaymentProcessStep1Page()
        {
            InitializeComponent();
            
            // In the designer only the XAML is initialized; the navigation setup below is skipped.
            if (DesignMode.IsDesignModeEnabled) return;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);

            if (Device.RuntimePlatform == Device.iOS && Globals.ScreenWidth == 1125)
            {
                stepsDots.VerticalOptions = LayoutOptions.CenterAndExpand;
            }

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            viewModel = BindingContext as PaymentProcessStep1ViewModel;

            if (viewModel == null) return;

            var tapGestureRecognizer1 = new TapGestureRecognizer();
            // For a pay provider the entry takes no input, and a tap on its layout runs
            // SelectPayeeCommand when that command can run.
            if (viewModel.IsPayProvider)
            {
                EntryProvider.InputTransparent = true;
                viewModel.IsProviderReadOnly = true;

                tapGestureRecognizer1.Tapped += (s, e) =>
                {
                    if (viewModel.SelectPayeeCommand.CanRun)
                    {
                        viewModel.SelectPayeeCommand.Execute(null);
                    }
                };

                ProviderLayout.GestureRecognizers.Add(tapGestureRecognizer1);
            }
            else
            {
                EntryProvider.InputTransparent = false;
                viewModel.IsProviderReadOnly = false;
                EntryProvider.TextChanged += CheckForEmoticons;
            }

        }

        /// <summary>
        /// Returning true keeps the default back handling from popping the page; back instead runs
        /// CancelPaymentCommand when it can run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (viewModel.CancelPaymentCommand.CanRun)
                viewModel.CancelPaymentCommand.Execute(null);

            return true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent == null) return;

            viewModel.PropertyChanged += (sender, e) =>
            {
                // Setting PaymentAmmount below raises this event again; comparing with oldAmount
                // stops that second pass from reformatting.
                if (e.PropertyName == "PaymentAmmount" && !oldAmount.Equals(viewModel.PaymentAmmount))
                {
                    var text = viewModel.PaymentAmmount;
                    if (text.Contains("$"))
                        text = text.Replace("$", "").Replace(".", "").Replace(",", "");

                    // Only digits are left, read as cents. For example, "$1,234.567" becomes
                    // "1234567", then "12345.67", then "$12,345.67".
                    text = text.TrimStart('0');

                    try
                    {
                        if (text.Length <= 2)
                        {
                            // One or two digits become cents: "5" becomes "0.05", which is shown
                            // as "$0.05".
                            text = string.Format("{0:$#,##0.00;}", decimal.Parse(text.Length == 1 ? "0.0" + text : "0." + text));
                        }
                        else
                        {
                            if (Device.RuntimePlatform == Device.Android && text.Length > 7)
                            {
                                // On Android, more than seven digits restores the previous amount.
                                text = oldAmount;
                            }
                            else
                            {
                                text = text.Insert((text.Length - 2), ".");
                                text = string.Format("{0:$#,##0.00;}", decimal.Parse(text));
                            }
                        }

                        oldAmount = text;
                        viewModel.PaymentAmmount = text;
                    }
                    catch (Exception ex)
                    {
                        // If parsing fails, the error is logged and the typed text stays as it is.
                        LogFactory.Get(this).Debug(ex, null);
                    }
                }
            };

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Records a view of this page each time it appears.
            AnalyticsHelper.Track(PageName.PaymentProcessStep1);
        }

        void EntryDate_Focused(object sender, FocusEventArgs e)
        {

        }
    }
}
