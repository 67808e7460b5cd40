/*
 * Shows a certification statement naming the provider from the bound view model, turns the drawn
 * signature into an SVG string, and passes it to the view model's continue command. The view model
 * is picked up whenever the binding context changes, and the Next handler does nothing until that
 * has happened. When nothing was drawn, the command receives null instead of an SVG.
 */
using System;
using System.Globalization;
using System.Linq;
using EvroRa.Analytics;
using Xamarin.Forms;
using EvroRa.Services;
using EvroRa.ViewModel.Dashboard;
using SignaturePad.Forms;
using Xamarin.Forms.Xaml;
using EvroRa.Resources;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DcapCertificationSignaturePage : BaseContentPage
    {
        /// <summary>
        /// Set only in OnBindingContextChanged, and null when the context is any other type.
        /// </summary>
        private DcapCertificationSignatureViewModel _viewModel;
        public DcapCertificationSignaturePage()
        {
            InitializeComponent();
            Title = "DCAP Provider eCertify";
            NavigationPage.SetHasBackButton(this, false);
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _viewModel = BindingContext as DcapCertificationSignatureViewModel;
            // Returning early leaves the signature statement text unchanged for an unexpected
            // context.
            if (_viewModel == null)
            {
                return;
            }
            SignatureStatement.Text = "By signing below, I, " + _viewModel._claimInformation.ProviderName +
                                      " certify that I am either the individual identified as provider or an authorized representative of the identified provider and approving the Authorization Agreement shown in the previous page.";
        }
        string createSignatureSvg()
        {
            var strokes = signatureView.Strokes;

            string width = "1000";
            string height = "1000";

            // On Android the viewBox is 5000 units wide instead of 1000. The point values
            // themselves are not scaled; only the coordinate space they are drawn in changes.
            if (Device.RuntimePlatform == "Android")
            {
                width = "5000";
                height = "5000";
            }
            
            string header = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 " + width + " " + height + "\" type=\"image/svg+xml\">";
            
            string opentags = "<polyline points=\"";
            string closetags = "\" fill=\"none\" stroke=\"black\" stroke-width=\"3\" />";

            string trailer = "</svg>";

            var svg = header;

            // Each stroke becomes one polyline, with its points as "x,y " pairs in drawing order.
            foreach(var stroke in strokes)
            {
                var e = stroke.GetEnumerator();
                string points = "";
                while (e.MoveNext())
                {
                    var point = e.Current;
                    // Invariant culture keeps a period as the decimal separator, so a point at
                    // 12.5 and 40 writes "12.5,40 " even where the culture uses commas, which
                    // would break the points list.
                    var p = point.X.ToString(CultureInfo.InvariantCulture) + "," + point.Y.ToString(CultureInfo.InvariantCulture) + " ";
                    points = points + p;
                }
                var section = opentags + points + closetags;
                svg = svg + section;
            }
            
            svg = svg + trailer;

            return svg;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.EditPersonalInformation);

        }
        private void OnNext_Tapped(object sender, EventArgs e)
        {
            string svg = null;
            
            if (_viewModel != null)
            {
                // An empty pad would yield only the header and trailer, so the command gets null
                // instead.
                if (signatureView.Strokes.Any())
                {

                    svg = createSignatureSvg();
                }
                
                _viewModel.ContinueCommand.Execute(svg);
            }


        }
    }
}
