using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// A row of Length dots with the dot at Index, counted from 0, highlighted; an Index outside
    /// the row highlights none.
    /// </summary>
    public class BulletControl : StackLayout
    {
        /// <summary>
        /// Changing Index only recolors the dots; the row itself is kept.
        /// </summary>
        public static readonly BindableProperty IndexProperty = BindableProperty.Create(
            nameof(Index), typeof(int), typeof(BulletControl), 0,
            propertyChanged: (bindable, oldValue, newValue) => ((BulletControl)bindable).Highlight());

        public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

        public static readonly BindableProperty LengthProperty = BindableProperty.Create(
            nameof(Length), typeof(int), typeof(BulletControl), 0,
            propertyChanged: (bindable, oldValue, newValue) => ((BulletControl)bindable).CreateBullets());

        public int Length
        {
            get => (int)GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }

        public BulletControl()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 8;
        }

        private void CreateBullets()
        {
            Children.Clear();

            // A Length of 0 or below leaves the row empty.
            for (var i = 0; i < Length; i++)
            {
                Children.Add(new BoxView
                {
                    HeightRequest = 8,
                    WidthRequest = 8,
                    CornerRadius = 4,
                    VerticalOptions = LayoutOptions.Center
                });
            }

            // Colors the new dots for the Index already set.
            Highlight();
        }

        private void Highlight()
        {
            // Walks only the dots present, so an Index beyond the row highlights none; with Length
            // 4, Index 4 leaves all four gray.
            for (var i = 0; i < Children.Count; i++)
            {
                ((BoxView)Children[i]).Color = i == Index ? Colors.SynevanBlue : Colors.LightGray;
            }
        }
    }
}
