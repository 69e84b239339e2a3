/*
 * Wraps a search text box that filters an autocomplete list as the user types and shows the
 * matches in an attached InputAssistView. Each text change queues a thread-pool filter, and a
 * shared counter lets only the last pending one publish its results on the dispatcher thread.
 * Choosing a suggestion writes its name into the box and stops filtering until an assist view is
 * attached or removed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;

namespace SelreNo.View
{
    public partial class InputView : UserControl
    {
        private bool m_bTextFieldHasFocus = false;
        /// <summary>
        /// Cleared by UserSelectedItem so that writing a chosen name into the box does not start
        /// another filter run.
        /// </summary>
        private bool m_bNeedUpdateAssitView = true;
        private string m_strInput = "";
        private InputAssistView m_inputAssistView = null;
        ICollection<InputAssistItem> m_itemsAutoComplete = null;
        private InputAssistItem m_selectedAssistItem = null;
        private bool m_bLocationInput = false;

        // Thread Sync.
        private object m_threadLock = new object();
        /// <summary>
        /// Number of queued autocomplete work items that have not finished yet, guarded by
        /// m_threadLock.
        /// </summary>
        private int m_ThreadCounter = 0;

        public InputView()
        {
            InitializeComponent();
        }

        public void setFocus()
        {
            inputText.Focus();
        }

        public bool hasFocus()
        {
            return m_bTextFieldHasFocus;
        }

        public void setLocationInputFlag(bool bLocationInput)
        {
            m_bLocationInput = bLocationInput;
        }

        public void setInputAssistView(InputAssistView inAssist, ICollection<InputAssistItem> itemsHistory, ICollection<InputAssistItem> itemsAutoComplete)
        {
            m_inputAssistView = inAssist;
            m_itemsAutoComplete = itemsAutoComplete;
            // The history list is shown first; the autocomplete collection is used only once text
            // is typed.
            m_inputAssistView.setItemsSource(itemsHistory);
            m_bNeedUpdateAssitView = true;
        }

        public void removeInputAssistView()
        {
            m_inputAssistView = null;
            m_itemsAutoComplete = null;
            m_bNeedUpdateAssitView = true;
        }
        public void UserSelectedItem(InputAssistItem iis)
        {
            this.IsEnabled = true;
            inputText.Text = iis.Name;
            m_bNeedUpdateAssitView = false;
            m_selectedAssistItem = iis;
        }
        #region Event Handlers
        private void OnInputFieldGotFocus(object sender, RoutedEventArgs e)
        {
            m_bTextFieldHasFocus = true;
        }

        private void OnInputFieldLostFocus(object sender, RoutedEventArgs e)
        {
            m_bTextFieldHasFocus = false;
        }

        private void OnInputFieldChanged(object sender, TextChangedEventArgs e)
        {
            // get the input value...
            string strValue = inputText.Text.Trim();
            // Comparing trimmed text means edits that only add or remove surrounding spaces do
            // nothing further.
            if (m_strInput.Equals(strValue))
            {
                return;
            }

            var bindingExpression = inputText.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                // Pushes the text to the bound source at once rather than waiting for the box to
                // lose focus.
                bindingExpression.UpdateSource();
            }

            // update my member copy...
            m_strInput = strValue;
            // The clear button shows only while the trimmed input is non-empty.
            clear.Visibility = m_strInput.Length > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            if (m_bNeedUpdateAssitView)
                _updateAssistView();
        }

        private void _updateAssistView()
        {
            if (m_itemsAutoComplete != null)
            {
                if (m_inputAssistView != null)
                {
                        // Empty input queues no filter, so the list keeps what it last showed.
                        if (m_strInput.Length > 0)
                        {
                            int nThreadCount = 0;

                            lock (m_threadLock)
                            {
                                // The counter rises before the work item is queued, so an earlier
                                // callback that finishes now sees this one as still pending.
                                ++m_ThreadCounter;
                            }

                            ThreadPool.QueueUserWorkItem(ThreadPool_AutoComplete_CB, nThreadCount);
                        }
                }
            }
        }

        #endregion

        private void OnClearButtonClicked(object sender, RoutedEventArgs e)
        {
            inputText.Text = "";
            inputText.Focus();
        }

        private void ThreadPool_AutoComplete_CB(object threadContext)
        {
            int nThreads;
            int nIndex = (int)threadContext;

            // Keeps names starting with the typed text, ignoring case, e.g. "piz" keeps "Pizza
            // Place"; on a location input "Current Location" is always kept. LINQ defers this
            // query, so it runs when the list box enumerates it after it is handed over on the
            // dispatcher thread.
            var itemsSrc = from item in m_itemsAutoComplete
                        where item.Name.StartsWith(inputText.Text.Trim(), StringComparison.CurrentCultureIgnoreCase)
                                || (m_bLocationInput && item.Name.Equals("Current Location"))
                        select item;

            // if more than one thread, don't update.
            lock (m_threadLock)
            {
                --m_ThreadCounter;
                nThreads = m_ThreadCounter;
            }

            // Example: typing "c" then "co" quickly queues two items and the counter reaches 2;
            // the first to finish drops it to 1 and publishes nothing, the second drops it to 0
            // and updates the list.
            if (nThreads <= 0)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_inputAssistView.setItemsSource(itemsSrc);
                });
            }
        }
    }
}
