/*
 * Builds the list row for one claim, with provider name, claim reference and date of service on
 * the left, and amount, localized status text and status icon on the right. When the cell sits in
 * a ListView, each new binding context fades the row in on iOS. It also stripes the background,
 * using the row position found by searching the list's ItemsSource for the bound item. Three
 * nested converters turn the raw ClaimId and ClaimStatus strings into display text and an icon. On
 * iOS the whole row is exposed as one accessible element. Its name is joined from four label texts
 * and rebuilt when the status label's binding context changes.
 */
using System;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;
using EvroRa.Helpers;
using EvroRa.Resources;
using EvroRa.Controls;
using EvroRa.Logging;
using Xamarin.Essentials;

namespace EvroRa.Adapter
{
    public class ClaimStatusViewCell : FastCell
    {
        /// <summary>
        /// The owning ListView, captured in InitializeCell; GetNumberOfRow reads its ItemsSource to
        /// find this row's position.
        /// </summary>
        private ListView parent;
        /// <summary>
        /// True only if InitializeCell found a ListView parent and View was already set at that
        /// moment. It stays false otherwise, so OnBindingContextChanged then never animates or
        /// stripes and GetNumberOfRow is never reached with a null parent.
        /// </summary>
        private bool hasParentView = false;

        /// <summary>
        /// Reapplies the fade and stripe each time a new item is bound, so the stripe follows the
        /// bound item's position rather than whatever item the cell showed before.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (hasParentView)
            {
                // Case-insensitive substring test on the platform name; on other platforms only
                // the background colour is set.
                if (Device.RuntimePlatform.ToLower().Contains(Device.iOS.ToLower()))
                {
                    Animations.FadeInListViewElementsAnimation(View);
                }

                SetBackgroundColor();
            }
        }

        private void SetBackgroundColor()
        {
            // Even positions are white and odd ones use the alternative colour: index 0 white,
            // index 1 AlternativeList, index 2 white.
            View.BackgroundColor = GetNumberOfRow() % 2 == 0 ? Color.White : Colors.AlternativeList;
        }

        protected override void InitializeCell()
        {
            parent = Parent as ListView;
            // Both parts must be present, because SetBackgroundColor writes to View and
            // GetNumberOfRow reads the parent's ItemsSource.
            hasParentView = parent != null && View != null;

            if (hasParentView)
            {
                if (Device.RuntimePlatform.ToLower().Contains(Device.iOS.ToLower()))
                {
                    Animations.FadeInListViewElementsAnimation(View);
                }

                SetBackgroundColor();
            }

            // Two equal star columns split the row in half: claim details on the left, amount and
            // status on the right.
            Grid grid = new Grid
            {
                Padding = new Controls.Extended.PointThickness(22),
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            StackLayout leftStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var providerNameLabel = new ExtendedLabel
            {
                FontSize = FontSizes.FontSizeMedium2,
                FontAttributes = FontAttributes.None
            };

            providerNameLabel.SetBinding(Label.TextProperty, "ProviderName");

            var claimIdLabel = new ExtendedLabel
            {
                FontSize = FontSizes.FontSizeMedium1,
                FontAttributes = FontAttributes.None
            };

            // The raw claim id goes through StringValueConverter, which places the decoded id into
            // the ClaimRefText template.
            claimIdLabel.SetBinding(
                Label.TextProperty,
                new Binding(
                    "ClaimId",
                    converter: new StringValueConverter()));

            var dateOfServiceLabel = new ExtendedLabel
            {
                FontSize = FontSizes.FontSizeMedium1,
                FontAttributes = FontAttributes.None
            };

            dateOfServiceLabel.SetBinding(Label.TextProperty, "DateOfService");

            leftStack.Children.Add(providerNameLabel);
            leftStack.Children.Add(claimIdLabel);
            leftStack.Children.Add(dateOfServiceLabel);

            StackLayout rightStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            StackLayout statusStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var progressLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = FontSizes.FontSizeMedium1,
            };

            // Status text and the icon below are both bound to ClaimStatus, so one raw value
            // drives both through separate converters.
            progressLabel.SetBinding(
                Label.TextProperty,
                new Binding(
                    path: "ClaimStatus",
                    converter: new StringStatusConverter()));

            var imageStatus = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 18,
                WidthRequest = 18
            };
            imageStatus.SetBinding(
                targetProperty: Image.SourceProperty,
                binding: new Binding(
                    path: "ClaimStatus",
                    converter: new StatusImageConverter()));

            statusStack.Children.Add(progressLabel);
            statusStack.Children.Add(imageStatus);

            var amountLabel = new ExtendedLabel
            {
                TextColor = Colors.SynevanGreen,
                FontSize = FontSizes.FontSizeMedium2,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.None
            };

            amountLabel.SetBinding(Label.TextProperty, "ClaimAmount");
            rightStack.Children.Add(amountLabel);
            rightStack.Children.Add(statusStack);

            grid.Children.Add(leftStack, 0, 0);
            grid.Children.Add(rightStack, 1, 0);
            View = grid;

            // An exact platform comparison, unlike the lower-cased substring test used for the
            // fade.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Label texts only fill in once a binding context arrives. So the accessible name
                // set right after this reflects whatever text exists at creation, and this handler
                // rebuilds it as "provider, amount, claim ref, status" when the status label gets
                // its context.
                progressLabel.BindingContextChanged += delegate
                {
                    AutomationProperties.SetName(View, providerNameLabel.Text + ", " + amountLabel.Text + ", " + claimIdLabel.Text + ", " + progressLabel.Text);
                };
                // Makes the grid itself an accessibility element, so the row is read as one item
                // using the joined name.
                AutomationProperties.SetIsInAccessibleTree(View, true);
                AutomationProperties.SetName(View, providerNameLabel.Text + ", " + amountLabel.Text + ", " + claimIdLabel.Text + ", " + progressLabel.Text);
            }
        }

        /// <summary>
        /// Copies ItemsSource into a list on every call and scans it all, so each rebinding costs
        /// time proportional to the list length. Items are compared by reference because both sides
        /// are typed object. If the item is absent the result is 0, and if it appears twice the
        /// last index wins.
        /// </summary>
        private int GetNumberOfRow()
        {
            int theIndex = 0;
            var items = parent.ItemsSource.Cast<object>().ToList();

            for (int i = 0; i < items.Count; i++)
            {
                if (BindingContext == items[i])
                {
                    theIndex = i;
                }
            }
            return theIndex;
        }

        protected override void SetupCell(bool isRecycled)
        {
            // Not Used
        }

        /// <summary>
        /// One-way converter that casts the bound value to string, passes it to
        /// DecodeClaims.DecodeClaimId and formats the result with Strings.ClaimRefText. ConvertBack
        /// returns an empty string.
        /// </summary>
        public class StringValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var text = (string)value;

                return string.Format(Strings.ClaimRefText, DecodeClaims.DecodeClaimId(text));
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return "";
            }
        }

        /// <summary>
        /// Groups the raw statuses into five icons. For example "Voided" gives IncompleteIcon, "Out
        /// of Pocket" gives PaidIcon and "Partially Paid" gives ProcessingIcon. Matching is exact
        /// and case-sensitive. Any other string, including null, falls to IncompleteIcon, while a
        /// non-string value throws on the cast.
        /// </summary>
        public class StatusImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var status = (string)value;

                switch (status)
                {
                    case "Incomplete":
                    case "Ineligible":
                    case "Voided":
                        status = Images.IncompleteIcon;
                        break;
                    case "Closed":
                    case "Out of Pocket":
                    case "Paid":
                        status = Images.PaidIcon;
                        break;
                    case "In Progress":
                    case "Partially Paid":
                        status = Images.ProcessingIcon;
                        break;
                    case "Ready for Action":
                        status = Images.ReadyForAction;
                        break;
                    case "Action Required":
                        status = Images.TakeActionIcon;
                        break;
                    default:
                        status = Images.IncompleteIcon;
                        break;
                }

                return status;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return "";
            }
        }

        /// <summary>
        /// Maps each of the ten known raw statuses to its own localized string. Anything else, for
        /// example "paid" in lower case or null, becomes ClaimStatusUnknown.
        /// </summary>
        public class StringStatusConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var status = (string)value;

                switch (status)
                {
                    case "Action Required":
                        status = Strings.ClaimStatusActionRequired;
                        break;
                    case "Closed":
                        status = Strings.ClaimStatusClosed;
                        break;
                    case "In Progress":
                        status = Strings.ClaimStatusInProgress;
                        break;
                    case "Incomplete":
                        status = Strings.ClaimStatusIncomplete;
                        break;
                    case "Ineligible":
                        status = Strings.ClaimStatusIneligible;
                        break;
                    case "Out of Pocket":
                        status = Strings.ClaimStatusOutOfPocket;
                        break;
                    case "Paid":
                        status = Strings.ClaimStatusPaid;
                        break;
                    case "Partially Paid":
                        status = Strings.ClaimStatusPartiallyPaid;
                        break;
                    case "Ready for Action":
                        status = Strings.ClaimStatusReadyForAction;
                        break;
                    case "Voided":
                        status = Strings.ClaimStatusVoided;
                        break;
                    default:
                        status = Strings.ClaimStatusUnknown;
                        break;
                }

                return status;
            }
            
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return "";
            }

        }
    }
}
