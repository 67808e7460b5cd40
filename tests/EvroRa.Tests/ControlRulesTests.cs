/*
 * Drives single controls directly, with no pages or server behind them. Each test builds one
 * control, binds it to the nested SelectionViewModel where a selection matters, then changes
 * either the control or the view model and asserts that both sides agree. Tap and Descendants walk
 * the logical tree to find a label by its text and fire the nearest TapGestureRecognizer, so the
 * tests run the same handlers a touch would. Tests in the TestPlatform collection do not run in
 * parallel with one another.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EvroRa.Common;
using EvroRa.Controls;
using EvroRa.Controls.Extended;
using EvroRa.Resources;
using EvroRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvroRa.Tests
{
    /// <summary>
    /// Rules of the controls that the jobs rest on: what a tap or a pick selects, and what the
    /// control then shows.
    /// </summary>
    [Collection(nameof(TestPlatform))]
    public class ControlRulesTests
    {
        public ControlRulesTests()
        {
            // xUnit creates a new instance of the class for each test, so Init runs before every
            // test.
            TestPlatform.Init();
        }

        [Fact]
        public void ReimbursementRadioGroupChecksOnlyTheChosenMethod()
        {
            // Starting at 1 shows that the group picks up the bound index when the binding is set,
            // not only when a button changes.
            var viewModel = new SelectionViewModel { SelectedIndex = 1 };
            var group = new BindableRadioGroup
            {
                ItemsSource = new List<RadioGroupModel>
                {
                    new RadioGroupModel { Index = 0, Name = Strings.DirectDeposit },
                    new RadioGroupModel { Index = 1, Name = Strings.Check }
                },
                BindingContext = viewModel
            };
            // ItemsSource and BindingContext are set before the binding, so the initial value 1
            // reaches buttons that already exist. The first assertion expects the second of the
            // two buttons to be checked.
            group.SetBinding(BindableRadioGroup.SelectedIndexProperty, nameof(SelectionViewModel.SelectedIndex));
            // One RadioButton is expected per item, in item order; Cast throws if any child is of
            // another type.
            var buttons = group.Children.Cast<RadioButton>().ToList();

            Assert.Equal(new[] { false, true }, buttons.Select(b => b.IsChecked));

            // Checking button 0 must write index 0 back to the view model and uncheck button 1, as
            // the next two assertions require.
            buttons[0].IsChecked = true;

            Assert.Equal(0, viewModel.SelectedIndex);
            Assert.Equal(new[] { true, false }, buttons.Select(b => b.IsChecked));
        }

        [Fact]
        public void DateOfServiceStaysEmptyUntilADateIsPicked()
        {
            var viewModel = new SelectionViewModel();
            var picker = new NullableDatePicker { PlaceHolder = Strings.DatePlaceholder, BindingContext = viewModel };
            picker.SetBinding(NullableDatePicker.NullableDateProperty, nameof(SelectionViewModel.SelectedDate));

            Assert.Null(viewModel.SelectedDate);
            // The shown text is Date rendered with the picker's Format. While the bound date is
            // null, that rendering must come out as the placeholder itself.
            Assert.Equal(Strings.DatePlaceholder, picker.Date.ToString(picker.Format));

            // Setting Date is how a pick arrives. It must write back to the nullable bound
            // property and switch the display to the short date pattern "d".
            picker.Date = new DateTime(2021, 3, 4);

            Assert.Equal(new DateTime(2021, 3, 4), viewModel.SelectedDate);
            Assert.Equal(new DateTime(2021, 3, 4).ToString("d"), picker.Date.ToString(picker.Format));

            // Clearing the view model must return the picker to the placeholder, so the reset
            // works in both directions.
            viewModel.SelectedDate = null;

            Assert.Equal(Strings.DatePlaceholder, picker.Date.ToString(picker.Format));
        }

        [Fact]
        public void DashboardTabsShowOnlyTheSelectedTabAndATapSelectsAnother()
        {
            var viewModel = new SelectionViewModel();
            var layout = new CustomTabLayout { BindingContext = viewModel };
            layout.SetBinding(CustomTabLayout.SelectedIndexProperty, nameof(SelectionViewModel.SelectedIndex));
            // Tabs are added after the binding, while SelectedIndex is still 0, so the first tab
            // added must be the only visible one.
            foreach (var name in new[] { Strings.HomeNavTitle, Strings.Transactions, Strings.ClaimStatus })
            {
                layout.Tabs.Add(new TabChild { SubText = name, Content = new Label { Text = name + " page" } });
            }

            Assert.Equal(new[] { true, false, false }, layout.Tabs.Select(t => t.IsVisible));

            // Finds the label showing the third tab's name and fires the recognizer on it or on
            // its nearest parent. Index 2 must then reach the view model.
            Tap(layout, Strings.ClaimStatus);

            Assert.Equal(2, viewModel.SelectedIndex);
            Assert.Equal(new[] { false, false, true }, layout.Tabs.Select(t => t.IsVisible));
        }

        [Fact]
        public void ClaimFilterTabSetsTheFilterIndexAndSearchRunsOnlyWhenAllowed()
        {
            var searches = 0;
            // The command only counts its runs, so the test can see whether a search tap reached
            // it.
            var control = new ClaimFilterControl { SearchCommand = new RelayCommand(() => searches++) };

            // The action-required filter is the tab at index 1.
            Tap(control, Strings.ActionRequiredClaimsFilterButtonText);
            Assert.Equal(1, control.SelectedIndex);

            // Single also asserts that the control holds exactly one SvgView, the search icon.
            var search = Descendants(control).OfType<SvgView>().Single();
            Tap(search);
            // With CanRun false, the second tap must not run the command, so the count stays at 1.
            control.SearchCommand.CanRun = false;
            Tap(search);

            Assert.Equal(1, searches);
        }

        [Fact]
        public void ListSaysItsEmptyTextOnlyWhileItHasNoItems()
        {
            var items = new ObservableCollection<string>();
            var list = new ExtendedListView { EmptyText = Strings.ClaimNotFound, ItemsSource = items };

            // The empty text is shown as a Label set as the list's Header. The as-cast with ?.
            // yields null instead of throwing when Header is not a Label.
            Assert.Equal(Strings.ClaimNotFound, (list.Header as Label)?.Text);

            // Adding to the ObservableCollection raises CollectionChanged, which must clear the
            // header without ItemsSource being reassigned.
            items.Add("claim");

            Assert.Null(list.Header);
        }

        /// <summary>
        /// Depth-first pre-order walk over LogicalChildren that leaves out the root. Each child is
        /// yielded before its own descendants, so First and Single in the callers see elements in
        /// tree order.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;

                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Taps the label with the text where a finger would: the nearest tap recognizer on it or
        /// on a parent.
        /// </summary>
        private static void Tap(Element root, string text)
        {
            // Takes the first label in tree order whose text matches exactly; First throws if none
            // does.
            Tap(Descendants(root).OfType<Label>().First(l => l.Text == text));
        }

        private static void Tap(Element element)
        {
            var view = element as View;
            // Climbs Parent links until it reaches a view that carries a TapGestureRecognizer. A
            // label inside a container is therefore tapped through its container's recognizer.
            while (view != null && !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                view = view.Parent as View;
            }

            // Fires the first recognizer as a touch would. The element or one of its ancestors
            // must carry a recognizer for this call to have a target.
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        /// <summary>
        /// Clearing SelectedDate in the date test only reaches the picker if SetProperty notifies
        /// the binding that the value changed.
        /// </summary>
        public class SelectionViewModel : BindableBase
        {
            private int _selectedIndex;
            private DateTime? _selectedDate;

            public int SelectedIndex
            {
                get => _selectedIndex;
                set => SetProperty(ref _selectedIndex, value);
            }

            public DateTime? SelectedDate
            {
                get => _selectedDate;
                set => SetProperty(ref _selectedDate, value);
            }
        }
    }
}
