/*
 * Provides a list-picker control that shows the labels of its MultiValueItem list and reports
 * which item the user picks. The caller fills Items and sets InitItemValue, then calls Initialize.
 * Initialize rebuilds the picker rows in list order, so picker row i always stands for Items[i],
 * and it selects the row whose Value matches InitItemValue. MultiValueSelectionChanged maps the
 * selected index back to an item, raises SelectionChanged with it and refreshes the info text.
 * HasChanged, StateName and GetChanges compare the current selection with InitItemValue to report
 * edits.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Nokia.StandbySettings.Model;
using System;

namespace Nokia.StandbySettings.Controls
{
    /// <summary>
    /// Event arguments
    /// </summary>
    public class MultiValueEventArgs : EventArgs
    {
        /// <summary>
        /// The selected entry from the control's Items list, passed as the same instance, not a
        /// copy.
        /// </summary>
        public MultiValueItem Item
        {
            get;
            set;
        }

        public MultiValueEventArgs(MultiValueItem item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Enum value listpicker control.
    /// </summary>
    public partial class CustomMultiValueControl : UserControl
    {
        /// <summary>
        /// Event handler for selection change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void SelectionChangedDelegate(object sender, MultiValueEventArgs e);

        /// <summary>
        /// SelectionChanged event
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// False while Initialize clears and refills the picker, so MultiValueSelectionChanged
        /// ignores selection changes caused by that rebuild.
        /// </summary>
        private bool _initDone;

        /// <summary>
        /// Baseline value: Initialize selects the matching item, and HasChanged treats that value
        /// as unchanged.
        /// </summary>
        public int InitItemValue
        {
            get;
            set;
        }

        public string HeaderText
        {
            get 
            {
                return MultiValue.Header.ToString();
            }
            set
            {
                MultiValue.Header = value;
            }
        }

        public string Info
        {
            get
            {
                return InfoText.Text;
            }
            set
            {
                InfoText.Text = value;
            }
        }

        /// <summary>
        /// Row order here must match the picker rows, so any change to this list needs another
        /// Initialize call.
        /// </summary>
        public List<MultiValueItem> Items { get; set; }

        public CustomMultiValueControl()
        {
            _initDone = false;
            InitializeComponent();
            Items = new List<MultiValueItem>();           
        }

        public void Initialize()
        {
            _initDone = false;

            MultiValue.Items.Clear();
            // Stays -1 when no item matches; with duplicate values the last match wins, e.g.
            // values {5,10,5} and InitItemValue 5 give index 2.
            int itemToSelectFirstTime = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Value == InitItemValue)
                {
                    itemToSelectFirstTime = i;
                }
                MultiValue.Items.Add(Items[i].Label);
            }

            // Set before the first SelectIndex, so a selection change raised by that call is
            // handled and forwarded to subscribers.
            _initDone = true;

            Logging.LogInfo("CustomMultiValueControl.Initialize(). Control initialization complete. Name:" + HeaderText);

            if (MultiValue.Items.Count > 0)
            {
                MultiValue.IsEnabled = true;

                if (itemToSelectFirstTime != -1)
                {
                    SelectIndex(itemToSelectFirstTime);
                }
                else
                {
                    // No item matched InitItemValue, so the first row is chosen; since its Value
                    // cannot equal InitItemValue, HasChanged reports true from the start.
                    this.SelectIndex(0);
                    Logging.LogWarning("CustomMultiValueControl.Initialize(). Selected item index is -1, setting 0 instead. Name:" + HeaderText);
                }
                UpdateInfoText();
            }
            else
            {
                // no items, disable control
                Logging.LogInfo("CustomMultiValueControl.Initialize(). No items defined, disabling control. Name:" + HeaderText);
                // An empty list leaves nothing to pick, so the picker is disabled and the info
                // line cleared.
                MultiValue.IsEnabled = false;
                this.InfoText.Text = String.Empty;
            }
        }

        private void SelectIndex(int index)
        {
            MultiValue.SelectedIndex = index;
        }

        /// <summary>
        /// Selects the first item whose Value matches and returns true; returns false and leaves
        /// the selection as it was when none match.
        /// </summary>
        public bool SelectItem(int value)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Value == value)
                {
                    SelectIndex(i);
                    return true;
                }
            }
            return false;
        }

        private void MultiValueSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_initDone)
                return;

            // Ignores notifications where nothing new was selected, such as a cleared selection.
            if (e.AddedItems.Count > 0)
            {
                int index = MultiValue.SelectedIndex;
                // Guards against Items having changed since Initialize, when picker rows and list
                // positions may no longer line up.
                if (index < 0 || index >= Items.Count)
                    return;

                // Copies the delegate so a subscriber removed between the null check and the call
                // cannot cause a null invocation.
                var d = SelectionChanged;
                if (d != null)
                    d(this, new MultiValueEventArgs(Items[index]));

                UpdateInfoText();
            }
        }

        private void UpdateInfoText()
        {
            // Hides the info line when no valid row is selected or the selected item's InfoText is
            // null, empty or whitespace.
            if (MultiValue.SelectedIndex < 0 ||
                MultiValue.SelectedIndex >= Items.Count ||
                String.IsNullOrWhiteSpace(Items[MultiValue.SelectedIndex].InfoText))
            {
                InfoText.Visibility = System.Windows.Visibility.Collapsed;
                InfoText.Text = String.Empty;
            }
            else
            {
                InfoText.Visibility = System.Windows.Visibility.Visible;
                InfoText.Text = Items[MultiValue.SelectedIndex].InfoText;
            }
        }

        /// <summary>
        /// True only when a valid row is selected and its Value differs from InitItemValue; no
        /// selection counts as unchanged.
        /// </summary>
        public bool HasChanged()
        {
            return ((MultiValue.SelectedIndex >= 0) &&
                (MultiValue.SelectedIndex < Items.Count) &&
                (Items[MultiValue.SelectedIndex].Value != InitItemValue));
        }

        /// <summary>
        /// Returns "None" when the selected index is out of range.
        /// </summary>
        public string StateName()
        {
            if ((MultiValue.SelectedIndex >= 0) &&
                (MultiValue.SelectedIndex < Items.Count))
            {
                return Items[MultiValue.SelectedIndex].StateName;
            }
            else
            {
                return "None";
            }
        }

        /// <summary>
        /// Adds at most one entry: {0} becomes the control's Name and {1} its state name, e.g.
        /// "{0}:{1}" with Name "Mode" and state "Off" gives "Mode:Off".
        /// </summary>
        public void GetChanges(string format, List<string> events)
        {
            if (HasChanged())
            {
                events.Add(String.Format(format, Name, StateName()));
            }
        }
    }

    /// <summary>
    /// Item class used in MultiValue databinding.
    /// </summary>
    public class MultiValueItem
    {
        /// <summary>
        /// StateName is what StateName() and GetChanges report, Label is the picker row text,
        /// InfoText the line shown under the picker.
        /// </summary>
        public string StateName
        {
            get;
            set;
        }

        public string Label
        {
            get;
            set;
        }

        public string InfoText
        {
            get;
            set;
        }

        public int Value
        {
            get;
            set;
        }

        public MultiValueItem(string stateName, string label, int value, string infoText)
        {
            StateName = stateName;
            Label = label;
            Value = value;
            InfoText = infoText;
        }
    }
}
