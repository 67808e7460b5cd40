/*
 * Base page that looks up an accessibility service when it is built, and on every appearance
 * speaks the page's automation name aloud if the page is in the accessibility tree.
 */
using Xamarin.Forms;

using EvroRa.Services.Interface;

namespace EvroRa.Pages.Shared
{
    public class BaseAccessibleContentPage : ContentPage
    {
        private IAccessibilityManager _accessibilityManager;
        public IAccessibilityManager AccessibilityManager => _accessibilityManager;

        public BaseAccessibleContentPage()
        {
            _accessibilityManager = DependencyService.Get<IAccessibilityManager>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SpeakPageTitle();
        }

        protected void SpeakPageTitle()
        {
            // The property is a nullable bool, so comparing with true treats an unset value as
            // false.
            if (AutomationProperties.GetIsInAccessibleTree(this) == true)
            {
                string pageTitle = AutomationProperties.GetName(this);
                // A missing or empty name means nothing is spoken.
                if (!string.IsNullOrEmpty(pageTitle))
                {
                    AccessibilityManager.SpeakText(pageTitle);
                }
            }
        }
    }
}
