/*
 * Runs a feedback form page whose view model comes from its BindingContext. Picking category 0 or
 * 1 locks the email and comment fields, and closing the picker on category 1 also shows a notice
 * with the view model's phone number. A placeholder text is stored in the view model's
 * FeedbackComment and swapped out on focus. The call-us label is animated when its command's run
 * state changes, and a page view is tracked each time the page appears.
 */
using System;
using EvroRa.Analytics;
using EvroRa.ViewModel;
using EvroRa.Resources;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public partial class SubmitFeedbackPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in OnBindingContextChanged and stays null if the context is another type.
        /// </summary>
        private SubmitFeedbackViewModel viewModel;


        public SubmitFeedbackPage()
        {
            InitializeComponent();

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
            Title = Strings.FeedbackNavigationTitle;
            if (Device.RuntimePlatform == Device.Android)
            {
                Padding = new Thickness(0, 0, 0, 20);
                Separator.Margin = new Thickness(0, -5, 0, 0);
            }
            else
            {
                Separator.Margin = new Thickness(0, 4, 0, 0);
            }
            cbbCategory.PropertyChanged += (sender, e) => {
                if (e.PropertyName.Equals("IsDialogVisible") && !cbbCategory.IsDialogVisible)
                {
                    if (cbbCategory.SelectedIndex == 1)
                    {
                        DisplayAlert(Strings.NoticeHeader, string.Format(Strings.FeedbackCustomerAdvice, viewModel.PhoneNumber), Strings.Ok);
                    }
                } else if (e.PropertyName.Equals("SelectedIndex"))
                {
                    // Example: index 2 enables both fields and sets white text, while index 0 or 1
                    // disables them and greys the text.
                    var fieldsLocked = cbbCategory.SelectedIndex == 0 || cbbCategory.SelectedIndex == 1;
                    txtEmail.IsEnabled = !fieldsLocked;
                    editor.IsEnabled = !fieldsLocked;
                    editor.TextColor = fieldsLocked ? Color.LightGray : Color.White;
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            viewModel = BindingContext as SubmitFeedbackViewModel;
            txtEmail.TextChanged += CheckForEmoticons;

            editor.Focused += (sender, e) =>
            {
                // The placeholder is held as real comment text, so focusing clears it and switches
                // to the grey input colour.
                if (viewModel.FeedbackComment == Strings.FeedbackCommentsPlaceholder)
                {
                    viewModel.FeedbackComment = "";
                    editor.TextColor = Colors.SynevanFontColorGrey;
                }
            };

            editor.Unfocused += (sender, e) =>
            {
                // Leaving the editor empty puts the placeholder back, so an empty comment is
                // stored as placeholder text.
                if (string.IsNullOrEmpty(viewModel.FeedbackComment)){
                    viewModel.FeedbackComment = Strings.FeedbackCommentsPlaceholder;
                }
            };


            if (string.IsNullOrEmpty(viewModel.FeedbackComment))
            {
                viewModel.FeedbackComment = Strings.FeedbackCommentsPlaceholder;
                editor.Text = Strings.FeedbackCommentsPlaceholder;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The handler is attached only if the binding context was set before the page got a
            // parent.
            if (viewModel != null)
            {
                viewModel.CallUsCommand.ExecuteStateChanged += async (object sender, bool e) =>
               {
                   // The label shrinks to 0.9 while the command cannot run and returns to 1 when
                   // it can, each over 100 ms.
                   if (!viewModel.CallUsCommand.CanRun)
                   {
                       await lblCallUs.ScaleTo(0.9, 100, null);
                       await System.Threading.Tasks.Task.Delay(100);
                   }
                   else
                   {
                       await lblCallUs.ScaleTo(1, 100, null);
                   }
               };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsHelper.Track(PageName.SubmitFeedback);
        }
	}
}
