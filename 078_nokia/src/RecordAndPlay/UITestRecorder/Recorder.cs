/*
 * Records a user's input in a Windows Phone app as a sequence of recorded actions for later test
 * generation. These actions are taps, holds, pans, flicks, key presses, application bar clicks and
 * state changes, back presses and XML page snapshots. The constructor hooks routed input handlers
 * on the root frame, a navigation handler, and a 200 ms timer that hooks newly opened popups and
 * refreshes the current page's application bar hooks. A mouse-down stores the press in static
 * fields, which the later mouse-up or manipulation-completed handler reads through
 * WriteEventOnMouseUp to classify the gesture, while _lastCommandName tells each handler which
 * event came before it. AddUserAction either writes each action straight to a file (NoPopup mode)
 * or collects it in memory, where the end-of-test popup menu can save, ignore or delete it before
 * terminating the app.
 */
#define DEBUG
#define TRACE

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using nokia.test.applicationtestlib.Playback;
using nokia.test.applicationtestlib.Enums;
using Microsoft.Phone.Shell;
using Nokia.MobileDevices.Ymtf.Recorder;
using Nokia.MobileDevices.Ymtf.FrameworkElements;
using Nokia.MobileDevices.Ymtf.Serialization;
using Nokia.MobileDevices.Ymtf;
using Nokia.RecordAndPlay.UITestManager.ViewModel;
using nokia.test.applicationtestlib;

namespace Nokia.RecordAndPlay.UITestRecorder
{
    /// <summary>
    /// Recorder catches events which user does in addapplication
    /// (eg clicking). Recorded data allows us to generate
    /// some tests. To check which events are catchible
    /// consult with this class in section "Event Handlers".
    /// </summary>

    public class Recorder
    {
        /// <summary>
        /// Creates Recorder.
        /// </summary>
        /// <param name="rootFrame">
        /// If you have this object in your service then 
        /// you have it by calling GetRootVisual().
        /// </param>
        public Recorder(PhoneApplicationFrame rootFrame, EndTestCase menuTrigger = EndTestCase.NoPopup)
        {
            // Any exception during setup is shown in a message box instead of propagating, and
            // handlers registered before the failure stay registered.
            try
            {
                file = IsolatedStorageFile.GetUserStoreForApplication();
                // When the marker file exists, recording continues only if its whole content is
                // "recorder"; any other content returns before a single handler is hooked. When
                // the file is absent, the mode is forced to AppExit whatever the caller passed.
                if (file.FileExists(FILE_FROM_TEST_FRAMEWORK))
                {
                    string theLineContent = FileUtils.ReadTextFromFile(FILE_FROM_TEST_FRAMEWORK);
                    if (theLineContent != "recorder")
                    {
                        return;
                    }
                }
                else
                {
                    menuTrigger = EndTestCase.AppExit;
                }

                var rootElement = rootFrame;

                // The mode is static and decides how every later action is stored: NoPopup writes
                // each action at once, while any other value collects actions in memory and
                // enables back-key, application bar and end-of-test menu handling.
                _endTextCase = menuTrigger;

                _startDateTime = DateTime.Now;

                // All input handlers except the focus ones are added with handledEventsToo set to
                // true, so input that a control already marked as handled still reaches the
                // recorder.
                AddEventHandlersForRootElement(rootElement);

                // Navigation moves the page-level hooks from the old page to the new one and
                // records the test start on the first navigation.
                rootFrame.Navigated += rootFrame_Navigated;

                Application.Current.UnhandledException += Application_UnhandledException;

                // Open popups are not children of the root frame, so the root handlers do not see
                // their input. Polling every 200 ms hooks each new popup and refreshes the click
                // handlers on the application bar.
                DispatcherTimer appUpdaterTimer = new DispatcherTimer();
                appUpdaterTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                appUpdaterTimer.Tick += AppUpdaterTimer_Tick;
                appUpdaterTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("constructor");
                ShowErrrorToUser(ex);
            }
        }

        /// <summary>
        /// Attaches every input handler the recorder uses to one element, either the root frame or
        /// a popup's child. The focus handlers use plain event subscription and therefore do not
        /// receive events that are already marked as handled.
        /// </summary>
        private void AddEventHandlersForRootElement(UIElement element)
        {
            element.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(KeyDownEvent), true);
            element.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(KeyUpEvent), true);

            element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftButtonDownEvent), true);
            element.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(MouseLeftButtonUpEvent), true);
            element.GotFocus += new RoutedEventHandler(element_GotFocus);
            element.LostFocus += new RoutedEventHandler(element_LostFocus);
            element.AddHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(element_ManipulationStarted), true);
            element.AddHandler(UIElement.ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(element_ManipulationCompleted), true);
            element.AddHandler(UIElement.HoldEvent, new EventHandler<GestureEventArgs>(element_Hold), true);
        }

        /// <summary>
        /// Mirrors AddEventHandlersForRootElement and is called when a hooked popup closes.
        /// Removing a freshly created delegate works because delegates to the same method and
        /// target compare equal.
        /// </summary>
        private void ReleaseEventHandlersForRootElement(UIElement element)
        {
            // Disable KeyDown
            element.RemoveHandler(UIElement.KeyDownEvent, new KeyEventHandler(KeyDownEvent));

            // Disable KeyUp
            element.RemoveHandler(UIElement.KeyUpEvent, new KeyEventHandler(KeyUpEvent));

            // Disable MouseLeftButtonDown
            element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftButtonDownEvent));

            // Disable MouseLeftButtonUp
            element.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(MouseLeftButtonUpEvent));

            element.GotFocus -= new RoutedEventHandler(element_GotFocus);
            element.LostFocus -= new RoutedEventHandler(element_LostFocus);

            // Disable ManipulationStarted
            element.RemoveHandler(UIElement.ManipulationStartedEvent, new EventHandler<ManipulationStartedEventArgs>(element_ManipulationStarted));

            // Disable ManipulationEvent
            element.RemoveHandler(UIElement.ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(element_ManipulationCompleted));

            // Disable Hold
            element.RemoveHandler(UIElement.HoldEvent, new EventHandler<GestureEventArgs>(element_Hold));
        }

        /// <summary>
        /// Takes a snapshot of the bar's buttons and menu items and appends it to two histories
        /// capped at HISTORY_OF_APPLICATION_BAR_COUNT (3), dropping the oldest snapshot when the
        /// cap is passed. A null bar changes nothing. For example, after four snapshots the lists
        /// hold snapshots 2, 3 and 4, and GetOlderVerionOfApplicationBarItems returns snapshot 2.
        /// </summary>
        private static void CreateNewHistoryVerionOfApplicationBar(IApplicationBar applicationBar)
        {
            if (applicationBar == null)
            {
                return;
            }

            var copyOfMenuItems = new List<IApplicationBarMenuItem>();
            var copyOfMenuButtons = new List<IApplicationBarMenuItem>();

            foreach (var item in applicationBar.Buttons)
            {
                // Buttons are cast to IApplicationBarMenuItem as well, so click handlers can
                // compare the sender by reference against a single element type.
                copyOfMenuButtons.Add((IApplicationBarMenuItem)item);
            }

            foreach (var item in applicationBar.MenuItems)
            {
                copyOfMenuItems.Add((IApplicationBarMenuItem)item);
            }

            _historyOfApplicationBarMenuItems.AddLast(new LinkedListNode<List<IApplicationBarMenuItem>>(copyOfMenuItems));
            _historyOfApplicationBarMenuButtons.AddLast(new LinkedListNode<List<IApplicationBarMenuItem>>(copyOfMenuButtons));

            // Both histories are appended together and trimmed against the same cap, so their
            // counts stay equal.
            if (_historyOfApplicationBarMenuItems.Count > HISTORY_OF_APPLICATION_BAR_COUNT)
            {
                _historyOfApplicationBarMenuItems.RemoveFirst();
            }
            if (_historyOfApplicationBarMenuButtons.Count > HISTORY_OF_APPLICATION_BAR_COUNT)
            {
                _historyOfApplicationBarMenuButtons.RemoveFirst();
            }
        }

        private void AppUpdaterTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Only in in-app mode. Removing the click handlers before adding them keeps one
                // subscription per item, because this runs every 200 ms. Each tick also pushes a
                // snapshot, so the oldest of the three is roughly two ticks (about 400 ms) old.
                if (IsRecordingUIInsideOfApp())
                {
                    var page = GetPage();
                    if (page != null && page.ApplicationBar != null)
                    {
                        RemoveClickHandlersFromMenuBar(page.ApplicationBar);
                        AddClickHandlersToMenuBar(page.ApplicationBar);
                        CreateNewHistoryVerionOfApplicationBar(page.ApplicationBar);
                    }
                }

                var openedPopups = VisualTreeHelper.GetOpenPopups();
                foreach (var openedPopup in openedPopups)
                {
                    // The recorder's own menu popup is skipped so that taps on it are never
                    // recorded.
                    if (openedPopup == _testCaseMenuPopup)
                    {
                        continue;
                    }

                    if (_knownPopups.Contains(openedPopup))
                    {
                        continue;
                    }

                    // A popup with no child is not added to _knownPopups, so it is checked again
                    // on the next tick and hooked once it has content.
                    if (openedPopup.Child == null)
                    {
                        continue;
                    }

                    // Each popup is hooked once while open, with membership checked by reference.
                    // Closed detaches input handlers and drops the popup from _knownPopups, so a
                    // reopened popup is hooked again.
                    _knownPopups.Add(openedPopup);
                    AddEventHandlersForRootElement(openedPopup.Child);
                    openedPopup.Closed += new EventHandler(openedPopup_Closed);
                }
            }
            catch (Exception ex)
            {
                // The error is caught, so the timer keeps ticking; an error that persists shows
                // again every 200 ms.
                MessageBox.Show("AppUpdaterTimer_Tick");
                ShowErrrorToUser(ex);
            }
        }

        /// <summary>
        /// Shows the exception message and stack trace in a message box; this is the error sink for
        /// every catch block in this class.
        /// </summary>
        private static void ShowErrrorToUser(Exception ex)
        {
            MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
        }

        /// <summary>
        /// Forgets and unhooks a popup when it closes. It is removed from _knownPopups and Closed
        /// is detached before the child check, so even a childless popup is forgotten and gets
        /// hooked again if it reopens.
        /// </summary>
        private void openedPopup_Closed(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;

            if (popup == null)
            {
                return;
            }

            _knownPopups.Remove(popup);
            popup.Closed -= new EventHandler(openedPopup_Closed);

            if (popup.Child == null)
            {
                return;
            }

            ReleaseEventHandlersForRootElement(popup.Child);
        }

        /// <summary>
        /// Captures the time and an XML snapshot of the current page before the menu opens, so the
        /// snapshot shows the page and not the menu. Both are added to the recording only if the
        /// user later picks Save.
        /// </summary>
        private static void FinishTestCase()
        {
            double timeOffset = GetTime();
            _xmlScreenshotBeforeFinishAction = GenerateXmlScreenshot();
            _finishAction = new UserActionTestFinish(timeOffset);
            ShowPopupMenu();
        }

        /// <summary>
        /// The captions are also stored as TextBlock Tag values, and list_SelectionChanged switches
        /// on the Tag, so each caption must match its case label exactly.
        /// </summary>
        private static class RecorderMenu
        {
            internal const string SAVE_TEST_CASE_TEXT = "Save test case";
            internal const string IGNORE_TEST_CASE_TEXT = "Ignore test case";
            internal const string DELETE_ALL_TEST_CASES_TEXT = "Delete all test cases";
            internal const string CANCEL_TEXT = "Cancel";
        }

        /// <summary>
        /// Rebuilds a black full-page menu on each call and places it in the shared
        /// _testCaseMenuPopup. The menu holds a name TextBox and four options. The method hides the
        /// application bar while the menu is open, saving its visibility in _isAppBarVisible, and
        /// then opens the popup. GetPage() is dereferenced, so a page must have been navigated to.
        /// </summary>
        private static void ShowPopupMenu()
        {
            // The menu is shifted down by 5% of the page height; for example, an 800-pixel-tall
            // page gives a 40-pixel offset.
            _testCaseMenuPopup.VerticalOffset = GetPage().RenderSize.Height * 0.05;

            StackPanel menuPanel = new StackPanel();
            menuPanel.Background = new SolidColorBrush(Colors.Black);
            PageOrientation deviceOrientation = RecorderHelper.GetPageOrientationEnum();

            // In portrait the panel takes the page's width and height. In landscape the two are
            // swapped, so an 800×480 landscape page gives a 480×800 panel.
            if (deviceOrientation == PageOrientation.Portrait
                || deviceOrientation == PageOrientation.PortraitDown
                || deviceOrientation == PageOrientation.PortraitUp)
            {
                menuPanel.Width = GetPage().RenderSize.Width;
                menuPanel.Height = GetPage().RenderSize.Height;
            }
            else
            {
                menuPanel.Width = GetPage().RenderSize.Height;
                menuPanel.Height = GetPage().RenderSize.Width;
                menuPanel.Orientation = Orientation.Vertical;
            }

            ListBox list = new ListBox();
            list.FontSize = 40;
            list.SelectionChanged += new SelectionChangedEventHandler(list_SelectionChanged);

            // _txtBox is static and is replaced on each menu opening. It is focused once loaded,
            // and each edit is normalized by _txtBox_TextChanged.
            _txtBox = new TextBox();
            _txtBox.Width = GetPage().RenderSize.Width;
            _txtBox.Loaded += new RoutedEventHandler(txtBox_Loaded);
            _txtBox.TextChanged += _txtBox_TextChanged;
            list.Items.Add(_txtBox);

            list.Items.Add(CreateListOptionItem(RecorderMenu.SAVE_TEST_CASE_TEXT));
            list.Items.Add(CreateListOptionItem(RecorderMenu.IGNORE_TEST_CASE_TEXT));
            list.Items.Add(CreateListOptionItem(RecorderMenu.DELETE_ALL_TEST_CASES_TEXT));
            list.Items.Add(CreateListOptionItem(RecorderMenu.CANCEL_TEXT));

            menuPanel.Children.Add(list);

            var page = GetPage();
            // Lets the menu rotate with the device while it is shown; page_OrientationChanged acts
            // on whatever is the popup's current child.
            page.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(page_OrientationChanged);

            _testCaseMenuPopup.Child = menuPanel;

            if (page.ApplicationBar != null)
            {
                _isAppBarVisible = page.ApplicationBar.IsVisible;
                page.ApplicationBar.IsVisible = false;
            }

            // While the popup is open, page_BackKeyPress closes it and cancels the back navigation
            // instead of recording a back press.
            _testCaseMenuPopup.IsOpen = true;
        }

        /// <summary>
        /// Maps the new orientation to a rotation for the menu: Landscape and LandscapeLeft turn it
        /// 90 degrees, LandscapeRight turns it -90, PortraitDown turns it 180, and every other case
        /// turns it 0. The menu is then resized to the page's current RenderSize.
        /// </summary>
        private static void page_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            var menuPanel = _testCaseMenuPopup.Child as FrameworkElement;
            var page = sender as Page;
            if (menuPanel != null && page != null)
            {
                switch (e.Orientation)
                {
                    case PageOrientation.Landscape:
                        RotateUIElement(menuPanel, 90, page.RenderSize);
                        break;
                    case PageOrientation.LandscapeLeft:
                        RotateUIElement(menuPanel, 90, page.RenderSize);
                        break;
                    case PageOrientation.LandscapeRight:
                        RotateUIElement(menuPanel, -90, page.RenderSize);
                        break;
                    case PageOrientation.None:
                        RotateUIElement(menuPanel, 0, page.RenderSize);
                        break;
                    case PageOrientation.Portrait:
                        RotateUIElement(menuPanel, 0, page.RenderSize);
                        break;
                    case PageOrientation.PortraitDown:
                        RotateUIElement(menuPanel, 180, page.RenderSize);
                        break;
                    case PageOrientation.PortraitUp:
                        RotateUIElement(menuPanel, 0, page.RenderSize);
                        break;
                }
            }
        }

        /// <summary>
        /// Reuses the element's CompositeTransform or installs a new one, then sets the angle and a
        /// fixed rotation centre taken from constants, whatever the element's size. It also sets
        /// the width of the name box and the size of the element to newSize.
        /// </summary>
        private static void RotateUIElement(FrameworkElement elementToRotate, int angle, Size newSize)
        {
            var compositeTransform = elementToRotate.RenderTransform as CompositeTransform;
            if (compositeTransform == null)
            {
                compositeTransform = new CompositeTransform();
                elementToRotate.RenderTransform = compositeTransform;
            }

            const double CENTER = 218;
            compositeTransform.Rotation = angle;
            compositeTransform.CenterX = CENTER;
            compositeTransform.CenterY = 260;

            if (_txtBox != null)
            {
                _txtBox.Width = newSize.Width;
            }
            elementToRotate.Width = newSize.Width;
            elementToRotate.Height = newSize.Height;
        }

        /// <summary>
        /// Normalizes the typed name with StringUtils.NormalizeToMethodName, capped at 70
        /// characters. Text is written back only when it differs, because assigning Text raises
        /// TextChanged again. The caret is then put at the end so typing continues after the
        /// normalized text.
        /// </summary>
        static void _txtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txt = (TextBox)sender;
            const int MAX_LENGTH = 70;
            var newTxt = StringUtils.NormalizeToMethodName(txt.Text, MAX_LENGTH);
            if (txt.Text != newTxt)
            {
                txt.Text = newTxt;
                txt.SelectionStart = newTxt.Length;
            }
        }

        private static void txtBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.Focus();
        }

        /// <summary>
        /// Tag carries the same caption as Text, and list_SelectionChanged dispatches on that Tag.
        /// </summary>
        private static TextBlock CreateListOptionItem(string p)
        {
            TextBlock txt = new TextBlock();
            txt.Text = p;
            txt.Tag = p;
            txt.Margin = new Thickness(20);

            return txt;
        }

        /// <summary>
        /// Appends the collected case to the data file, then terminates the app.
        /// </summary>
        private static void SaveTC()
        {
            WriteTestCaseToFile();
            CloseApp();
        }

        private static void IgnoreTC()
        {
            CloseApp();
        }

        /// <summary>
        /// Deletes the accumulated data file, which discards every earlier saved case, and then
        /// terminates the app without writing the current one.
        /// </summary>
        private static void DeleteAllTC()
        {
            file.DeleteFile(RECORDER_DATA_FILE_NAME);
            CloseApp();
        }

        const string RECORDER_DATA_FILE_NAME = "recorder.data";

        /// <summary>
        /// Serializes _userActionCollector to text with TestCaseHelper.WriteAsText and appends it,
        /// followed by a newline, to recorder.data in UTF-8, so successive saved cases pile up in
        /// one file. Errors are shown rather than thrown.
        /// </summary>
        private static void WriteTestCaseToFile()
        {
            try
            {
                string normalizedTestCaseName;
                // A missing name box or an empty name gives the placeholder "-".
                if (_txtBox == null)
                {
                    normalizedTestCaseName = "-";
                }
                else
                {
                    normalizedTestCaseName = _txtBox.Text == "" ? "-" : _txtBox.Text;
                }

                StringBuilder sb = new StringBuilder();
                TestCaseHelper.WriteAsText(sb, _userActionCollector);

                // FileMode.Append creates the file if it does not exist and otherwise starts
                // writing at its end.
                using (var writer = new StreamWriter(file.OpenFile(RECORDER_DATA_FILE_NAME, FileMode.Append), Encoding.UTF8))
                {
                    writer.Write(sb);
                    writer.WriteLine();
                }
            }
            catch (Exception ex)
            {
                ShowErrrorToUser(ex);
            }
        }

        /// <summary>
        /// Every recorded action passes through here. A test-start action sets
        /// _wasStartUserActionRecorded, so rootFrame_Navigated adds a start only once, and in
        /// in-app mode it also writes a start timestamp through RecordersCommon. Every action is
        /// tagged as TestedApplication. In NoPopup mode each action is written to file at once;
        /// otherwise it is appended to _userActionCollector.
        /// </summary>
        private static void AddUserAction(RecordedItem userActionToAdd)
        {
            if (userActionToAdd is UserActionTestStart)
            {
                _wasStartUserActionRecorded = true;
                if (_endTextCase != EndTestCase.NoPopup)
                {
                    RecordersCommon.CreateTimeStampToFile(userActionToAdd as UserActionTestStart);
                }
            }

            userActionToAdd.ContextType = ContextType.TestedApplication;

            if (_endTextCase == EndTestCase.NoPopup)
            {
                // The lock keeps concurrent callers of this method from interleaving their file
                // writes.
                lock (_addUserActionLock)
                {
                    RecordersCommon.WriteRecordedItemToFile(userActionToAdd);
                }
            }
            else
            {
                _userActionCollector.Add(userActionToAdd);
            }
        }

        /// <summary>
        /// Serializes a PageInfo of the current page with DataContractXmlSerializer and wraps it in
        /// a RecordedXmlScreenshot stamped with the current test time. An error is shown and then
        /// rethrown, so callers still see it.
        /// </summary>
        private static RecordedXmlScreenshot GenerateXmlScreenshot()
        {
            try
            {
                PageInfo pageInfo = new PageInfo(GetPage());
                var dcxs = new DataContractXmlSerializer();
                string clientPage = dcxs.Serialize(pageInfo);
                RecordedXmlScreenshot item = new RecordedXmlScreenshot(GetTime(), clientPage, ContextType.TestedApplication);
                return item;
            }
            catch (Exception ex)
            {
                ShowErrrorToUser(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills a screenshot according to the template's mode and records it. ValidatePageNameOnly
        /// stores just the page name into the template object itself, since xmlScreenshot refers to
        /// the same object. Default replaces it with a freshly generated full snapshot. Any other
        /// mode records the template unchanged.
        /// </summary>
        private static RecordedXmlScreenshot MakeXmlScreenshot(RecordedXmlScreenshot xmlScreenshotTemplate)
        {
            RecordedXmlScreenshot xmlScreenshot = xmlScreenshotTemplate;
            xmlScreenshotTemplate.ContextType = ContextType.TestedApplication;
            switch (xmlScreenshotTemplate.ValidationMode)
            {
                case RecordedXmlScreenshot.XmlScreenshotType.ValidatePageNameOnly:
                    xmlScreenshot.XmlScreenshot = PageInfo.GetPageName(GetPage());
                    break;
                case RecordedXmlScreenshot.XmlScreenshotType.Default:
                    xmlScreenshot = GenerateXmlScreenshot();
                    break;
            }

            AddUserAction(xmlScreenshot);

            return xmlScreenshot;
        }

        /// <summary>
        /// Records a full XML snapshot of the current page and returns it.
        /// </summary>
        private static RecordedXmlScreenshot MakeXmlScreenshot()
        {
            RecordedXmlScreenshot xmlScreenshotTemplate = GenerateXmlScreenshot();

            AddUserAction(xmlScreenshotTemplate);

            return xmlScreenshotTemplate;
        }

        /// <summary>
        /// Application.Terminate ends the app at once, so nothing after this call in the menu
        /// handlers runs on a normal path.
        /// </summary>
        private static void CloseApp()
        {
            Application.Current.Terminate();
        }

        /// <summary>
        /// When the exception message differs from END_APP_EXCEPTION_MESSAGE ("end app"), in-app
        /// mode writes the collected actions before the app goes down; when it matches, the
        /// exception is shown to the user. e.Handled is left unset in both cases.
        /// </summary>
        void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject.Message != END_APP_EXCEPTION_MESSAGE)
            {
                if (_endTextCase != EndTestCase.NoPopup)
                {
                    WriteTestCaseToFile();
                }
            }
            else
            {
                ShowErrrorToUser(e.ExceptionObject);
            }
        }

        /// <summary>
        /// In in-app mode, writes the collected actions when this handler runs.
        /// </summary>
        void Application_Exit(object sender, EventArgs e)
        {
            if (_endTextCase != EndTestCase.NoPopup) WriteTestCaseToFile();
        }

        /// <summary>
        /// Only TextBlock options act, so selecting the name TextBox does nothing. Save adds the
        /// pending snapshot and then the finish action, writes the case and exits. Ignore exits
        /// without writing. Delete all removes the file and exits. Cancel, the default case,
        /// restores the application bar's visibility and closes the menu, leaving the recording
        /// running.
        /// </summary>
        static void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = (ListBox)sender;

            if (list.SelectedValue is TextBlock)
            {
                var txt = (TextBlock)list.SelectedValue;
                var page = GetPage();

                switch ((string)txt.Tag)
                {
                    case RecorderMenu.SAVE_TEST_CASE_TEXT:
                        {
                            // The snapshot goes in before the finish marker, so a saved case ends
                            // with the page state followed by the finish action.
                            if (_xmlScreenshotBeforeFinishAction != null)
                            {
                                AddUserAction(_xmlScreenshotBeforeFinishAction);
                            }
                            if (_finishAction != null)
                            {
                                AddUserAction(_finishAction);
                            }
                            SaveTC();
                            break;
                        }
                    case RecorderMenu.IGNORE_TEST_CASE_TEXT:
                        {
                            IgnoreTC();
                            break;
                        }
                    case RecorderMenu.DELETE_ALL_TEST_CASES_TEXT:
                        {
                            DeleteAllTC();
                            break;
                        }
                    default:
                        {
                            if (page.ApplicationBar != null)
                            {
                                page.ApplicationBar.IsVisible = _isAppBarVisible;
                            }
                            _testCaseMenuPopup.IsOpen = false;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Detaches the page-level handlers from the previous page and attaches them to the new
        /// one. The direct cast requires the navigated content to be a PhoneApplicationPage; other
        /// content raises an exception, which the catch shows.
        /// </summary>
        void rootFrame_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                if (_page != null)
                {
                    _page.Loaded -= new RoutedEventHandler(page_Loaded);
                    if (IsRecordingUIInsideOfApp())
                    {
                        _page.BackKeyPress -= new EventHandler<CancelEventArgs>(page_BackKeyPress);
                        if (_page.ApplicationBar != null)
                        {
                            _page.ApplicationBar.StateChanged -= new EventHandler<ApplicationBarStateChangedEventArgs>(ApplicationBar_StateChanged);
                            RemoveClickHandlersFromMenuBar(_page.ApplicationBar);
                        }
                    }
                }

                _page = (PhoneApplicationPage)e.Content;
                if (_page != null)
                {
                    // Loaded clears _lastCommandName, so a click name left over from the previous
                    // page cannot suppress the first application bar state change on this page.
                    _page.Loaded += new RoutedEventHandler(page_Loaded);
                    if (IsRecordingUIInsideOfApp())
                    {
                        _page.BackKeyPress += new EventHandler<CancelEventArgs>(page_BackKeyPress);
                        if (_page.ApplicationBar != null)
                        {
                            _page.ApplicationBar.StateChanged += new EventHandler<ApplicationBarStateChangedEventArgs>(ApplicationBar_StateChanged);
                            AddClickHandlersToMenuBar(_page.ApplicationBar);
                            CreateNewHistoryVerionOfApplicationBar(_page.ApplicationBar);
                        }
                    }
                }
                // In in-app mode, the first navigation records the test start with the page
                // orientation. AddUserAction sets the flag, so later navigations do not record it
                // again.
                if (!_wasStartUserActionRecorded && _endTextCase != EndTestCase.NoPopup)
                {
                    AddUserAction(new UserActionTestStart(RecorderHelper.GetPageOrientation(_page)));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("rootFrame_Navigated");
                ShowErrrorToUser(ex);
            }
        }

        /// <summary>
        /// True for any mode other than NoPopup, that is, when actions are kept in memory and the
        /// test is ended through the in-app menu.
        /// </summary>
        private static bool IsRecordingUIInsideOfApp()
        {
            return _endTextCase != EndTestCase.NoPopup;
        }

        /// <summary>
        /// There are three outcomes. An open menu is closed, the application bar is restored and
        /// navigation is cancelled. In in-app mode, when there is no back history, leaving the app
        /// is cancelled and the finish menu opens instead. Otherwise a Back hardware press is
        /// recorded and navigation proceeds.
        /// </summary>
        void page_BackKeyPress(object sender, CancelEventArgs e)
        {
            var page = GetPage();

            if (_testCaseMenuPopup.IsOpen)
            {
                if (page.ApplicationBar != null)
                {
                    page.ApplicationBar.IsVisible = _isAppBarVisible;
                }
                _testCaseMenuPopup.IsOpen = false;
                e.Cancel = true;
                return;
            }

            if (IsRecordingUIInsideOfApp())
            {
                if (page.NavigationService.CanGoBack == false)
                {
                    e.Cancel = true;
                    FinishTestCase();
                    return;
                }
            }

            AddUserAction(new UserActionHardwareButtonBase(GetTime(), RecorderHelper.GetPageOrientation(page), RecorderHelper.GetPageName(), HardwareButtons.Back));
        }

        /// <summary>
        /// Because a silly bug in BackKeyPress-event on ApplicationBarStateChange we need handle hack
        /// http://connect.microsoft.com/VisualStudio/feedback/details/593935/windows-phone-backkeypress-event-is-fired-when-clicking-x-to-close-applicationbar-popup
        /// </summary>
        private static void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            // Sometimes also when ApplicationBar is opened or closed by app developer this is called even if It's not user side activity! 
            // Application Developer may have opened the ApplicationBar process by click (below order):
            // 1. ApplicationBarButtonClick then ApplicationBarStateChanged
            // 2. ApplicationBarMenuItemClick then ApplicationBarStateChanged
            // 3. ApplicationBarMenuItemSaveClick then ApplicationBarStateChanged
            if (
                _lastCommandName != "ApplicationBarButtonClick" 
                && _lastCommandName != "ApplicationBarMenuItemClick" 
                && _lastCommandName != "ApplicationBarMenuItemSaveClick"
                )
            {
                // A state change is recorded only when the previous command was not one of the
                // three click names. The bar's click handlers are then re-hooked and a new
                // snapshot is pushed.
                AddUserAction(new UserActionApplicationBarStateChange(e.IsMenuVisible, GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));

                RemoveClickHandlersFromMenuBar(GetPage().ApplicationBar);
                AddClickHandlersToMenuBar(GetPage().ApplicationBar);
                CreateNewHistoryVerionOfApplicationBar(GetPage().ApplicationBar);
            }

            // Set after every state change, so two state changes in a row are both recorded unless
            // a click comes between them.
            _lastCommandName = "ApplicationBarStateChanged";
        }

        /// <summary>
        /// ApplicationBar's menu bar items and buttons haven't properties
        /// where can save information about index, if alters anything is metering.
        /// </summary>
        private static List<IApplicationBarMenuItem> GetOlderVerionOfApplicationBarItems(LinkedList<List<IApplicationBarMenuItem>> list)
        {
            // Index 0 is the oldest snapshot in the history; an empty history gives null.
            const int OLDER_VERSION = 0;
            return list.Count > OLDER_VERSION ? list.ElementAt(OLDER_VERSION) : null;
        }

        /// <summary>
        /// Finds the sender by reference in the oldest button snapshot and records its index; for
        /// example, the third button records index 2. A sender that is not found records nothing.
        /// _lastCommandName is set afterwards so the state change that follows is not recorded.
        /// </summary>
        static void ApplicationBarButton_Click(object sender, EventArgs e)
        {
            var applicationBarButtons = GetOlderVerionOfApplicationBarItems(_historyOfApplicationBarMenuButtons);
            for (int i = 0; i < applicationBarButtons.Count; i++)
            {
                var item = applicationBarButtons[i];
                if (item == sender)
                {
                    AddUserAction(new UserActionApplicationBarButtonClick(i, GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));
                    _lastCommandName = "ApplicationBarButtonClick";
                    return;
                }
            }
        }

        /// <summary>
        /// Works the same way as the button handler, but for menu items, and records a menu-click
        /// action with the item's index in the oldest menu snapshot.
        /// </summary>
        static void ApplicationBarMenu_Click(object sender, EventArgs e)
        {
            var applicationBarMenuItems = GetOlderVerionOfApplicationBarItems(_historyOfApplicationBarMenuItems);
            for (int i = 0; i < applicationBarMenuItems.Count; i++)
            {
                var item = applicationBarMenuItems[i];
                if (item == sender)
                {
                    _lastCommandName = "ApplicationBarMenuItemClick";
                    AddUserAction(new UserActionApplicationBarMenuClick(i, GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));
                    return;
                }
            }
        }

        void page_Loaded(object sender, RoutedEventArgs e)
        {
            _lastCommandName = "";
        }

        /// <summary>
        /// Requires a non-null bar, since both collections are read directly. Callers remove the
        /// handlers first so that repeated hooking leaves one subscription per item.
        /// </summary>
        private static void AddClickHandlersToMenuBar(IApplicationBar applicationBar)
        {
            foreach (IApplicationBarMenuItem button in applicationBar.Buttons)
            {
                button.Click += new EventHandler(ApplicationBarButton_Click);
            }
            foreach (IApplicationBarMenuItem menu in applicationBar.MenuItems)
            {
                menu.Click += new EventHandler(ApplicationBarMenu_Click);
            }
        }

        /// <summary>
        /// Counterpart of AddClickHandlersToMenuBar; a fresh delegate removes the earlier one
        /// because both target the same static method.
        /// </summary>
        private static void RemoveClickHandlersFromMenuBar(IApplicationBar applicationBar)
        {
            foreach (IApplicationBarMenuItem button in applicationBar.Buttons)
            {
                button.Click -= new EventHandler(ApplicationBarButton_Click);
            }
            foreach (IApplicationBarMenuItem menu in applicationBar.MenuItems)
            {
                menu.Click -= new EventHandler(ApplicationBarMenu_Click);
            }
        }

        /// <summary>
        /// The key-down time is read by KeyUpEvent to tell a long Shift press from a short one.
        /// </summary>
        void KeyDownEvent(object sender, KeyEventArgs e)
        {
            _lastKeyDownTimeOffset = GetTime();
        }

        /// <summary>
        /// Escape is ignored. A Shift release more than 100 GetTime units after the last key-down,
        /// or any Shift release while caps lock is on, toggles caps lock; a shorter one toggles
        /// shift. For example, a key-down at 1000 and a Shift release at 1150 gives 150, which
        /// turns caps lock on. Any key other than Shift clears shiftDown. Only the Back key is
        /// recorded here; typed characters are recorded through textControl_TextChanged.
        /// </summary>
        void KeyUpEvent(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                if (e.Key == Key.Shift)
                {
                    Double timeDiff = GetTime() - _lastKeyDownTimeOffset;
                    if (timeDiff > 100 || capsLock)
                    {
                        capsLock = !capsLock;
                    }
                    else
                    {
                        shiftDown = !shiftDown;
                    }
                }

                if (e.Key != Key.Shift)
                {
                    shiftDown = false;
                }

                if (e.Key == Key.Back)
                {
                    string elementName = default(string);
                    TargetBy targetBy = default(TargetBy);
                    int? popupIndex = default(int?);
                    TypeName keypressTypeName = TargetByCalculator.FindUIElementToUse(e.OriginalSource as UIElement, out elementName, out targetBy, out popupIndex);
                    AddUserAction(new UserActionKeyPress(elementName, e.Key.ToString(), e.PlatformKeyCode, GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));
                }

                _lastCommandName = "KeyPressedEvent";
            }
        }

        /// <summary>
        /// Stores the focus time and the focused element. For supported text controls, it
        /// subscribes to text changes through a TextControlWrapper and keeps the current text as
        /// the baseline. If a mouse-down came just before, it also records a tap at the stored
        /// press positions.
        /// </summary>
        void element_GotFocus(object sender, RoutedEventArgs e)
        {
            _lastKeyDownTimeOffset = GetTime();
            _currentFocusedElement = e.OriginalSource as FrameworkElement;

            if (TextControlWrapper.IsSupportedTextControl(_currentFocusedElement as Control))
            {
                TextControlWrapper txt = new TextControlWrapper(_currentFocusedElement as Control);
                txt.TextChanged += new EventHandler(textControl_TextChanged);
                _lastTextOfTextBox = txt.Text;

                if (_lastCommandName == "MouseLeftButtonDownEvent")
                {
                    string elementName;
                    TargetBy targetBy;
                    int? popupIndex;
                    TargetByCalculator.FindUIElementToUse(e.OriginalSource as UIElement, out elementName, out targetBy, out popupIndex);

                    AddUserAction(new UserActionTap(
                            _lastMouseLeftButtonDownAbsoluteGlobalPosition.X,
                            _lastMouseLeftButtonDownAbsoluteGlobalPosition.Y,
                            elementName,
                            _lastMouseLeftButtonDownInternalPosition.X,
                            _lastMouseLeftButtonDownInternalPosition.Y,
                            popupIndex,
                            GetTime(),
                            RecorderHelper.GetPageOrientation(GetPage()),
                            targetBy,
                            RecorderHelper.GetPageName()));
                }
            }
        }
        /// <summary>
        /// When the text grows, the last character of the new text is recorded as a key press with
        /// the code from ConvertCharToInt; for example, "ab" becoming "abc" records 'c'. Shorter or
        /// same-length text records nothing but still becomes the new baseline.
        /// </summary>
        private void textControl_TextChanged(object sender, EventArgs e)
        {
            TextControlWrapper tc = sender as TextControlWrapper;
            string newText = tc.Text;
            if (newText.Length > _lastTextOfTextBox.Length)
            {
                char character = CalculateKeyPressed(newText, newText);
                int charAsChar = ConvertCharToInt(character);
                string elementName;
                TargetBy targetBy;
                int? popupIndex;
                TargetByCalculator.FindUIElementToUse(_currentFocusedElement, out elementName, out targetBy, out popupIndex);

                AddUserAction(new UserActionKeyPress(elementName, character.ToString(), charAsChar, GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));
                _lastCommandName = "KeyPressedEvent";
            }
            _lastTextOfTextBox = newText;
        }

        /// <summary>
        /// In in-app mode, a supported text control loses its text-change subscription and a
        /// keyboard-closed action is recorded. The stored focused element is cleared in every case.
        /// </summary>
        void element_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsRecordingUIInsideOfApp() && 
            TextControlWrapper.IsSupportedTextControl(_currentFocusedElement as Control))
            {
                TextControlWrapper txt = new TextControlWrapper(_currentFocusedElement as Control);
                txt.TextChanged -= new EventHandler(textControl_TextChanged);

                AddUserAction(new UserActionKeyboardClosed(GetTime(), RecorderHelper.GetPageOrientation(GetPage()), RecorderHelper.GetPageName()));
            }
            _currentFocusedElement = null;
        }
        /// <summary>
        /// Returns the final character of newText and needs a non-empty string; its caller only
        /// calls it after the text has grown, which guarantees that.
        /// </summary>
        private static char CalculateKeyPressed(String lastText, string newText)
        {
            var lastChar = newText[newText.Length - 1];
            return lastChar;
        }

        /// <summary>
        /// Lowercases a letter when neither caps lock nor shift is active; the char then widens to
        /// its int code. For example, 'A' gives 97 with both off and 65 with shift on.
        /// </summary>
        private static int ConvertCharToInt(char character)
        {
            var retVal = Char.IsLetter(character) && !(capsLock || shiftDown) ? char.ToLower(character) : character;
            return retVal;
        }

        /// <summary>
        /// Returns the element's top-left corner in root coordinates through TransformToVisual.
        /// </summary>
        private Point GetElementPosition(UIElement element)
        {
            UIElement root = RecorderHelper.GetRootElement();
            return element.TransformToVisual(root).Transform(new Point());
        }
        /// <summary>
        /// Captures the press state that later handlers read. This covers the time, the position
        /// relative to the element holding the handler, the target element and how to find it, the
        /// element's root position, and the point inside the element. WriteEventOnMouseUp,
        /// element_ManipulationCompleted and element_GotFocus all read these fields.
        /// </summary>
        void MouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var positionOnPage = e.GetPosition(sender as UIElement);
                _lastMouseLeftButtonDownTimeOffset = GetTime();
                DeviceOrientationEnum pageOrientation = RecorderHelper.GetPageOrientation(GetPage());
                _lastMouseLeftButtonDownAbsoluteGlobalPosition.X = positionOnPage.X;
                _lastMouseLeftButtonDownAbsoluteGlobalPosition.Y = positionOnPage.Y;
                // ScalePoint passes each coordinate through CutFragments, which returns its
                // argument, so the point keeps its values.
                _lastMouseLeftButtonDownAbsoluteGlobalPosition = ScalePoint(_lastMouseLeftButtonDownAbsoluteGlobalPosition);
                string elementName = string.Empty;
                TargetBy targetBy;
                int? popupIndex = default(int?);

                TypeName typeName = TargetByCalculator.FindUIElementToUse(e.OriginalSource as UIElement, out elementName, out targetBy, out popupIndex);

                _lastMouseLeftButtonDowndPopupIndex = popupIndex;
                _lastMouseLeftButtonDownTargetBy = targetBy;

                _lastMouseLeftButtonDownElement = typeName.ElementObject;
                // The element's position at press time is kept so that
                // element_ManipulationCompleted can correct for the element moving during the
                // gesture.
                _lastUsedElementPosition = GetElementPosition(typeName.ElementObject);
                Point internalPosition = RecorderHelper.GetInternalPositionOfPointInElement(positionOnPage, typeName.ElementObject);
                _lastMouseLeftButtonDownInternalPosition = internalPosition;
                _lastMouseLeftButtonDownInternalPosition = ScalePoint(_lastMouseLeftButtonDownInternalPosition);
                _lastUsedElement = typeName.ElementObject;
                _lastMouseLeftButtonDownElementName = elementName;
                _lastCommandName = "MouseLeftButtonDownEvent";

            }
            catch (Exception ex)
            {
                MessageBox.Show("MouseLeftButtonUpEvent");
                ShowErrrorToUser(ex);
                ShowParentPathInMessageBox(e.OriginalSource as UIElement);
            }
        }

        /// <summary>
        /// Builds one message listing the number of open popups and the type of each element from
        /// the given one up to the root, separated by semicolons and ending with "null" when the
        /// parent chain runs out.
        /// </summary>
        private static void ShowParentPathInMessageBox(UIElement element)
        {
            int popups = VisualTreeHelper.GetOpenPopups().Count();
            var str = "Popups : " + popups.ToString() + ";;;;;" + element.GetType().ToString();
            UIElement old = element;
            UIElement newElement = element;
            while (true)
            {
                newElement = VisualTreeHelper.GetParent(newElement) as UIElement;
                if (newElement == null)
                {
                    str += ";;;;;; null";
                    break;
                }
                else
                {
                    str += ";;;;;; " + newElement.GetType().ToString();
                    old = newElement;
                }
            }
            MessageBox.Show(str);
        }

        /// <summary>
        /// If a manipulation-completed event already recorded this gesture, nothing is written.
        /// Otherwise the stored press data is used with no manipulation arguments, so this path can
        /// only produce a pan, hold or tap, never a flick.
        /// </summary>
        void MouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_lastCommandName != "ManipulationCompletedEvent")
                {
                    WriteEventOnMouseUp(
                        _lastMouseLeftButtonDownElement as UIElement,
                        _lastMouseLeftButtonDownAbsoluteGlobalPosition,
                        _lastMouseLeftButtonDownInternalPosition,
                        null);
                }

                _lastCommandName = "MouseLeftButtonUpEvent";
            }
            catch (Exception ex)
            {
                MessageBox.Show("MouseLeftButtonUpEvent");
                ShowErrrorToUser(ex);
                ShowParentPathInMessageBox(sender as UIElement);
            }
        }

        /// <summary>
        /// Marks the gesture as a hold, which WriteEventOnMouseUp reads to record a hold instead of
        /// a tap.
        /// </summary>
        void element_Hold(object sender, GestureEventArgs e)
        {
            _lastCommandName = "HoldEvent";
        }

        void element_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            
        }

        /// <summary>
        /// A multi-touch gesture only sets the marker and returns, which also stops the following
        /// mouse-up from recording. Otherwise the target is found, the manipulation origin is
        /// converted from container to root coordinates, and the point inside the target is
        /// computed.
        /// </summary>
        void element_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            try
            {
                if (IsMultiTouch(e.TotalManipulation))
                {
                    _lastCommandName = "ManipulationCompletedEvent";
                    return;
                }
                string elementName;
                TargetBy targetBy;
                int? popupIndex;
                TypeName finishTypeName = TargetByCalculator.FindUIElementToUse(e.OriginalSource as UIElement, out elementName, out targetBy, out popupIndex);

                var positionOnPage = e.ManipulationOrigin;
                var root = RecorderHelper.GetRootElement();
                var point = e.ManipulationContainer
                   .TransformToVisual(root)
                   .Transform(
                       new Point(positionOnPage.X, positionOnPage.Y)
                   );
                Point internalPosition = RecorderHelper.GetInternalPositionOfPointInElement(point, finishTypeName.ElementObject);

                // When the release lands on the element that was pressed, the point is shifted by
                // how far that element moved since the press. For example, a top-left moving from
                // (0, 100) to (0, 40) subtracts 60 from the internal Y.
                if (_lastUsedElement == finishTypeName.ElementObject)
                {
                    Point newPosition = GetElementPosition(finishTypeName.ElementObject);

                    internalPosition.X += (newPosition.X - _lastUsedElementPosition.X);
                    internalPosition.Y += (newPosition.Y - _lastUsedElementPosition.Y);
                }

                internalPosition = ScalePoint(internalPosition);

                WriteEventOnMouseUp(
                        finishTypeName.ElementObject,
                        point,
                        internalPosition,
                        e);
                
                // If the mouse-up arrives after this handler, it sees this marker and records
                // nothing.
                _lastCommandName = "ManipulationCompletedEvent";
            }
            catch (Exception ex)
            {
                MessageBox.Show("element_ManipulationCompleted");
                ShowErrrorToUser(ex);
                ShowParentPathInMessageBox(e.ManipulationContainer);
            }
        }
        /// <summary>
        /// Classifies the finished gesture. A flick needs manipulation arguments with a nonzero
        /// final velocity and differing press and release points, and it is checked first. A pan
        /// needs a press-to-release distance over 40 pixels. If neither applies, the gesture
        /// becomes a hold when the last command was HoldEvent and a tap otherwise.
        /// </summary>
        private void WriteEventOnMouseUp(
                        UIElement eventOnMouseUpObject, 
                        Point absoluteGlobalPosition, 
                        Point internalPosition,
                        ManipulationCompletedEventArgs manipulationCompletedEvents)
        {
            try
            {
                var pageOrientation = RecorderHelper.GetPageOrientation(GetPage());
                string pageName = RecorderHelper.GetPageName();
                absoluteGlobalPosition = ScalePoint(absoluteGlobalPosition);

                // The duration is measured from the stored press time and is recorded for pans and
                // holds.
                var timeDuration = GetTime() - _lastMouseLeftButtonDownTimeOffset;
                string elementName = string.Empty;
                bool isPan = IsPan(_lastMouseLeftButtonDownAbsoluteGlobalPosition, absoluteGlobalPosition, timeDuration);
                TargetBy targetBy = _lastMouseLeftButtonDownTargetBy;
                var popupIndex = default(int?);
                if (isPan)
                {
                    var typename = TargetByCalculator.FindUIElementToUse(eventOnMouseUpObject, out elementName, out targetBy, out popupIndex);

                    // A press that was targeted by coordinates keeps coordinate targeting even
                    // when the release element resolves another way.
                    if (_lastMouseLeftButtonDownTargetBy == TargetBy.Coordinates)
                    {
                        targetBy = _lastMouseLeftButtonDownTargetBy;
                    }
                }
                var pixels = GetDistance(_lastMouseLeftButtonDownAbsoluteGlobalPosition, absoluteGlobalPosition);

                if (IsFlick(manipulationCompletedEvents)
                    && !_lastMouseLeftButtonDownAbsoluteGlobalPosition.Equals(absoluteGlobalPosition))
                {
                    var velocity = manipulationCompletedEvents.FinalVelocities;
                    // Speed is the magnitude of the final linear velocity, cut to an int; for
                    // example, (300, 400) gives 500.
                    var velocityPixelsPerSecond = (int)Math.Sqrt((velocity.LinearVelocity.X * velocity.LinearVelocity.X) + (velocity.LinearVelocity.Y * velocity.LinearVelocity.Y));
                    var angle = (int)GetAngle(_lastMouseLeftButtonDownAbsoluteGlobalPosition, absoluteGlobalPosition);
                    AddUserAction(new UserActionFlick(
                        _lastMouseLeftButtonDownAbsoluteGlobalPosition.X,
                        _lastMouseLeftButtonDownAbsoluteGlobalPosition.Y,
                        _lastMouseLeftButtonDownElementName,
                        _lastMouseLeftButtonDownInternalPosition.X,
                        _lastMouseLeftButtonDownInternalPosition.Y,
                        _lastMouseLeftButtonDowndPopupIndex,
                        GetTime(), angle, velocityPixelsPerSecond,
                        pageOrientation,
                        targetBy,
                        pageName
                        ));
                }
                else if (isPan)
                {
                    AddUserAction(new UserActionPan(_lastMouseLeftButtonDownAbsoluteGlobalPosition.X,
                        _lastMouseLeftButtonDownAbsoluteGlobalPosition.Y,
                        _lastMouseLeftButtonDownElementName,
                        _lastMouseLeftButtonDownInternalPosition.X,
                        _lastMouseLeftButtonDownInternalPosition.Y,
                        absoluteGlobalPosition.X,
                        absoluteGlobalPosition.Y,
                        elementName,
                        internalPosition.X,
                        internalPosition.Y,
                        _lastMouseLeftButtonDowndPopupIndex,
                        timeDuration,
                        GetTime(),
                        pageOrientation,
                        targetBy,
                        pageName));
                }
                else
                {
                    // Holds and taps use the release point, whereas flicks and pans record the
                    // press point as their start.
                    if (_lastCommandName == "HoldEvent")
                    {
                        AddUserAction(new UserActionHold(
                            absoluteGlobalPosition.X,
                            absoluteGlobalPosition.Y,
                            _lastMouseLeftButtonDownElementName,
                            internalPosition.X,
                            internalPosition.Y,
                            _lastMouseLeftButtonDowndPopupIndex,
                            timeDuration,
                            GetTime(),
                            pageOrientation,
                            targetBy,
                            pageName));
                    }
                    else
                    {
                        AddUserAction(new UserActionTap(
                            absoluteGlobalPosition.X,
                            absoluteGlobalPosition.Y,
                            _lastMouseLeftButtonDownElementName,
                            internalPosition.X,
                            internalPosition.Y,
                            _lastMouseLeftButtonDowndPopupIndex,
                            GetTime(),
                            pageOrientation,
                            targetBy,
                            pageName));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("WriteEventOnMouseUp");
                ShowErrrorToUser(ex);
                ShowParentPathInMessageBox(eventOnMouseUpObject);
            }
        }

        /// <summary>
        /// Returns degrees in the range [0, 360) measured counterclockwise from the positive x
        /// axis, with screen Y flipped so that up is 90. For example, a move from (0, 0) to (0,
        /// -10) gives 90, and a move to (0, 10) gives -90, which becomes 270.
        /// </summary>
        private static double GetAngle(Point start, Point end)
        {
            double dx = end.X - start.X;
            double dy = start.Y - end.Y;
            double angle = (Math.Atan2(dy, dx) * 180 / Math.PI);
            if (angle < 0)
            {
                angle += 360;
            }
            return angle;
        }

        /// <summary>
        /// Treats any nonzero component of the total scale as a multi-touch gesture.
        /// </summary>
        private static bool IsMultiTouch(ManipulationDelta manipulationInfo)
        {
            if (manipulationInfo.Scale.X != 0d)
            {
                return true;
            }

            if (manipulationInfo.Scale.Y != 0d)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null arguments give false; any nonzero component of the final linear velocity gives
        /// true.
        /// </summary>
        private static bool IsFlick(ManipulationCompletedEventArgs manipulationCompletedEvents)
        {
            if (manipulationCompletedEvents == null
                || manipulationCompletedEvents.FinalVelocities == null
                || manipulationCompletedEvents.FinalVelocities.LinearVelocity == null)
            {
                return false;
            }

            if (manipulationCompletedEvents.FinalVelocities.LinearVelocity.X != 0d)
            {
                return true;
            }

            if (manipulationCompletedEvents.FinalVelocities.LinearVelocity.Y != 0d)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A pan requires a distance strictly greater than 40 pixels. For example, a move from
        /// (100, 100) to (130, 130) is about 42.4 and counts as a pan, while a move to (120, 120)
        /// is about 28.3 and does not.
        /// </summary>
        private static bool IsPan(Point pointFrom, Point pointTo, double duration)
        {
            double distance = GetDistance(pointFrom, pointTo);

            bool isPan = distance > MIN_DISTANCE_BETWEEN_POINTS_IN_PIXELS;

            if (isPan)
            {
                return true;
            }

            return isPan;
        }

        /// <summary>
        /// Straight-line distance between the two points.
        /// </summary>
        private static double GetDistance(Point pointFrom, Point pointTo)
        {
            double xDiff = Math.Abs(pointFrom.X - pointTo.X);
            double yDiff = Math.Abs(pointFrom.Y - pointTo.Y);
            double distance = Math.Sqrt((xDiff * xDiff) + (yDiff * yDiff));
            return distance;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        private static double CutFragments(double value)
        {
            return value;
        }

        /// <summary>
        /// Builds a new Point from CutFragments of each coordinate, so the result equals the input.
        /// </summary>
        private Point ScalePoint(Point point)
        {
            Point pointScaled = new Point();

            pointScaled.X = CutFragments(point.X);
            pointScaled.Y = CutFragments(point.Y);

            return pointScaled;
        }

        /// <summary>Swap values between variables as in bubble sort</summary>
        private static void SwapValues(ref Double val1, ref Double val2)
        {
            // Swaps the two values through a temporary variable.
            Double temp = val1;
            val1 = val2;
            val2 = temp;
        }

        /// <summary>
        /// Returns the page from the most recent navigation, which is null before the first
        /// Navigated event.
        /// </summary>
        private static PhoneApplicationPage GetPage()
        {
            return _page;
        }

        /// <summary>
        /// Every recorded timestamp and duration uses the unit of
        /// RecordersCommon.GetCurrentTestTime.
        /// </summary>
        private static Double GetTime()
        {
            return RecordersCommon.GetCurrentTestTime();
        }

        /// <summary>
        /// Opened in the constructor and used by WriteTestCaseToFile and DeleteAllTC.
        /// </summary>
        static IsolatedStorageFile file = null;
        /// <summary>
        /// Holds the actions of the current case in in-app mode until the case is saved.
        /// </summary>
        static IList<RecordedItem> _userActionCollector = new List<RecordedItem>();

        /// <summary>
        /// A single popup that is reused for every menu opening; the timer compares against it by
        /// reference to skip it.
        /// </summary>
        static Popup _testCaseMenuPopup = new Popup();
        /// <summary>
        /// Application bar visibility saved before the menu hides the bar, and restored on Cancel
        /// or Back.
        /// </summary>
        static bool _isAppBarVisible = false;
        const string END_APP_EXCEPTION_MESSAGE = "end app";

        /// <summary>
        /// Keyboard modifier state kept by KeyUpEvent and read by ConvertCharToInt.
        /// </summary>
        static bool capsLock = false;
        static bool shiftDown = false;

        /// <summary>
        /// Name of the last event kind handled, compared as exact strings across handlers, so every
        /// spelling must match where it is set and where it is tested.
        /// </summary>
        static string _lastCommandName = string.Empty;

        /// <summary>
        /// Time of the last key-down or focus, used for Shift timing.
        /// </summary>
        static double _lastKeyDownTimeOffset = 0;
        /// <summary>
        /// These fields hold the last press: its time, points, element and targeting data, all
        /// filled by MouseLeftButtonDownEvent.
        /// </summary>
        static double _lastMouseLeftButtonDownTimeOffset = 0;
        static Point _lastMouseLeftButtonDownAbsoluteGlobalPosition = new Point();
        static Point _lastMouseLeftButtonDownInternalPosition = new Point();
        static Point _lastUsedElementPosition = new Point();
        static UIElement _lastUsedElement = null;
        static TargetBy _lastMouseLeftButtonDownTargetBy = TargetBy.NotApplicable;
        static int? _lastMouseLeftButtonDowndPopupIndex = default(int?);
        static string _lastMouseLeftButtonDownElementName = string.Empty;
        static object _lastMouseLeftButtonDownElement = null;
        static FrameworkElement _currentFocusedElement = null;

        /// <summary>
        /// Number of application bar snapshots kept for index lookup.
        /// </summary>
        private const int HISTORY_OF_APPLICATION_BAR_COUNT = 3;
        /// <summary>
        /// Minimum press-to-release distance, exclusive, for a gesture to count as a pan.
        /// </summary>
        private const double MIN_DISTANCE_BETWEEN_POINTS_IN_PIXELS = 40;
        static PhoneApplicationPage _page = null;
        static LinkedList<List<IApplicationBarMenuItem>> _historyOfApplicationBarMenuItems = new LinkedList<List<IApplicationBarMenuItem>>();
        static LinkedList<List<IApplicationBarMenuItem>> _historyOfApplicationBarMenuButtons = new LinkedList<List<IApplicationBarMenuItem>>();
        /// <summary>
        /// Ensures the test-start action is added once per run.
        /// </summary>
        static bool _wasStartUserActionRecorded = false;

        /// <summary>
        /// Popups already hooked; membership is checked by reference.
        /// </summary>
        static List<Popup> _knownPopups = new List<Popup>();
        /// <summary>
        /// The finish action and the last page snapshot, held until the user picks Save.
        /// </summary>
        static UserActionTestFinish _finishAction = null;
        static RecordedXmlScreenshot _xmlScreenshotBeforeFinishAction = null;
        /// <summary>
        /// Marker file whose presence and content decide whether recording starts.
        /// </summary>
        const string FILE_FROM_TEST_FRAMEWORK = "fileFromTestFw.txt";

        static object _addUserActionLock = new object();
        /// <summary>
        /// Baseline text that textControl_TextChanged uses to detect growth.
        /// </summary>
        static string _lastTextOfTextBox = string.Empty;
        static DateTime _startDateTime;
        static EndTestCase _endTextCase;
        static TextBox _txtBox = null;
        /// <summary>
        /// Degree and radian conversion factors, for example 180/π ≈ 57.2958.
        /// </summary>
        const Double rad2deg = 180 / Math.PI;
        const Double deg2rad = Math.PI / 180;
    }

}
