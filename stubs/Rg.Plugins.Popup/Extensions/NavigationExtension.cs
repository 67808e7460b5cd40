// Stand-in for Rg.Plugins.Popup's NavigationExtension: popup calls made from a page's
// INavigation, forwarded to PopupNavigation.Instance.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>Popup calls on <see cref="INavigation"/>.</summary>
    public static class NavigationExtension
    {
        /// <summary>Shows a popup on top of the others.</summary>
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        /// <summary>Closes every popup.</summary>
        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
            => PopupNavigation.Instance.PopAllAsync(animate);
    }
}
