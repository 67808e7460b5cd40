/*
 * Shows one service type as a list row: an 80-high grid with a single star column holding a large
 * black label bound to Name, limited to two lines.
 */
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Adapter
{
    public class ServiceTypeViewCell : ViewCell
    {
        /// <summary>
        /// Builds a new grid and assigns it to View on every parent change, replacing any earlier
        /// layout.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            Grid grid = new Grid
            {
                Padding = new Thickness(22, 0, 0, 0),
                MinimumHeightRequest = 80,
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontSize = FontSizes.FontSizeLarge1,
                MaxLines = 2
            };

            label.SetBinding(Label.TextProperty, "Name");

            grid.Children.Add(label, 0, 0);
            this.View = grid;
        }
    }
}
