/*
 * Loads the Default theme into a new Application as the app does. It then checks the styles and
 * font sizes the screens read, that switching themes replaces the old dictionary, the focus-moving
 * behavior on card number entries, and the receipt converter. The constructor sets up the
 * platform, creates an Application, which becomes Application.Current, and applies the theme, so
 * every test reads Application.Current.Resources. Keys pairs each style key with the element type
 * that uses it. The style test applies every style to a fresh element of that type and checks each
 * setter's value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Controls;
using EvroRa.Controls.Extended;
using EvroRa.Converters;
using EvroRa.DTO;
using EvroRa.Enums;
using EvroRa.Resources;
using EvroRa.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// The Default theme as App loads it, the XAML that reads it, and the behavior and converter
    /// that need Xamarin.Forms running.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class ThemeTests
    {
        /// <summary>
        /// Every style key the screens look up in the app resources, with the type of element that
        /// uses it. The FontSize keys are the properties of FontSizes.
        /// </summary>
        static readonly Dictionary<string, Type> Keys = new Dictionary<string, Type>
        {
            ["BlueButton"] = typeof(Button),
            ["BlueOutlineButton"] = typeof(Button),
            ["BoldBlueButton"] = typeof(Button),
            ["PrimaryButton"] = typeof(Button),
            ["SecondaryButton"] = typeof(Button),
            ["SecondaryButtonSmall"] = typeof(Button),
            ["TertiaryButton"] = typeof(Button),
            ["ContentBodyHeaderLight"] = typeof(Label),
            ["ContentBodyMediumLight"] = typeof(Label),
            ["ContentBodySmall"] = typeof(Label),
            ["ContentBodySmallLight"] = typeof(Label),
            ["ContentBodySmallLightGray"] = typeof(Label),
            ["ContentHeadingMediumBold"] = typeof(Label),
            ["ContentHeadingSmallBold"] = typeof(Label),
            ["FilterActive"] = typeof(Label),
            ["FilterInActive"] = typeof(Label),
            ["PrimarySectionHeaderMediumBold"] = typeof(Label),
            ["ReceiptListTitleLabel"] = typeof(Label),
            ["ReceiptSubTitleLabel"] = typeof(Label),
            ["ReceiptTitleLabel"] = typeof(Label),
            ["SynevanEmptyContainerLabel"] = typeof(Label),
            ["SynevanHomeLabel"] = typeof(Label),
            ["TitleLabel"] = typeof(Label),
            ["WhatsNextLabel"] = typeof(Label),
            ["WhatsNextLabelBold"] = typeof(Label),
            ["SynevanEntry"] = typeof(Entry),
            ["SynevanEntryIcon"] = typeof(SvgView),
            ["StandardInputStyle"] = typeof(ContentView),
            ["GenericPopupContentView"] = typeof(ContentView),
            ["GenericPopupFrame"] = typeof(Frame),
            ["SeparatorLineHorizontal"] = typeof(BoxView),
        };

        public ThemeTests()
        {
            TestPlatform.Init();
            new Application();
            // Each test starts from a freshly loaded Default theme.
            ThemeManager.ChangeTheme("Default");
        }

        [Fact]
        public void EveryStyleKeyIsAStyleForTheElementThatUsesIt()
        {
            foreach (var key in Keys)
            {
                // A missing key fails with the key itself as the message.
                Assert.True(Application.Current.Resources.TryGetValue(key.Key, out var value), key.Key);
                var style = Assert.IsType<Style>(value);
                // TargetType must be the element type or a base of it: a style for VisualElement
                // passes on Button, one for Label fails on Entry.
                Assert.True(style.TargetType.IsAssignableFrom(key.Value), $"{key.Key} targets {style.TargetType.Name}, used on {key.Value.Name}");

                // Applying it gives the element every value it names (font sizes as numbers).
                var element = (VisualElement)Activator.CreateInstance(key.Value);
                element.Style = style;
                // Every type in Keys needs a parameterless constructor and must be a
                // VisualElement, as the cast and Style assignment above require.
                foreach (var setter in style.Setters)
                {
                    // PointFontSize values are compared as the double they convert to,
                    // FontSizeLarge1 giving 16.0. Other values are compared as they stand.
                    var expected = setter.Value is PointFontSize size ? (double)size : setter.Value;
                    // The static Equals handles null and boxed values, such as colors and
                    // thicknesses.
                    Assert.True(Equals(expected, element.GetValue(setter.Property)), $"{key.Key}.{setter.Property.PropertyName}");
                }
            }

            // This margin resource is a plain Thickness, not a style, so it is checked apart from
            // Keys.
            Assert.IsType<Thickness>(Application.Current.Resources["sideMarginThickness"]);
        }

        [Fact]
        public void FontSizesReadAsNumbersInCodeAndInXaml()
        {
            // Every key FontSizes reads is there and is a PointFontSize.
            foreach (var property in typeof(FontSizes).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Assert.True((PointFontSize)property.GetValue(null) > 0, property.Name);

            // Converted in code, the size is the plain number 16.
            Assert.Equal(16.0, (double)FontSizes.FontSizeLarge1);

            // Both ways the pages write them: FontSize="{DynamicResource ...}" and
            // FontSize="{StaticResource ...}".
            var layout = new StackLayout().LoadFromXaml(
                "<StackLayout xmlns=\"http://xamarin.com/schemas/2014/forms\">" +
                "<Label FontSize=\"{DynamicResource FontSizeMedium1}\" />" +
                "<Label FontSize=\"{StaticResource FontSizeLarge2}\" />" +
                "</StackLayout>");
            // Setting the page on MainPage joins the layout to the application's element tree, so
            // the DynamicResource can be looked up through its parents.
            Application.Current.MainPage = new ContentPage { Content = layout };

            // Both lookups give numbers: FontSizeMedium1 is 14 and FontSizeLarge2 is 18.
            Assert.Equal(14, ((Label)layout.Children[0]).FontSize);
            Assert.Equal(18, ((Label)layout.Children[1]).FontSize);
        }

        [Fact]
        public void ChangingThemeReplacesThePreviousOne()
        {
            ThemeManager.ChangeTheme("Default");

            // A single merged dictionary after a second load means the previous theme was removed,
            // not stacked.
            Assert.Single(Application.Current.Resources.MergedDictionaries);
            // A theme name that does not exist throws instead of leaving the current theme.
            Assert.Throws<ArgumentException>(() => ThemeManager.ChangeTheme("NoSuchTheme"));
        }

        [Fact]
        public void CompletingACardNumberFieldMovesFocusToTheNextOne()
        {
            // Attached as in CardValidationPage: the target is named further down.
            var layout = new StackLayout().LoadFromXaml(
                "<StackLayout xmlns=\"http://xamarin.com/schemas/2014/forms\"" +
                " xmlns:x=\"http://schemas.microsoft.com/winfx/2009/xaml\"" +
                " xmlns:behaviors=\"clr-namespace:EvroRa.Behaviors;assembly=EvroRa\">" +
                "<Entry x:Name=\"cardNumber1\"><Entry.Behaviors>" +
                "<behaviors:SetFocusOnEntryCompletedBehavior TargetElement=\"{x:Reference cardNumber2}\" />" +
                "</Entry.Behaviors></Entry>" +
                "<Entry x:Name=\"cardNumber2\" />" +
                "</StackLayout>");
            // No renderer runs here, so focus is observed through FocusChangeRequested, which a
            // Focus call on the element raises with Focus true.
            var first = (Entry)layout.Children[0];
            var second = (Entry)layout.Children[1];
            var focusRequested = false;
            second.FocusChangeRequested += (sender, e) => focusRequested = e.Focus;

            // Raises Completed on the first entry, as finishing the edit would.
            first.SendCompleted();

            Assert.True(focusRequested);
        }

        [Fact]
        public void ImageReceiptsShowTheirPictureAndDocumentsTheDocumentsIcon()
        {
            // The converter receives the whole ReceiptDataDto and chooses the image source by its
            // FileType.
            var converter = new FileTypeToImageConverter();
            var image = new ReceiptDataDto { FileType = FileType.Image, FileSource = "http://127.0.0.1/portal/receipt?id=7" };
            var document = new ReceiptDataDto { FileType = FileType.Document, FileSource = "http://127.0.0.1/portal/receipt?id=8" };

            // An image becomes a UriImageSource of its FileSource; a document becomes a
            // FileImageSource for the receipt folder icon, ignoring its FileSource.
            var picture = Assert.IsType<UriImageSource>(converter.Convert(image, typeof(ImageSource), null, CultureInfo.InvariantCulture));
            var icon = Assert.IsType<FileImageSource>(converter.Convert(document, typeof(ImageSource), null, CultureInfo.InvariantCulture));

            Assert.Equal(image.FileSource, picture.Uri.ToString());
            Assert.Equal(SVGPath.MyreceiptFolder, icon.File);
        }
    }
}
