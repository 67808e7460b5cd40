using Xamarin.Forms;

[assembly: ExportFont("OpenSans-Bold.ttf", Alias = "OpenSans-Bold")]
[assembly: ExportFont("OpenSans-Italic.ttf", Alias = "OpenSans-Italic")]
[assembly: ExportFont("OpenSans-Regular.ttf", Alias = "OpenSans-Regular")]
[assembly: ExportFont("OpenSans-Semibold.ttf", Alias = "OpenSans-Semibold")]
[assembly: ExportFont("primey.ttf", Alias = "Primey-Font")]
[assembly: ExportFont("FontAwesome5Free-Solid.otf", Alias = "FontAwesome-Solid")]
[assembly: ExportFont("FontAwesome5Free-Regular.otf", Alias = "FontAwesome-Regular")]
[assembly: ExportFont("FontAwesome5Free-Light.otf", Alias = "FontAwesome-Light")]
[assembly: ExportFont("OpenSans-Bold.ttf", Alias = "OpenSans-Bold")]

namespace EvroRa
{
    public class AssemblyInfo
    {
    }
}
