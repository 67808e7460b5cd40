/*
 * Shows a horizontal strip of tappable labels, one per Filter in ItemList, and tracks which one is
 * selected. Setting ItemList makes OnPropertyChanged rebuild the labels. Tapping a label does four
 * things: every tracked label is restyled as inactive, the tapped one is marked active, its Filter
 * is looked up by display name and stored in SelectedItem, and that Filter is passed to
 * SelectedItemCommand. Both styles come from the application resources "FilterActive" and
 * "FilterInActive".
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EvroRa.Common;
using EvroRa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvroRa.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalFilterControl : ScrollView
    {
        /// <summary>
        /// Labels created by CreateFilterButtons, kept so ResetColor can restyle all of them on
        /// each tap.
        /// </summary>
        List<Label> _filterList;
       
        public static readonly BindableProperty ItemListProperty = BindableProperty.Create(nameof(ItemList), typeof(List<Filter>), typeof(HorizontalFilterControl));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(Filter), typeof(HorizontalFilterControl));
        public static readonly BindableProperty SelectedItemCommandProperty = BindableProperty.Create(nameof(SelectedItemCommand), typeof(RelayCommand<Filter>), typeof(HorizontalFilterControl));

        public RelayCommand<Filter> SelectedItemCommand
        {
            get => (RelayCommand<Filter>)GetValue(SelectedItemCommandProperty);
            set => SetValue(SelectedItemCommandProperty, value);
        }

        public List<Filter> ItemList
        {
            get => (List<Filter>)GetValue(ItemListProperty);
            set => SetValue(ItemListProperty, value);
        }

        public Filter SelectedItem
        {
            get => (Filter)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        
        public HorizontalFilterControl()
        {
            InitializeComponent();
            _filterList = new List<Label>();
        }

        /// <summary>
        /// Only a change to ItemList rebuilds the labels; other property changes just go to the
        /// base handler.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = default)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(ItemList))
            {
                CreateFilterButtons();
            }
        }

        private void CreateFilterButtons()
        {
            if (ItemList != null)
            {
                horizontalView.Children.Clear();
                foreach (var item in ItemList)
                {
                    TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
                    gestureRecognizer.Tapped += TapGesture_Tapped;

                    // When nothing is selected yet, the first label gets the active style and the
                    // selection is then set to its item, so later labels in the loop get the
                    // inactive style; if SelectedItem already held a value, every label starts
                    // inactive.
                    Label button = new Label
                    {
                        Padding = 10,
                        Text = item.DisplayName, 
                        Style = SelectedItem == null ? (Style)Application.Current.Resources["FilterActive"] : (Style)Application.Current.Resources["FilterInActive"]
                    };
                    button.GestureRecognizers.Add(gestureRecognizer);

                    horizontalView.Children.Add(button);
                    _filterList.Add(button);

                    if (SelectedItem == null)
                    {
                        SelectedItem = item;
                    }
                }
            }
        }

        void TapGesture_Tapped(object sender, System.EventArgs e)
        {
            ResetColor();

            Label button = sender as Label;
            button.Style = (Style)Application.Current.Resources["FilterActive"];
            // The Filter is found by matching the label text to DisplayName, so with duplicate
            // names the first matching Filter is chosen.
            SelectedItem = ItemList.FirstOrDefault(x => x.DisplayName == button.Text);
            // Runs only when a command is bound.
            SelectedItemCommand?.Execute(SelectedItem);
        }


        private void ResetColor()
        {
            _filterList.ForEach(x => x.Style = (Style)Application.Current.Resources["FilterInActive"]);
        }
    }
}
