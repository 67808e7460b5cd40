/*
 * Calls each value converter's Convert or ConvertBack directly with the invariant culture. Each
 * test states an input and the exact length, flag, color or text that a bound view would receive.
 */
using System.Globalization;
using EvroRa.Converters;
using EvroRa.Enums;
using EvroRa.Resources;
using Xamarin.Forms;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The mappings the screens bind through.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// A shown row takes the height parsed from the parameter text (45 or 115). A hidden row
        /// collapses to 0 whatever the parameter says.
        /// </summary>
        [Theory]
        [InlineData(true, "45", 45)]
        [InlineData(true, "115", 115)]
        [InlineData(false, "45", 0)]
        public void BooleanHeightGivesTheRowTheParameterHeightOrCollapsesIt(bool shown, string parameter, double height)
        {
            // The card actions row and the investment balance row (ConverterParameter=115) pass
            // the height as text.
            var result = (GridLength)new BooleanHeightConverter().Convert(shown, typeof(GridLength), parameter, CultureInfo.InvariantCulture);

            // GridLength(height) is an absolute length, so the parsed number must come back in
            // absolute units, not Star or Auto.
            Assert.Equal(new GridLength(height), result);
        }

        [Fact]
        public void InverseBooleanInvertsBothWays()
        {
            var converter = new InverseBooleanConverter();

            // Each direction is checked once: Convert turns true into false, and ConvertBack turns
            // false into true.
            Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void OnlyTheIconOfTheLayoutInUseIsHighlighted()
        {
            var grid = new BoolToReceiptIconColorConverter();
            // IsReverseBool flips the input before a color is chosen, so the grid icon and the
            // list icon light up for opposite values of the same layout flag.
            var list = new BoolToReceiptIconColorConverter { IsReverseBool = true };

            Assert.Equal(Colors.SynevanBlue, grid.Convert(true, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Colors.SynevanGrey, list.Convert(true, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Colors.SynevanBlue, list.Convert(false, typeof(Color), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ActivatedCardsShowGreenAndOthersRed()
        {
            var converter = new CardStatusToColorConverter();

            Assert.Equal(Colors.SynevanGreen, converter.Convert(PaymentCardStatus.Activated, typeof(Color), null, CultureInfo.InvariantCulture));
            // Any status other than Activated maps to the error red, including Lost and Inactive
            // here.
            Assert.Equal(Colors.SynevanRedError, converter.Convert(PaymentCardStatus.Lost, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Colors.SynevanRedError, converter.Convert(PaymentCardStatus.Inactive, typeof(Color), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void CardNumberShowsOnlyTheLastFourDigits()
        {
            // The input is only the last four digits; the converter puts three masked groups and
            // spaces in front of them.
            Assert.Equal("**** **** **** 1234", new CardNumberConverter().Convert("1234", typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
