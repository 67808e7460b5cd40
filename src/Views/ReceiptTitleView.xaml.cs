/*
 * Content view whose button handler pops the top page from the navigation stack, and which
 * declares a string-carrying search event.
 */
namespace EvroRa.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System;
    
    
    public partial class ReceiptTitleView : global::Xamarin.Forms.ContentView {
        
        public event EventHandler<String> SearchByLabel;
        
        public ReceiptTitleView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Returns void to match the event-handler signature, so whoever raises the click does not
        /// wait for the pop to finish.
        /// </summary>
        private async void NavBackButtonClicked(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }
    }
}
