/*
 * Drives the status bar's progress indicator for whatever page the frame navigates to. Visibility,
 * indeterminate mode, text and progress are kept in fields so they can be set before any page
 * exists. Each navigation builds a new ProgressIndicator from those fields and attaches it to the
 * new page. Once an indicator exists, the Visible, IsIndeterminate and Data setters write straight
 * to it, and showing it also forces the system tray visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using com.prirovel.client.luaj;

namespace dorledex.CustomControls
{
    public partial class ElranexProgressIndicator : CustomBase
    {
        /// <summary>
        /// Identifies the IsIndeterminate dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ElranexProgressIndicator), null);

        #region "ElranexProgressIndicator Unique Properties"

        /// <summary>
        /// Null until the first navigation to a page; after that it is the indicator attached to
        /// the most recent page.
        /// </summary>
        ProgressIndicator progressIndicator = null;
        /// <summary>
        /// The page's own tray visibility captured at navigation, restored when the indicator is
        /// hidden.
        /// </summary>
        bool systemTrayVisibility = false;
        bool progressIndicatorIsIndeterminate = true;
        bool isIndeterminateInitialSet = false;
        string progressIndicatorText = "";
        double progressIndicatorValue = 0;
        /// <summary>
        /// Visibility applied when the indicator is created; it starts true, so the indicator shows
        /// on the first page unless Visible is set false before navigation.
        /// </summary>
        bool visiblePropertyInitialSet = true;
        
        #endregion
       
        #region "ElranexProgressIndicator Custom Properties & Constructor"
        public ElranexProgressIndicator()
        {
            InitializeComponent();

            // The frame is only hooked when running on a device with a root visual; otherwise the
            // indicator is never created and the Visible and Data values are only stored.
            if (!DesignerProperties.IsInDesignTool && Application.Current.RootVisual != null)
            {
                UIElement rootVisual = Application.Current.RootVisual;
                frame = rootVisual as PhoneApplicationFrame;
                frame.Navigated += frame_Navigated;
            }
        }

        PhoneApplicationFrame frame;
        PhoneApplicationPage page;

        /// <summary>
        /// Runs on every navigation, so the stored settings carry over from page to page; content
        /// that is not a PhoneApplicationPage leaves page null and keeps the old indicator.
        /// </summary>
        void frame_Navigated(object sender, NavigationEventArgs e)
        {
            page = e.Content as PhoneApplicationPage;

            if (page != null)
            {
                systemTrayVisibility = (bool)page.GetValue(SystemTray.IsVisibleProperty);
                progressIndicator = SystemTray.ProgressIndicator;
                // Each navigation builds a new indicator from the stored fields rather than
                // reusing the tray's current one.
                progressIndicator = new ProgressIndicator();
                progressIndicator.IsVisible = visiblePropertyInitialSet;
                progressIndicator.IsIndeterminate = progressIndicatorIsIndeterminate;
                progressIndicator.Text = progressIndicatorText;
                progressIndicator.Value = progressIndicatorValue;
                page.SetValue(SystemTray.ProgressIndicatorProperty, progressIndicator);

            }
        }
       
        /// <summary>
        /// Hides the indicator without detaching it or restoring the tray; the frame's Navigated
        /// handler stays attached.
        /// </summary>
        private void CustomBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (progressIndicator != null)
                progressIndicator.IsVisible = false;
        }
        
        #endregion
        #region "ElranexProgressIndicator Properties"

        public override bool Visible
        {
            get
            {
                return progressIndicator != null ? progressIndicator.IsVisible : visiblePropertyInitialSet;
            }
            set
            {
                // Showing forces the tray on, since the indicator is drawn inside it; hiding
                // restores the tray visibility the page had on navigation.
                if (progressIndicator != null)
                {
                    if (value == true)
                    {
                        progressIndicator.IsVisible = true;
                        SystemTray.IsVisible = true;
                    }
                    else
                    {
                        progressIndicator.IsVisible = false;
                        SystemTray.IsVisible = systemTrayVisibility;
                    }                   


                }
                else
                {
                    // Before any page exists the value is only stored, and it is applied at the
                    // next navigation.
                    visiblePropertyInitialSet = value;
                }
             }

        }
        public bool IsIndeterminate
        {
            get
            {
                
                return (bool)GetValue(IsIndeterminateProperty);
            }
            set
            {
                // The value is also stored so that the indicator built at the next navigation uses
                // it.
                if (progressIndicator != null)
                {
                    progressIndicatorIsIndeterminate = value;
                    progressIndicator.IsIndeterminate = value;
                }
                else
                {
                    progressIndicatorIsIndeterminate = value;
                }   
            }
        }
        #endregion
        #region "ElranexProgressIndicator CustomBase Methods"
        #region "Various properties/Methods"

        private SysUINamedAttributeID[] attributes;
        private int i;
        private int j;

        private IDictionary<string, IElranexTableTemplate> templates;
        override public IDictionary<string, IElranexTableTemplate> Templates
        {
            set
            {
                templates = value;
            }
        }

        private IElranexTableRow[] rows;
        public override IElranexTableRow[] Data
        {
            set
            {
                rows = value;
                // Without templates the rows are stored but nothing is read or applied.
                if (templates == null)
                {
                    return;
                }

                // Throws KeyNotFoundException when there is no "default" template, as does a row
                // naming an unknown template below.
                attributes = templates["default"].columns();
                j = 0;
                // Rows are read in order and a later non-null value replaces an earlier one, so
                // with several rows the last one wins for each column.
                foreach (IElranexTableRow r in rows)
                {
                    String template = r.template();
                    attributes = templates[template].columns();

                    i = 0;
                    foreach (SysUINamedAttributeID a in attributes)
                    {

                        // The casts below need a boxed bool and a boxed double; any other type
                        // throws InvalidCastException.
                        if (a.Name == "Progress_Indicator_IsIndeterminate" && r.valueAt(i) != null)
                        {
                            progressIndicatorIsIndeterminate = (bool)r.valueAt(i);
                        }
                        else if (a.Name == "Progress_Indicator_Text" && r.valueAt(i) != null)
                        {
                            progressIndicatorText = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "Progress_Indicator_Value" && r.valueAt(i) != null)
                        {
                            progressIndicatorValue = (double)r.valueAt(i);
                        }
                        i++;
                    }
                }
                // Applying data always shows the indicator and the tray, whatever Visible was set
                // to; before a page exists, the values wait for the next navigation.
                if (progressIndicator != null)
                {
                    progressIndicator.IsIndeterminate = progressIndicatorIsIndeterminate;
                    progressIndicator.Text = progressIndicatorText;
                    progressIndicator.Value = progressIndicatorValue;
                    progressIndicator.IsVisible = true;
                    SystemTray.IsVisible = true;
                }
                    
            }
        }

        #endregion
        #endregion
    }
}
