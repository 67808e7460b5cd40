/*
 * A XAML-compiled page built on BaseContentPage that adds no behavior of its own.
 */
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BaseContentPage
    {
        public ForgotPasswordPage()
        {
        }
    }
}
