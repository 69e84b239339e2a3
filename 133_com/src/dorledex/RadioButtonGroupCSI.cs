/*
 * Canvas that presents its RadioButton children as one selectable group. The button list exists
 * only after Loaded, so labels, URLs, a checked handler and a selected index set earlier are held
 * in fields and applied there. User clicks reach ClickHandler with a 1-based position, or
 * OnCheckedEvent for table rows with a 0-based one. recentlySetSelected keeps a selection made in
 * code from being reported as a click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using com.prirovel.client.luaj;

namespace dorledex
{
    /// <summary>
    /// The way the radio button group appears to SysUI is like a composite class.
    /// Using SysUIXMLParser, this object is instantiated by instantiating each of the radio buttons
    /// and inserting them as children onto the canvas.
    /// </summary>
    public class RadioButtonGroupCSI : Canvas
    {
        /// <summary>
        /// Stays null until Loaded runs outside the designer. Most members branch on it to decide
        /// whether to apply a value now or hold it.
        /// </summary>
        private List<RadioButton> mRadioButtons = null;
        /// <summary>
        /// Set just before the SelectedIndex setter checks a button. The next Checked consumer
        /// clears it instead of reporting a click.
        /// </summary>
        private bool recentlySetSelected;

        /// <summary>
        /// The handler, labels and URLs waiting for Loaded. Each one is cleared once it has been
        /// applied.
        /// </summary>
        RoutedEventHandler _handler = null;
        string[] _labels = null;
        string[] _urls = null;
        int mDefaultIndex = 0;

        /// <summary>
        /// Receives the group and the 1-based position of the clicked button.
        /// </summary>
        public delegate void RadioButtonGroupClickHandler(UIElement sender, int index);

        public RadioButtonGroupClickHandler ClickHandler;

        /// <summary>
        /// Changes go through LabelsCallback to the Labels setter, so XAML and bindings get the
        /// same filtering.
        /// </summary>
        public static readonly DependencyProperty LabelsProperty =
        DependencyProperty.Register("Labels", typeof(object[]), typeof(RadioButtonGroupCSI), new PropertyMetadata(LabelsCallback));

        static void LabelsCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            object[] nv = (object[])e.NewValue;
            ((RadioButtonGroupCSI)d).Labels = nv;
        }

        /// <summary>
        /// The getter always returns null; labels are kept only through SetLabels.
        /// </summary>
        public object[] Labels
        {
            get
            {
                return null;
            }
            set
            {
                // First counts the strings to size the array, then copies them in order and drops
                // every other entry: {"A", 5, "B"} becomes {"A", "B"}. value must not be null.
                int count = 0;
                for (int a = 0; a < value.Length; a++)
                {
                    if (value[a] is string)
                    {
                        count++;
                    }
                }

                string[] newValue = new string[count];
                int index = 0;
                for (int a = 0; a < value.Length; a++)
                {
                    if (value[a] is string)
                    {
                        newValue[index] = (string)value[a];
                        index += 1;
                    }
                }
                this.SetLabels(newValue);
            }
        }

        public int DefaultIndex
        {
            get
            {
                return mDefaultIndex;
            }
            set
            {
                mDefaultIndex = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                // Counts from 0, as the setter does, so the first checked button reports 0.
                // Returns -1 when none is checked.
                int index = 0;
                foreach (RadioButton rb in mRadioButtons)
                {
                    if (rb.IsChecked.Value)
                    {
                        return index;
                    }
                    index++;
                }
                return -1;
            }
            set
            {
                // Before Loaded, the index is held in mSetSelected and applied at the end of
                // Loaded.
                if (mRadioButtons == null)
                {
                    mSetSelected = value;
                    return;
                }

                // Out-of-range values, -1 included, are ignored and do not clear the selection.
                if (value > -1 && value < mRadioButtons.Count)
                {
                    // The flag is set only when the button will actually change. An already
                    // checked button raises no Checked event, so setting the flag then would
                    // swallow the next real click.
                    if (mRadioButtons[value].IsChecked != true)
                    {
                        recentlySetSelected = true;

                        mRadioButtons[value].IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Pending selection for Loaded. It is never reset, so every Loaded event applies it again.
        /// </summary>
        int mSetSelected = -1;

        public RadioButtonGroupCSI()
            : base()
        {
            this.Loaded += RadioButtonGroupCSI_Loaded;
        }

        /// <summary>
        /// Set the labels for child pills.
        /// This method should be called after the children pills are created (or after the Loaded event is fired.).
        /// The number of labels must be equal to the number of children, or an exception is thrown.
        /// </summary>
        /// <param name="labels"></param>
        public void SetLabels(string[] labels)
        {
            if (mRadioButtons == null)
            {
                _labels = labels;
                return;
            }
            else
            {
                _labels = null;
            }

            // Once loaded, a count mismatch throws before anything is applied: three buttons with
            // two labels fails.
            if (labels.Length != mRadioButtons.Count)
            {
                throw new Exception("Not the right number of labels per radio button count!");
            }
            for (int a = 0; (a < labels.Length); a++)
            {
                mRadioButtons[a].Content = labels[a];
            }
        }

        public void SetURLs(string[] urls)
        {
            if (mRadioButtons == null)
            {
                _urls = urls;
                return;
            }
            else
            {
                _urls = null;
            }

            if (urls.Length != mRadioButtons.Count)
            {
                throw new Exception("Not the right number of labels per radio button count!");
            }

            // Each URL must parse as an absolute Uri. A bad entry throws after earlier buttons
            // have already received their brush.
            for (int a = 0; (a < urls.Length); a++)
            {
                ImageBrush ib = new ImageBrush();
                ib.ImageSource = new BitmapImage(new Uri(urls[a]));
                this.mRadioButtons[a].Background = ib;
            }
        }

        /// <summary>
        /// After Loaded the handler goes straight onto each button. Before Loaded, only the last
        /// handler passed is kept.
        /// </summary>
        public void SetCheckedHandler(RoutedEventHandler handler)
        {
            if (mRadioButtons != null)
            {
                foreach (RadioButton rb in mRadioButtons)
                {
                    rb.Checked += handler;
                }
            }
            else
            {
                _handler = handler;
            }
        }

        /// <summary>
        /// Compares references to give a 0-based position, or -1 if the button is not in the group
        /// or Loaded has not run.
        /// </summary>
        private int FindIndex(RadioButton rb)
        {
            if (mRadioButtons != null)
            {
                for (int a = 0; a < this.mRadioButtons.Count; a++)
                {
                    if (rb == this.mRadioButtons[a])
                    {
                        return a;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Table-row path. It passes the 0-based index and the group Name to SysUIEventManager
        /// unless the check came from SelectedIndex, in which case it only clears the flag.
        /// </summary>
        public void OnCheckedEvent(UIElement table, RadioButton rb, IElranexTableRow row)
        {
            if (recentlySetSelected == false)
            {
                int index = this.FindIndex(rb);
                SysUIEventManager.radioRowClickHandler(table, row, this.Name, index); //fire off coresponding row radio button selected
            }
            else
            {
                recentlySetSelected = false;
            }
        }

        void RadioButtonGroupCSI_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer only the Name check runs, and no children are gathered.
            if (DesignerProperties.GetIsInDesignMode(Application.Current.RootVisual))
            {
                // We're in the designer
                if (String.IsNullOrEmpty(this.Name))
                {
                    throw new Exception("Need to have a name specified for the RadioButtonGroupCSI!");
                }
            }
            else
            {
                // Loaded can fire more than once. The previous list lets buttons that are already
                // wired skip a second Checked lambda, which would otherwise call ClickHandler
                // twice.
                List<RadioButton> previous = mRadioButtons;
                mRadioButtons = new List<RadioButton>();

                
                // ClickHandler positions start at 1, so the first child reports 1.
                int index = 1;

                foreach(UIElement ue in Children) {
                    // Every child must be a RadioButton, because any other element makes this cast
                    // throw.
                    RadioButton rb = (RadioButton)ue;
                    {

                        mRadioButtons.Add(rb);

                        // The shared GroupName makes the buttons mutually exclusive.
                        rb.GroupName = this.Name;

                        // A copy for the lambda; capturing index itself would give every button
                        // the value left after the loop.
                        int my_index = index;
                        if (previous == null || !previous.Contains(rb)) rb.Checked += (obj_sender, re_e) =>
                        {
                            if (ClickHandler != null)
                            {
                                if (recentlySetSelected == false)
                                {
                                    ClickHandler(this, my_index);
                                }
                                else
                                {
                                    recentlySetSelected = false;
                                }
                            }
                        };
                    }

                    if (_handler != null)
                    {
                        rb.Checked += _handler;
                    }

                    index++;
                }
                _handler = null;

                // Applied once the list exists, so the count checks in SetLabels and SetURLs run
                // here.
                if (_labels != null)
                {
                    this.SetLabels(_labels);
                }
                if (_urls != null)
                {
                    this.SetURLs(_urls);
                }
            }

            // This also runs in design mode, where the list is still null and the index is simply
            // held again.
            if (mSetSelected != -1)
            {
                this.SelectedIndex = mSetSelected;
            }
        }
    }
}
