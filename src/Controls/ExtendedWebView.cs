using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// Holds the web view of a web page screen and loads SourceURL into it; GetWebView hands the
    /// inner web view to the page, which steps back through its history.
    /// </summary>
    public class ExtendedWebView : ContentView
    {
        private readonly WebView _webView;

        public static readonly BindableProperty SourceURLProperty = BindableProperty.Create(
            nameof(SourceURL), typeof(string), typeof(ExtendedWebView), null,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((ExtendedWebView)bindable)._webView.Source = new UrlWebViewSource { Url = (string)newValue });

        public string SourceURL
        {
            get => (string)GetValue(SourceURLProperty);
            set => SetValue(SourceURLProperty, value);
        }

        public ExtendedWebView()
        {
            _webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Content = _webView;
        }

        public WebView GetWebView()
        {
            return _webView;
        }
    }
}
