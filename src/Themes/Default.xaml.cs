/*
 * Backs a XAML resource dictionary; its constructor loads the resources declared in markup.
 */
using Xamarin.Forms.Xaml;

namespace EvroRa.Themes
{
    public partial class Default : Xamarin.Forms.ResourceDictionary
    {
        public Default()
        {
            InitializeComponent();
        }
    }
}
