using EvroRa.Controls;
using EvroRa.Helpers;
using EvroRa.Pages.Shared;
using Xamarin.Forms;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace EvroRa.Pages
{
    /// <summary>
    /// Base of the app's pages: the background picture for pages with HasBackground, the check
    /// for edge-to-edge displays, and the entry filter that refuses emoticons.
    /// </summary>
    public class BaseContentPage : BaseAccessibleContentPage
    {
        private BackgroundView _backgroundView;

        /// <summary>
        /// Set from XAML; a page with it gets the background picture once its content is laid
        /// out.
        /// </summary>
        public bool HasBackground { private get; set; }

        /// <summary>
        /// True on phones whose safe area starts at least 40 units down, such as iPhones with a
        /// notch, so pages move their headers below it.
        /// </summary>
        public bool IsEdgedDisplay => Device.Idiom == TargetIdiom.Phone
            && iOSPage.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>()).Top >= 40;

        /// <summary>
        /// TextChanged handler for entries: text with a character the app does not accept, such
        /// as an emoticon, is put back to what it was before the change.
        /// </summary>
        protected void CheckForEmoticons(object sender, TextChangedEventArgs e)
        {
            // Restoring the old text raises TextChanged again, but that text passes the check, so
            // it stops there.
            if (EmoticonHelper.HasUnsupportedCharacter((sender as Entry).Text))
            {
                (sender as Entry).Text = e.OldTextValue;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The first size allocation comes once Content is in place; the null check keeps later
            // ones from adding another background.
            if (HasBackground && _backgroundView is null)
            {
                SetBackground();
            }
        }

        /// <summary>
        /// Puts the background picture behind the page's content when that content is a Grid.
        /// </summary>
        protected void SetBackground()
        {
            _backgroundView = new BackgroundView();

            if (Content is Grid root)
            {
                Grid.SetRowSpan(_backgroundView, System.Math.Max(root.RowDefinitions.Count, 1));
                Grid.SetColumnSpan(_backgroundView, System.Math.Max(root.ColumnDefinitions.Count, 1));
                root.Children.Insert(0, _backgroundView);
            }
        }
    }
}
