/*
 * A base page for payment screens that keeps text entries free of unsupported characters and, once
 * layout runs, places a background view behind the root grid's content. When Title changes, it
 * also replaces the navigation bar's title view with a label styled by the app's "TitleLabel"
 * resource. The listed payment and dashboard page types are exempt from that replacement.
 */
using System.Runtime.CompilerServices;
using EvroRa.Controls;
using EvroRa.Helpers;
using EvroRa.Pages.Shared;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages
{
    public partial class BasePaymentContentPage : BaseAccessibleContentPage
    {
        private BackgroundView _backgroundView;

        public BasePaymentContentPage()
        {
            InitializeComponent();
        }

        public bool HasBackground { private get; set; }

        /// <summary>
        /// True only on phones whose top safe-area inset is at least 40 units.
        /// </summary>
        public bool IsEdgedDisplay => Device.Idiom == TargetIdiom.Phone && iOSPage.SafeAreaInsets(On<iOS>()).Top >= 40;

        protected void CheckForEmoticons(object sender, TextChangedEventArgs e)
        {
            // An edit that adds an unsupported character is undone by restoring the text from
            // before the change.
            if (EmoticonHelper.HasUnsupportedCharacter((sender as Entry).Text))
            {
                (sender as Entry).Text = e.OldTextValue;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The null check means the background is created only once: on the first size
            // allocation after HasBackground is true.
            if (HasBackground && _backgroundView is null)
            {
                SetBackground();
            }
        }

        protected void SetBackground()
        {
            _backgroundView = new BackgroundView();

            if (Content is Grid root)
            {
                // Inserting at index 0 draws the background beneath every other child of the grid.
                root.Children.Insert(0, _backgroundView);
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Title"))
            {
                // These page types keep a title view of their own, which must not be overwritten.
                var keepsOwnTitleView = GetType() == typeof(DashboardPage)
                    || GetType() == typeof(PaymentProcessStep1Page)
                    || GetType() == typeof(PaymentProcessStep2Page)
                    || GetType() == typeof(PaymentProcessConfirmationPage)
                    || GetType() == typeof(PaymentProcessSuccessfulPage);

                if (keepsOwnTitleView is false)
                {
                    NavigationPage.SetTitleView(this, new Label { Text = Title, Style = (Style)Application.Current.Resources["TitleLabel"] });
                }
            }
        }
    }
}
