using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System.Collections.Generic;

namespace Drive.Pages
{
    public partial class CommuteListPage : ApplicationPage, ICommuteListPage
    {
        private List<UIElement> allElements;
        private Button createCommuteButton;
        private TextBlock noCommutesAvailableText;
        private PivotItem editPivotItem;

        /// <summary>
        /// Handlers are attached straight to the created button, so this event can be used only
        /// after the constructor has built it.
        /// </summary>
        public event RoutedEventHandler CreateCommuteButtonClick
        {
            add { createCommuteButton.Click += value; }
            remove { createCommuteButton.Click -= value; }
        }

        public event EventHandler<PivotItem> PivotSelectionChanged;
        public List<PivotItem> PivotItems
        {
            set
            {
                // Modifies the caller's list by putting the edit item first, so the same list
                // should not be assigned twice.
                value.Insert(0, editPivotItem);
                CommutesPivot.ItemsSource = value;
            }
        }

        public CommuteListPage()
        {
            InitializeComponent();
            SetupEditPivotItemAndClearContainer();
            CommutesPivot.SelectionChanged += OnCommutesPivotSelectionChanged;
        }

        /// <summary>
        /// Commute elements come first, followed by the create button and the empty-state text, all
        /// in one list box.
        /// </summary>
        public void SetupAllCommuteItems(List<UIElement> items)
        {
            // add ui elements for commutes
            allElements = new List<UIElement>();
            allElements.AddRange(items);
            // add create button
            allElements.Add(createCommuteButton);
            // add commute not available text
            allElements.Add(noCommutesAvailableText);
            // toggle no commutes available text
            bool anyCommute = items.Count == 0;
            noCommutesAvailableText.Visibility = anyCommute ? Visibility.Visible : Visibility.Collapsed;
            // set item source
            PageElementsListBox.ItemsSource = allElements;
        }

        public void SelectPivot(PivotItem pivotItem)
        {
            CommutesPivot.SelectedItem = pivotItem;
        }

        private void OnCommutesPivotSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var newItem = e.AddedItems.Cast<PivotItem>().FirstOrDefault();

            if (PivotSelectionChanged != null && newItem != null)
            {
                PivotSelectionChanged(this, newItem);
            }
        }

        /// <summary>
        /// The edit item is taken from the XAML before the Pivot is cleared, so it can be
        /// re-inserted through PivotItems.
        /// </summary>
        private void SetupEditPivotItemAndClearContainer()
        {
            // init objects that may be used when pivot items are element of list box
            CreateNonCommuteItemList();
            // move edit pivot item and clear pivot control element
            editPivotItem = EditPivotItem;
            // The Pivot is cleared because its items are replaced wholesale by ItemsSource.
            CommutesPivot.Items.Clear();
        }

        // create all items that are no commute pivot items, but to get in the page
        // flow as list box items
        private void CreateNonCommuteItemList()
        {
            // create all dynamic cretaed items that are no commute pivot elements,
            // post them as element of the page flow
            createCommuteButton = new Button()
            {
                Height = 104,
                Margin = new Thickness(0, 42, 0, 24),
                Style = AppResources.Get<Style>("Win8DarkButtonStyle"),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                Content = StringResources.WP_Drive_MyCommute_button_1
            };

            noCommutesAvailableText = new TextBlock()
            {
                Margin = new Thickness(12, 0, 12, 0),
                VerticalAlignment = VerticalAlignment.Top,
                Visibility = Visibility.Visible,
                TextWrapping = TextWrapping.Wrap,
                Text = StringResources.WP_Drive_Recent_None
            };
        }
    }
}
