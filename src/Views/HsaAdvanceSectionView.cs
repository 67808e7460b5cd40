namespace EvroRa.Views
{
    /// <summary>
    /// Shows the HSA advance amounts available and owed, with a button
    /// for HSA overdraft accounts.
    /// </summary>
    public partial class HsaAdvanceSectionView : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="T:EvroRa.Views.HsaAdvanceSectionView" /> class.
        /// </summary>
        public HsaAdvanceSectionView()
        {
            // Loads the XAML layout; its bindings resolve against the BindingContext, which must
            // supply the HsaAdvance and Hsaod members.
            this.InitializeComponent();
        }
    }
}
