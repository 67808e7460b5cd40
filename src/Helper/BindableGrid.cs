using Xamarin.Forms;

namespace EvroRa.Helper
{
    /// <summary>
    /// Grid that shows the view given as Source, such as a carousel card's InitialView, as its
    /// only child; the view takes the grid's binding context.
    /// </summary>
    public class BindableGrid : Grid
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(View), typeof(BindableGrid), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var grid = (BindableGrid)bindable;
                grid.Children.Clear();

                if (newValue is View view)
                {
                    grid.Children.Add(view);
                }
            });

        public View Source
        {
            get => (View)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
