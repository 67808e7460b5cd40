// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the current page; the phone
// (stubs/Phone) shows the top of PopupNavigation.Instance.PopupStack.
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown as a popup over the app's pages.</summary>
    public class PopupPage : ContentPage
    {
        /// <summary>Bindable property for <see cref="HasSystemPadding"/>.</summary>
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        /// <summary>Whether the popup keeps clear of the status and navigation bars.</summary>
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>
        /// Called when the user taps outside the popup's content; return true to close the popup,
        /// false to keep it.
        /// </summary>
        protected virtual bool OnBackgroundClicked() => true;

        /// <summary>
        /// For the phone: the user tapped outside the popup. Closes it when
        /// <see cref="OnBackgroundClicked"/> says so; returns whether it closed.
        /// </summary>
        public bool SendBackgroundClicked()
        {
            if (!OnBackgroundClicked())
            {
                return false;
            }

            PopupNavigation.Remove(this);
            return true;
        }
    }
}
