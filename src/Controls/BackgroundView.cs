using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// The app's background picture, filling the cell it is placed in behind the other children.
    /// It takes no taps, so everything under it stays reachable.
    /// </summary>
    public class BackgroundView : ContentView
    {
        public BackgroundView()
        {
            InputTransparent = true;
            AutomationProperties.SetIsInAccessibleTree(this, false);

            Content = new Image
            {
                Source = Images.SplashBackground,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
