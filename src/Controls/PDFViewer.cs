using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Web view that opens the PDF file at Uri, a path or address; setting Uri loads it.
    /// </summary>
    public class PDFViewer : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            nameof(Uri), typeof(string), typeof(PDFViewer), null,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((PDFViewer)bindable).Source = new UrlWebViewSource { Url = (string)newValue });

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
