/*
 * Header grid that turns a tap carrying a boolean parameter into an OnViewTypeChanged event for
 * its listeners.
 */
using System;
using EvroRa.Controls;
using EvroRa.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptHeaderView : Grid
    {
        #region Events
        public event EventHandler<bool> OnViewTypeChanged;
        #endregion

        #region Constructors
        public ReceiptHeaderView()
        {
            InitializeComponent();
        }
        #endregion

        #region EventHandlers
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tap's Parameter must be a boxed bool, or this cast throws.
            var isGrid = (bool)((TappedEventArgs)e).Parameter;

            // Passes on the tapped element as sender, not this view; with no subscribers nothing
            // happens.
            OnViewTypeChanged?.Invoke(sender, isGrid);
        }
        #endregion
    }
}
