using System;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces.FTU;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Drive.Pages.FTU
{
    /// <summary>
    ///   Implementation of IMyRouteIntroPage interface. See that interface for API contract documentation.
    /// </summary>
    public partial class MyRouteIntroPage : ApplicationPage, IMyRouteIntroPage
    {
        const double FONT_SIZE_MIN = 16.0;
        const double REDUCED_FONT_SIZE = 1.0;
        const double FIRST_VIEW_MAX_TEXT_HEIGHT = 380.0;  // Desired max text height, measured in landscape mode

        /// <summary>
        ///   Helper method that take an indication of page progress, and moves the UI to the corresponding state
        /// </summary>
        /// <param name="introState">State of the interactive introduction</param>
        /// <param name="wihtoutAnimation">
        /// Indicates animations should be disabled for this transition.
        /// As of this writting, this is useful to eliminate animations when the user is navigating to another
        /// page instead of animating to the very last state of this page.
        /// </param>
        public void GoToState(MyRouteIntroState introState, bool wihtoutAnimation = false)
        {
            string stateName = introState.ToString();

            // The First state has no "_WithoutAnimation" variant, so the suffix is added only for
            // other states; a new state needs a matching "_WithoutAnimation" visual state or
            // GoToState finds nothing.
            if (wihtoutAnimation && introState != MyRouteIntroState.First)
                stateName += "_WithoutAnimation";

            // Transitions stay on even for the "_WithoutAnimation" states; those states use only
            // zero-time key frames, so they still apply instantly.
            VisualStateManager.GoToState(this, stateName, useTransitions: true);
        }

        public string PageTitle
        {
            set
            {
                pageTitle.Text = value;
            }
        }

        /// <summary>
        ///   Event raised to signal the "next" button was tapped
        /// </summary>
        public event RoutedEventHandler NextButtonClick
        {
            add { NextButton.Click += value; }
            remove { NextButton.Click -= value; }
        }

        /// <summary>
        ///   Initializes an instance of the MyRouteIntroPage class.
        /// </summary>
        public MyRouteIntroPage()
        {
            // Both hooks below call the same adjustment; running it twice is harmless because the
            // loop stops once the text fits or the font is at the minimum.
            InitializeComponent();

            // Hook early adujstment evaluation
            FirstViewText.Loaded += FirstViewText_Loaded;

            // Hook late adjustment evaluation (see OnPageLayoutUpdated for details)
            LayoutUpdated += OnPageLayoutUpdated;
        }

        /// <summary>
        ///   This provides a way to adjust the description font size of the intro page as soon as the view is loaded.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        /// <remarks>
        ///   Some attempts were made to use Device.Resolution to adjust the font size. But thos failed to provide consistent
        ///   results in all phones.
        ///
        ///   The decision was made to adjust this manually, providing slightly different sizes for different resolutions and
        ///   also having a fall-back mechanism to make the font smaller if text were to overflow.
        /// </remarks>
        void FirstViewText_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooks first so the adjustment runs only on the first Loaded, not on every later
            // reload of the text block.
            FirstViewText.Loaded -= FirstViewText_Loaded;
            AdjustFirstViewFontSize();
        }

        /// <summary>
        ///   This method provides a way to further refine the basic font adjustment provided
        ///   by FirstViewText_Loaded.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        /// <remarks>
        ///   This was the most reliable place we could find a call to happend _after_ the page is laid out.
        ///
        ///   Using an approach that modifies the font size directly will fail/crash when the page is on a
        ///   _deactivated_ state.
        ///
        ///   There doesn't seem to be any event raised in those conditions. Using this approach ensures
        ///   the page adjustments are performed when the page is in a valid loaded state.
        ///
        ///   Admittedly  this is an expesive adjustment, but it should only happen once.
        /// </remarks>
        void OnPageLayoutUpdated(object sender, EventArgs e)
        {
            // Unhooked immediately because LayoutUpdated fires on every layout pass, and the font
            // change below would otherwise trigger it again.
            LayoutUpdated -= OnPageLayoutUpdated;
            AdjustFirstViewFontSize();
        }

        /// <summary>
        ///   Makes sure the first view contens will fit withing the predefined height (does not refers to the device
        ///   resolution, but rather to the intent to showcase the entirety of the first view, as that is the only view
        ///   indicating the page has more content, and we want that to be visible).
        /// </summary>
        void AdjustFirstViewFontSize()
        {
            // DesiredSize is read first without measuring, so it reflects the last layout pass; if
            // that height is already within the limit the loop never runs.
            double height;

            // Experimental manual font size to try and bring the overall text height into balance
            height = FirstViewText.DesiredSize.Height;

            // Two indicators are required to adjust the text size:
            //   + Its height bey going beyond the threshold defined by FIRST_VIEW_MAX_TEXT_HEIGHT
            //   + The font size has not reached the minimum readable fonts size.
            while (height > FIRST_VIEW_MAX_TEXT_HEIGHT && FirstViewText.FontSize >= FONT_SIZE_MIN)
            {
                // Incrementally adjust the size, 1 pixel crrently
                FirstViewText.FontSize -= REDUCED_FONT_SIZE;

                // Remeasure the font height and repeat if necessary
                FirstViewText.Measure(new Size(FirstViewText.ActualWidth, double.PositiveInfinity));
                // Each pass shrinks the font by 1 and remeasures at the current width with
                // unbounded height, e.g. 24 down to 15 at most: the check allows one step once the
                // size is exactly 16, so it can end one below the minimum.
                height = FirstViewText.DesiredSize.Height;
            }
        }
    }
}
