// Stand-in for Xamarin.CommunityToolkit's XAML namespace: xmlns "http://xamarin.com/schemas/2020/toolkit"
// names the toolkit's behaviors.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
