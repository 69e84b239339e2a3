/*
 * Lists history, autocomplete or location suggestions under an input box and hands a tapped
 * suggestion back to the owning InputView. The owner connects itself through setInputView; until
 * then, selections change nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SelreNo.View
{
    public partial class InputAssistView : UserControl
    {
        private InputView m_inputView = null;
        private bool _highlightFirstItem = true;
        /// <summary>
        /// Exposes the flag given to setInputView as a nullable value; it reads true until
        /// setInputView changes it.
        /// </summary>
        public bool? HighlightFirstItem { get { return _highlightFirstItem; } }

        public InputAssistView()
        {
            InitializeComponent();
        }

        public void setItemsSource(IEnumerable<InputAssistItem> sis)
        {
            lb.ItemsSource = sis;
        }

        public void setItemsSource(IEnumerable<MultiLocationItem> sis)
        {
            lb.ItemsSource = sis;
        }

        /// <summary>
        /// Stores the owner that receives selections, and whether the first item should be
        /// highlighted.
        /// </summary>
        public void setInputView(InputView iv, bool bHightlightCurrentLocation)
        {
            m_inputView = iv;
            _highlightFirstItem = bHightlightCurrentLocation;
        }

        private void OnLBManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Clearing the selection at gesture start lets the same item be picked again on the
            // next tap.
            lb.SelectedItem = null;
        }

        private void OnLBManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void LBSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            // Index -1 comes from the selection being cleared at gesture start, so nothing was
            // chosen.
            if (lb.SelectedIndex < 0)
                return;

            InputAssistItem iis = (InputAssistItem)lb.SelectedItem;
            // use the selected item.
            if (m_inputView != null)
            {
                m_inputView.UserSelectedItem(iis);
            }
        }

    }
}
