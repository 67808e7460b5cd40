/*
 * A list cell built in code. FullName and Selected are bindable properties, and their change
 * callbacks write the new value straight into the label and the check icon that the constructor
 * builds. The callbacks use _name and _check, so both fields are set in the constructor before any
 * binding can reach them. The callbacks do not run for the default values, so the starting look
 * comes from the controls' own settings.
 */
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    /// <summary>
    /// List row with a person's FullName and, while Selected is true, a check mark at its end.
    /// </summary>
    public class SelectableCell : ViewCell
    {
        private readonly Label _name;
        private readonly Controls.SvgView _check;

        /// <summary>
        /// Only a change away from the default null reaches the label.
        /// </summary>
        public static readonly BindableProperty FullNameProperty = BindableProperty.Create(
            nameof(FullName), typeof(string), typeof(SelectableCell), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SelectableCell)bindable)._name.Text = (string)newValue);

        public string FullName
        {
            get => (string)GetValue(FullNameProperty);
            set => SetValue(FullNameProperty, value);
        }

        /// <summary>
        /// The callback is skipped for the default false, which is why _check is created hidden.
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(
            nameof(Selected), typeof(bool), typeof(SelectableCell), false,
            propertyChanged: (bindable, oldValue, newValue) => ((SelectableCell)bindable)._check.IsVisible = (bool)newValue);

        public bool Selected
        {
            get => (bool)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public SelectableCell()
        {
            _name = new Label
            {
                TextColor = Colors.SynevanFontColorGrey,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // As a dynamic resource, the size follows later changes to FontSizeMedium2.
            _name.SetDynamicResource(Label.FontSizeProperty, "FontSizeMedium2");

            _check = new Controls.SvgView
            {
                HeightRequest = 18,
                WidthRequest = 18,
                IconFilePath = SVGPath.CheckIcon,
                ImageColor = Colors.SynevanBlue,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center
            };
            // The icon is kept out of the accessibility tree, so screen readers announce just the
            // name.
            AutomationProperties.SetIsInAccessibleTree(_check, false);

            // The name expands to fill the row, which pushes the 18-unit check to the end.
            View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 10),
                Children = { _name, _check }
            };
        }
    }
}
