/*
 * Builds the row for paying a claim from a savings account. The left side shows the account name,
 * with a bare "PBA" replaced by its localized full name, and the balance. For accounts whose name
 * contains "PBA" it also shows edit and deactivate buttons that broadcast MessagingCenter
 * messages. The right side holds a numeric entry two-way bound to AmountToPayRow. Its TextChanged
 * handler reformats every edit into currency, reading the typed digits as cents. The cell keeps
 * the last formatted text in tempAmount so it can ignore the change event caused by its own write.
 */
using System;
using EvroRa.Controls;
using EvroRa.Helpers;
using EvroRa.Logging;
using EvroRa.Resources;
using Xamarin.Forms;
using Exception = System.Exception;

namespace EvroRa.Adapter
{
    public class PayClaimViewCell : FastCell
    {
        /// <summary>
        /// The last text this cell wrote into the amount entry. It starts empty and is compared
        /// against each change to skip the handler's own echo.
        /// </summary>
        private string tempAmount = "";

        /// <summary>
        /// Returns true when the account name lacks "PBA", so the balance caption shows only for
        /// non-PBA accounts. The test is a case-sensitive substring match, so any name containing
        /// "PBA" counts.
        /// </summary>
        public class IsPbaAccountConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var statusValue = (string)value;

                return !statusValue.Contains("PBA");
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return false;
            }
        }

        /// <summary>
        /// The inverse of IsPbaAccountConverter; the edit and deactivate buttons both use it, so
        /// they always appear together and never alongside the balance caption.
        /// </summary>
        public class ShowPbaButtonsConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var statusValue = (string)value;

                return statusValue.Contains("PBA");
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return false;
            }
        }

        /// <summary>
        /// Only a name exactly equal to "PBA" is replaced. A longer name such as "PBA Savings"
        /// passes through unchanged but still shows the PBA buttons, since those test for
        /// containment.
        /// </summary>
        public class ChangeSavingsAccountNameForPBAConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {

                var pbaName = (string)value;

                if (pbaName.Equals("PBA"))
                {
                    return Strings.PersonalBankAccountPBA;
                }
                else
                {
                    return pbaName;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "";
            }
        }

        /// <summary>
        /// Any amount containing "(" is shown as "$0.00", so "($12.50)" displays "$0.00"; other
        /// strings pass through unchanged.
        /// </summary>
        public class ReplaceParenthesisForAmountString : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var amount = (string)value;

                if (amount.Contains("("))
                {
                    return "$0.00";
                }
                return amount;

            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return "";
            }
        }

        protected override void InitializeCell()
        {
            Grid grid = new Grid
            {
                Padding = new Thickness(22)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            StackLayout balanceStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            
            var savingsLabel = new Label
            {
                FontSize = FontSizes.FontSizeLarge1,
                FontFamily = Fonts.FrutigerBold,
            };

            savingsLabel.SetBinding(Label.TextProperty, new Binding("SavingsAccountName", converter: new ChangeSavingsAccountNameForPBAConverter()));

            StackLayout minorStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var balanceTextLabel = new Label
            {
                FontSize = FontSizes.FontSizeMedium1,
            };

            // The format appends a colon and space to the bound caption, for example "Balance"
            // becomes "Balance: ".
            balanceTextLabel.SetBinding(Label.TextProperty, new Binding(path: "BalanceText", stringFormat: "{0}: "));
            balanceTextLabel.SetBinding(IsVisibleProperty, new Binding(path: "SavingsAccountName", converter: new IsPbaAccountConverter()));

            var accountBalanceLabel = new Label
            {
                TextColor = Colors.SynevanDarkGreen,
                FontSize = FontSizes.FontSizeMedium1
            };

            accountBalanceLabel.SetBinding(Label.TextProperty, new Binding(path: "AccountBalance", converter: new ReplaceParenthesisForAmountString()));

            minorStackLayout.Children.Add(balanceTextLabel);
            minorStackLayout.Children.Add(accountBalanceLabel);

            var pbaButton = new Button
            {
                Text = "Edit PBA",
                TextColor = Colors.SynevanFontColorGrey,
                FontSize = FontSizes.FontSizeMedium2,
                HeightRequest = 44,
                CommandParameter = ".",
            };

            pbaButton.SetBinding(IsVisibleProperty, new Binding(path: "SavingsAccountName", converter: new ShowPbaButtonsConverter()));
            pbaButton.Clicked += delegate
            {
                // Sends with this cell as sender and no payload, so whatever subscribes gets no
                // information about the row's data.
                MessagingCenter.Send((object)this, "OpenBankingScreen");
            };

            var deactivateButton = new Button
            {
                Text = Strings.DeactivatePBA,
                TextColor = Colors.SynevanFontColorGrey,
                FontSize = FontSizes.FontSizeMedium2,
                CommandParameter = ".",
            };

            deactivateButton.SetBinding(IsVisibleProperty, new Binding(path: "SavingsAccountName", converter: new ShowPbaButtonsConverter()));
            deactivateButton.Clicked += delegate
            {
                MessagingCenter.Send((object)this, "DeactivatePBA");
            };

            minorStackLayout.Children.Add(pbaButton);
            minorStackLayout.Children.Add(deactivateButton);

            balanceStackLayout.Children.Add(savingsLabel);
            balanceStackLayout.Children.Add(minorStackLayout);

            StackLayout amountStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            StackLayout rightStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var amountLabel = new Label
            {
                Text = Strings.Amount,
                FontSize = FontSizes.FontSizeMedium1,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // MaxLength counts the formatted text including "$", "," and ".", so "$1,234.56" uses
            // all 9 characters.
            var amountToPayField = new Entry
            {
                TextColor = Colors.SynevanFontColorGrey,
                PlaceholderColor = Colors.SynevanFontColorSecondaryGrey,
                FontSize = FontSizes.FontSizeMedium1,
                Placeholder = "$0.00",
                MaxLength = 9,
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 60,
            };

            amountToPayField.SetBinding(Entry.TextProperty, "AmountToPayRow", BindingMode.TwoWay);
            // Reformats on every edit. For example, the text "$0.05" with a 3 typed becomes
            // "$0.053". That is stripped to "0053", trimmed to "53" and shown as "$0.53". Typing 7
            // next gives "537" and then "$5.37".
            amountToPayField.TextChanged += (sender, e) =>
            {
                var newText = e.NewTextValue;
                string convertedNumber = string.Empty;

                // Skips cleared text and the second TextChanged raised by this handler's own
                // write, since that new text equals tempAmount.
                if (!string.IsNullOrEmpty(newText) && !tempAmount.Equals(newText))
                {
                    // A first character of "-" or "." is rejected by clearing the entry.
                    if (amountToPayField.Text.Length == 1)
                    {
                        if (newText.Contains("-") || newText.Contains("."))
                        {
                            amountToPayField.Text = string.Empty;
                            return;
                        }
                    }

                    if (newText.Contains("$"))
                    {
                        // Strips the earlier formatting back to bare digits.
                        newText = newText.Replace("$", "").Replace(".", "").Replace(",", "");
                    }

                    // Leading zeros are dropped so that only significant digits decide where the
                    // decimal point goes.
                    newText = newText.TrimStart('0');

                    try
                    {
                        if (newText.Length <= 2)
                        {
                            // One digit is read as cents ("5" gives 0.05, "$0.05"), and two digits
                            // likewise ("53" gives "$0.53").
                            newText = string.Format("{0:$#,##0.00;}", decimal.Parse(newText.Length == 1 ? "0.0" + newText : "0." + newText));
                        }
                        else
                        {
                            // On Android more than seven digits keeps the previous formatted text,
                            // so the extra keystroke is undone.
                            if (Device.RuntimePlatform == Device.Android && newText.Length > 7)
                            {
                                newText = tempAmount;
                            }
                            else
                            {
                                // The last two digits become the cents: "12345" becomes "123.45"
                                // and displays as "$123.45".
                                newText = newText.Insert(newText.Length - 2, ".");
                                newText = string.Format("{0:$#,##0.00;}", decimal.Parse(newText));
                            }
                        }

                        // Recorded before writing Text, so the change event raised by that write
                        // matches tempAmount and is skipped.
                        tempAmount = newText;
                        amountToPayField.Text = newText;
                    }
                    catch (Exception ex)
                    {
                        LogFactory.Get(this).Debug(ex, null);
                    }
                }
            };

            rightStackLayout?.Children.Add(amountLabel);
            rightStackLayout?.Children.Add(amountToPayField);

            amountStackLayout?.Children.Add(rightStackLayout);

            grid?.Children.Add(balanceStackLayout, 0, 0);
            grid?.Children.Add(amountStackLayout, 1, 0);

            View = grid;
        }

        protected override void SetupCell(bool isRecycled)
        {
            // Not Used
        }
    }
}
