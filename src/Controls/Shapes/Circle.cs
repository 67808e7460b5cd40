/*
 * A BoxView drawn as a circle, whose Size property sets both its width and height requests and a
 * corner radius of half that size.
 */
using Xamarin.Forms;

namespace EvroRa.Controls.Shapes
{
    public class Circle : BoxView
    {
        double _size;

        public double Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                OnPropertyChanged("Size");
                AdjustSize();
            }
        }

        void AdjustSize()
        {
            HeightRequest = Size;
            WidthRequest = Size;
            // Half the side rounds the box into a full circle; for example, Size 40 gives a 40 by
            // 40 box with radius 20.
            CornerRadius = Size / 2;
        }

        public Circle()
        {
            this.HorizontalOptions = LayoutOptions.Center;

        }


    }
}
