// Stand-in for Rg.Plugins.Popup's IPopupNavigation: the stack of popups shown over the app.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>Shows and closes popups.</summary>
    public interface IPopupNavigation
    {
        /// <summary>The popups shown now, bottom first: the last one is on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>Shows a popup on top of the others.</summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Closes the top popup.</summary>
        Task PopAsync(bool animate = true);

        /// <summary>Closes every popup, top first.</summary>
        Task PopAllAsync(bool animate = true);
    }
}
