/*
 * Shows a popup telling the user by name that their claim was created but one document failed to
 * upload, and pops the top modal page when OK is tapped.
 */
using EvroRa.Common;
using EvroRa.Resources;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Pages.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FailedDocumentUploadPopup : PopupPage
    {
        public FailedDocumentUploadPopup(String userName, string claimId)
        {
            // InitializeComponent must run first so that FirstLine exists before its text is set.
            InitializeComponent();

            FirstLine.Text = $"Hey {userName}, your claim has been created, however one of your documents was not uploaded";
        }

        async void OkButton_Clicked(object sender, EventArgs e)
        {
            await RunSafe.SafeInvoke(async () =>
            {
                await Navigation.PopModalAsync();

            });
        }
    }

}
