using System.Collections.Generic;
using EvroRa.ViewModel;
using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// One radio button per item of ItemsSource, captioned with the item's Name. Exactly the
    /// button whose item Index equals SelectedIndex is checked; checking a button sets
    /// SelectedIndex, which binds two-way, to its item's Index.
    /// </summary>
    public class BindableRadioGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable<RadioGroupModel>), typeof(BindableRadioGroup), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).CreateButtons());

        public IEnumerable<RadioGroupModel> ItemsSource
        {
            get => (IEnumerable<RadioGroupModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(BindableRadioGroup), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).CheckSelected());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private void CreateButtons()
        {
            // Every new ItemsSource rebuilds the whole group; the old buttons go with their
            // handlers.
            Children.Clear();

            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                var button = new RadioButton
                {
                    Content = item.Name,
                    Value = item.Index
                };
                AutomationProperties.SetIsInAccessibleTree(button, true);
                // Only the checking side sets SelectedIndex; unchecking leaves that to the button
                // that became checked.
                button.CheckedChanged += (sender, e) =>
                {
                    if (e.Value)
                    {
                        // Setting the index already held changes nothing, so CheckSelected
                        // checking this button does not loop back here.
                        SelectedIndex = item.Index;
                    }
                };
                Children.Add(button);
            }

            // Applies a SelectedIndex that was set before the items arrived.
            CheckSelected();
        }

        private void CheckSelected()
        {
            foreach (RadioButton button in Children)
            {
                // An index matching no item, such as the default -1, leaves every button
                // unchecked.
                button.IsChecked = (int)button.Value == SelectedIndex;
            }
        }
    }
}
