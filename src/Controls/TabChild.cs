using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// One tab of a CustomTabLayout: Content is the tab's page, and the other properties describe
    /// its button in the tab bar, an icon over the SubText caption.
    /// </summary>
    public class TabChild : ContentView
    {
        /// <summary>
        /// Icon of the button while the tab is not selected; SelectedImageRight replaces it while
        /// the tab is selected. Both name SVG files of the app.
        /// </summary>
        public static readonly BindableProperty ImageRightProperty = BindableProperty.Create(
            nameof(ImageRight), typeof(string), typeof(TabChild), null);

        public string ImageRight
        {
            get => (string)GetValue(ImageRightProperty);
            set => SetValue(ImageRightProperty, value);
        }

        public static readonly BindableProperty SelectedImageRightProperty = BindableProperty.Create(
            nameof(SelectedImageRight), typeof(string), typeof(TabChild), null);

        public string SelectedImageRight
        {
            get => (string)GetValue(SelectedImageRightProperty);
            set => SetValue(SelectedImageRightProperty, value);
        }

        public static readonly BindableProperty ImageRightHeightProperty = BindableProperty.Create(
            nameof(ImageRightHeight), typeof(double), typeof(TabChild), -1d);

        public double ImageRightHeight
        {
            get => (double)GetValue(ImageRightHeightProperty);
            set => SetValue(ImageRightHeightProperty, value);
        }

        public static readonly BindableProperty ImageRightWidthProperty = BindableProperty.Create(
            nameof(ImageRightWidth), typeof(double), typeof(TabChild), -1d);

        public double ImageRightWidth
        {
            get => (double)GetValue(ImageRightWidthProperty);
            set => SetValue(ImageRightWidthProperty, value);
        }

        /// <summary>
        /// Colour of the icon and caption while the tab is selected.
        /// </summary>
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(
            nameof(SelectedTextColor), typeof(Color), typeof(TabChild), Color.Default);

        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        /// <summary>
        /// Caption of the tab's button.
        /// </summary>
        public static readonly BindableProperty SubTextProperty = BindableProperty.Create(
            nameof(SubText), typeof(string), typeof(TabChild), null);

        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }
    }
}
