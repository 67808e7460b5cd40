/*
 * Shows a short rating survey as a chain of popups, where a stage number picks the content. Stage
 * 0 asks whether the app helped, stage 1 follows a yes and offers the store, and stage 2 follows a
 * no and offers feedback. The constructor wraps FirstRatingPopup's layout in a frame. That layout
 * takes its labels from RatingPopupText and its three buttons from RatingPopupMainButtons, and
 * both switch on the same stage number. Stage 0's buttons push the next stage on top with the same
 * callback, while every ending tap pops all popups and reports one RatingPopUpResult through that
 * callback.
 */
using System;
using System.Collections.ObjectModel;
using EvroRa.Analytics;
using EvroRa.Controls;
using EvroRa.Controls.Extended;
using EvroRa.Resources;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace EvroRa.Pages
{
    public class RatingPopUp : PopupPage
    {

        /// <summary>
        /// Stage number chosen by the caller. It picks the texts, the bottom padding, whether a
        /// second label appears and what the first two buttons do.
        /// </summary>
        private readonly int popUpNo;
        /// <summary>
        /// Receives the single outcome when the chain ends. It is handed unchanged to each
        /// follow-up stage, so the original caller hears the result wherever the chain stops.
        /// </summary>
        private readonly Action<RatingPopUpResult> ratingResultCallback;

        /// <summary>
        /// True between OnAppearing and OnDisappearing, so outside code can tell whether this popup
        /// is currently shown.
        /// </summary>
        public bool IsAppearing { get; private set; }

        public RatingPopUp(int popUpNo, Action<RatingPopUpResult> ratingResultCallback)
        {
            this.popUpNo = popUpNo;
            this.ratingResultCallback = ratingResultCallback;

            // Stage 1, which also shows a second label, gets a bottom padding of 10; every other
            // stage gets 30.
            var frame = new Frame
            {
                Padding = popUpNo.Equals(1) ? new Thickness(5, 20, 0, 10) : new Thickness(5, 20, 0, 30),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 270,
                CornerRadius = -1,
                BackgroundColor = Color.White
            };

            frame.Content = FirstRatingPopup();

            Content = frame;
        }

        /// <summary>
        /// Builds the body for every stage, despite its name. The order is close cross, 10-unit
        /// spacer, headline, the stage-1 subtitle, 20-unit spacer, main button, 5-unit gap, then
        /// the secondary and don't-show-again buttons.
        /// </summary>
        StackLayout FirstRatingPopup()
        {
            var layout = new StackLayout();

            var imgCross = new Image
            {
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 10, 0),
                Source = Images.CloseCrossIco
            };
            var tapCross = new TapGestureRecognizer();
            // Pops this popup and any earlier stage still stacked beneath it, then reports None.
            // This is the same result the secondary button gives on stages 1 and 2.
            tapCross.Tapped += async (sender, e) =>
            {
                await Navigation.PopAllPopupAsync();
                ratingResultCallback(RatingPopUpResult.None);
                AnalyticsHelper.Track(UserTapped.Close, PageName.RatingPopup);
            };
            imgCross.GestureRecognizers.Add(tapCross);

            // texts holds two labels only for stage 1, so index 1 is read only under the same
            // stage check.
            var texts = RatingPopupText();
            var btns = RatingPopupMainButtons();

            layout.Children.Add(imgCross);
            layout.Children.Add(new BoxView { HeightRequest = 10 });

            layout.Children.Add(texts[0]);
            if (popUpNo.Equals(1))
            {
                layout.Children.Add(texts[1]);
            }

            layout.Children.Add(new BoxView { HeightRequest = 20 });

            layout.Children.Add(btns[0]);
            layout.Children.Add(new BoxView { HeightRequest = 5 });
            layout.Children.Add(btns[1]);
            layout.Children.Add(btns[2]);

            return layout;
        }

        /// <summary>
        /// Always returns three buttons in a fixed order: main, secondary, then don't-show-again.
        /// FirstRatingPopup reads them by index 0 to 2.
        /// </summary>
        ObservableCollection<Button> RatingPopupMainButtons()
        {
            var lstBtn = new ObservableCollection<Button>();


            var textBtn = new string[2];

            // For a stage number outside 0 to 2, both button texts stay null.
            switch (popUpNo)
            {
                case 0:
                    textBtn[0] = Strings.Yes;
                    textBtn[1] = Strings.ItCouldBeBetter;
                    break;
                case 1:
                    textBtn[0] = Strings.Sure;
                    textBtn[1] = Strings.NotRightNow;
                    break;
                case 2:
                    textBtn[0] = Strings.LeaveFeedback;
                    textBtn[1] = Strings.Exit;
                    break;
            }

            var btnMain = new RoundedButtonNew
            {
                Text = textBtn[0],
                Style = (Style)Application.Current.Resources["BlueButton"],
                HeightRequest = (double)new PointSize(56),
                WidthRequest = (double)new PointSize(240),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = (double)FontSizes.FontSizeLarge1
            };
            // Stage 0 pushes stage 1 without animation and leaves itself on the popup stack; the
            // later PopAllPopupAsync clears both. Stages 1 and 2 end the chain with OpenAppStore
            // or OpenFeedback, and any other number does nothing.
            btnMain.Clicked += async (sender, e) =>
            {
                if (popUpNo.Equals(0))
                {
                    AnalyticsHelper.Track(UserTapped.RatingYes, PageName.RatingPopup);
                    await Navigation.PushPopupAsync(new RatingPopUp(1, ratingResultCallback), false);
                }
                else if (popUpNo.Equals(1))
                {
                    AnalyticsHelper.Track(UserTapped.RatingLeaveReview, PageName.RatingPopup);
                    await Navigation.PopAllPopupAsync();
                    // The callback runs only after the popups are gone, so the caller acts with no
                    // popup left on screen.
                    ratingResultCallback(RatingPopUpResult.OpenAppStore);
                }
                else if (popUpNo.Equals(2))
                {
                    AnalyticsHelper.Track(UserTapped.RatingLeaveFeedback, PageName.RatingPopup);
                    await Navigation.PopAllPopupAsync();
                    ratingResultCallback(RatingPopUpResult.OpenFeedback);
                }
            };

            lstBtn.Add(btnMain);


            // Outlined variant of the main button: transparent background with blue border and
            // text. On iOS the radius of 28 is half the 56 height.
            var btnSecond = new RoundedButtonNew
            {
                Text = textBtn[1],
                Style = (Style)Application.Current.Resources["BlueButton"],
                BorderColor = Colors.SynevanBlue,
                BackgroundColor = Color.Transparent,
                BorderWidth = 1,
                TextColor = Colors.SynevanBlue,
                CornerRadius = Device.RuntimePlatform.Equals("iOS") ? 28 : 56,
                HeightRequest = 56,
                WidthRequest = 240,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = (double)FontSizes.FontSizeLarge1
            };
            // Only stage 0 branches onward, to stage 2. Any other stage, including 1 and 2, ends
            // the chain with None.
            btnSecond.Clicked += async (sender, e) =>
            {
                if (popUpNo.Equals(0))
                {
                    AnalyticsHelper.Track(UserTapped.RatingCouldBeBetter, PageName.RatingPopup);
                    await Navigation.PushPopupAsync(new RatingPopUp(2, ratingResultCallback), false);
                }
                else
                {
                    AnalyticsHelper.Track(UserTapped.RatingNotRightNow, PageName.RatingPopup);
                    await Navigation.PopAllPopupAsync();
                    ratingResultCallback(RatingPopUpResult.None);
                }
            };
            lstBtn.Add(btnSecond);

            // Unlike the other two buttons, this one sets no Style, and its text and action are
            // the same on every stage.
            var btnThird = new RoundedButtonNew
            {
                Text = Strings.DontShowThisAgain,
                TextColor = Colors.SynevanBlue,
                CornerRadius = Device.RuntimePlatform.Equals("iOS") ? 28 : 56,
                BorderColor = Colors.SynevanBlue,
                BorderWidth = 1,
                HeightRequest = 56,
                WidthRequest = 240,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = (double)FontSizes.FontSizeLarge1
            };
            btnThird.Clicked += async (sender, e) =>
            {
                // This is the only button that reports DontShowAgain, whichever stage it is tapped
                // on.
                AnalyticsHelper.Track(UserTapped.RatingDontShowAgain, PageName.RatingPopup);
                await Navigation.PopAllPopupAsync();
                ratingResultCallback(RatingPopUpResult.DontShowAgain);
            };
            lstBtn.Add(btnThird);

            return lstBtn;
        }

        /// <summary>
        /// Returns the stage headline first, then adds the store prompt as a second label for stage
        /// 1 only. An unknown stage leaves the headline text empty.
        /// </summary>
        ObservableCollection<Label> RatingPopupText()
        {
            var lstLbl = new ObservableCollection<Label>();

            var txtLabel1 = string.Empty;
            Label lbl1;
            switch (popUpNo)
            {
                case 0:
                    txtLabel1 = Strings.HasAppBeenHelpful;
                    break;
                case 1:
                    txtLabel1 = Strings.Great;
                    break;
                case 2:
                    txtLabel1 = Strings.HowCanWeDoBetter;
                    break;
            }

            lstLbl.Add(lbl1 = new Label
            {
                Text = txtLabel1,
                FontSize = (double)FontSizes.FontSizeLarge2,
                TextColor = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            if (popUpNo.Equals(1))
            {
                // Side padding of 30 on each side narrows this label inside the 270-wide frame, so
                // the prompt wraps onto more lines.
                lbl1 = new Label
                {
                    Text = Strings.WouldRateInAppStore,
                    FontSize = (double)FontSizes.FontSizeMedium2,
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(30, 0, 30, 0)
                };
                lstLbl.Add(lbl1);
            }

            return lstLbl;
        }

        /// <summary>
        /// Handles the hardware back button.
        /// </summary>
        /// <returns>True or False.</returns>
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }

        /// <summary>
        /// Handle background click events
        /// </summary>
        /// <returns>True or False</returns>
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        /// <inheritdoc />
        protected override void OnAppearing()
        {
            // The base handler runs before the flag is set, and the flag is cleared the same way
            // in OnDisappearing.
            base.OnAppearing();
            IsAppearing = true;
        }

        /// <inheritdoc />
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsAppearing = false;
        }
    }
}
