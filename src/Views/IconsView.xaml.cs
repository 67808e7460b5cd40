using EvroRa.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Polly;
using PointFontSize = EvroRa.Controls.Extended.PointFontSize;

namespace EvroRa.Views
{
    /// <summary>
    /// Class for Creating Icons for Five Stages
    /// </summary>

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconsView
    {
        public IconsView()
        {
            // Bindings such as CloseCommand and StageIcon resolve against the BindingContext set
            // by the caller.
            InitializeComponent();
        }
    }
}
