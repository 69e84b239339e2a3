/*
 * Loads and tracks XAML screens for scripted UI. Each bundle wraps either a phone page reached by
 * frame navigation, or a page or user control created by reflection, and indexes its named
 * elements so scripts can look them up by name. A static registry maps filenames and navigation
 * keys to bundles. The constructor registers the bundle and does its UI work through UiInvoker.
 * Later, the frame's Navigated event binds the bundle to the live page, indexes it and fires the
 * script's navigation callbacks. The back-key and navigation handlers read the shared backEnable
 * flag, so scripts can take over the hardware back button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using org.luaj.vm2;
using System.Threading;
using Microsoft.Phone.Shell;
using org.luaj.@string;
using System.Reflection;
using org.luaj.platform;
using com.prirovel.client.xapInterface;
using com.prirovel.client.sys;
using Microsoft.Phone.Tasks;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using dorledex;
using Screen = dorledex.Screen;

namespace com.prirovel.client.luaj
{
    public class UIBundle
    {
        // easy to transition all ui code
        public static UIBundle CurrentBundle { get; set; }
        /// <summary>
        /// Name passed to the constructor; the key under which the bundle is registered can differ
        /// from it.
        /// </summary>
        public string filename;

        /// <summary>
        /// Screens found while indexing, each added once; changeScreenVisibility treats them as
        /// mutually exclusive.
        /// </summary>
        public List<Screen> mScreens = new List<Screen>();

        /// <summary>
        /// Checked by the back-key handler: when set, a back press dismisses the current alert
        /// instead of leaving the page.
        /// </summary>
        public bool Popup_OnNavigationStack = false;
        public bool IsPageBundle
        {
            get {
                return m_IsPageBundle;
            }
        }
        /// <summary>
        /// The page for page bundles, otherwise the user control built by reflection.
        /// </summary>
        public UIElement UIElement { get { return m_IsPageBundle ? (UIElement)page : m_UserControl; } }

        /// <summary>
        /// Application bar of whichever page was most recently bound; shared by all bundles and
        /// passed to SysUIEventManager when elements are indexed.
        /// </summary>
        public static IApplicationBar appBar = null;
        /// <summary>
        /// Completion callbacks for SMS and e-mail; paf_Navigated fires each one once when the app
        /// is navigated back into, then clears it.
        /// </summary>
        public static SysClosureCallback smsCB = null;
        public static SysClosureCallback emailCB = null;

        public static Dictionary<Popup, UIBundle> PopupBundles = new Dictionary<Popup, UIBundle>();
        /// <summary>
        /// When false, hardware back presses are turned into script onclick events on
        /// device_btn_back, and back navigations are cancelled.
        /// </summary>
        public static bool backEnable = true;

        /// <summary>
        /// Registry of live bundles, keyed by plain filename for control bundles, or by navigation
        /// key such as "Detail.xaml?page=3" for page bundles.
        /// </summary>
        private static Dictionary<string, UIBundle> bundles = new Dictionary<string, UIBundle>();

        private PhoneApplicationFrame paf;

        private PhoneApplicationPage page;


        private Type type;

        /// <summary>
        /// Signalled once the bundle's page is shown or its first layout pass has run.
        /// </summary>
        private AutoResetEvent loadEvent = new AutoResetEvent(false);
        /// <summary>
        /// Indexed elements by x:Name; lookup and Find read from it.
        /// </summary>
        private Dictionary<string, UIElement> uielements = new Dictionary<string, UIElement>();
        private bool m_IsPageBundle;
        private UserControl m_UserControl;

        /// <summary>
        /// Script callbacks for page navigation: element 0 gets onLoaded on forward arrival,
        /// element 2 gets onBack.
        /// </summary>
        public SysClosureCallback[] navigate;

        /// <summary>
        /// Per-bundle guards so indexing and handler attachment happen only on the first Navigated
        /// for that bundle.
        /// </summary>
        private bool indexed = false;
        /// <summary>
        /// Static so the frame's Navigated handler is attached once for the whole app, not once per
        /// bundle.
        /// </summary>
        private static bool first = true;
        private bool backkey = false;
        /// <summary>
        /// Appended to page URIs so every navigation gets a unique key and registry entry, even for
        /// the same XAML file.
        /// </summary>
        private static int pageCount = 0;
        public bool CurrentBundleLoadShowed = false;

        // EventHandling
        private Dictionary<UIElement, bool> mEventHandlerChecker = new Dictionary<UIElement, bool>();

        /// <summary>
        /// Makes this bundle current, then shows the element if it was indexed here. Returns true
        /// without doing anything more when the element is null or belongs to another bundle;
        /// otherwise it queues the visibility change on the UI thread and returns false.
        /// </summary>
        public bool Show(UIElement e)
        {
            SetBundle(this);
            if (e == null || !uielements.ContainsValue(e))
            {
                return true;
            }

            UiInvoker.callOnUiThread((param) =>
            {
        
                List<UIElement> childern = new List<UIElement>();

                FindChildern(e, ref childern);

                List<UIElement> parents = new List<UIElement>();
                FindParents(e, ref parents);

                e.Visibility = Visibility.Visible;
                return null;
            }
            );
            return false;
        }

        /// <summary>
        /// Returns the registered bundle for this exact key if there is one. Otherwise it builds a
        /// new one, and the constructor registers it.
        /// </summary>
        public static UIBundle Load(string filename)
        {
            if (bundles.ContainsKey(filename))
            {
                UIBundle bundle = bundles[filename];
                return bundle;
            }
            return new UIBundle(filename);
        }
        /// <summary>
        /// Always builds a new page bundle, so the same file can be pushed more than once, each
        /// copy under its own "?page=N" key.
        /// </summary>
        public static UIBundle Navigate(string filename, SysClosureCallback[] cb)
        {
            return new UIBundle(filename, cb);
        }

        /// <summary>
        /// Tries the name as a registry key first, then as an element name in any bundle.
        /// Dictionary order decides which bundle wins if several indexed the same element name.
        /// </summary>
        public static UIBundle Find(string name)
        {
            if (bundles.ContainsKey(name))
            {
                return bundles[name];
            }
            foreach (string s in bundles.Keys)
            {
                UIBundle bundle = bundles[s];
                if (bundle.uielements.ContainsKey(name))
                  return bundle;
            }

            return null;
        }

        /// <summary>
        /// Returns the first bundle whose index contains this element instance, or null if none
        /// does.
        /// </summary>
        public static UIBundle Find(UIElement e)
        {
            foreach (string s in bundles.Keys)
            {
                UIBundle bundle = bundles[s];
                if (bundle.uielements.ContainsValue(e))
                    return bundle;
            }

            return null;
        }


        public static bool isCurrent(string filename) 
        {
            if (UIBundle.CurrentBundle != null && UIBundle.CurrentBundle.filename == filename)
            {
                return true;
            } 
            return false;
        }
        /// <summary>
        /// Every bundle indexes the shared device back button first, so scripts can attach handlers
        /// to it by name in any bundle.
        /// </summary>
        public UIBundle(string filename, SysClosureCallback[] nav = null)
        {
             uielements["device_btn_back"] = SysUi.device_btn_back;
            this.filename = filename;
            navigate = nav;
            UICallDelegate call = null;
            // Runs on the UI thread because it reads the root frame and page and may navigate.
            call = delegate(object[] param)
            {

                paf = Application.Current.RootVisual as PhoneApplicationFrame;
                if (!(paf.Content is PhoneApplicationPage))
                    throw new Exception("expected a page");
                if (first == true)
                {
                    paf.Navigated += UIBundle.paf_Navigated;
                    first = false;
                }

                // This local page shadows the field; the field is set only on the control-bundle
                // path or later by Navigated.
                PhoneApplicationPage page = (PhoneApplicationPage)paf.Content;


                // OnLayoutUpdate detaches itself, so this subscription handles only the next
                // layout pass.
                paf.LayoutUpdated += OnLayoutUpdate;
                SysOrientation or = SysOrientation.getOrientation();
                if (or != null)
                    or.frame = paf;

                appBar = page.ApplicationBar;

                // Page-bundle path: taken when navigation callbacks were given or the file is
                // MainPage, which is already on screen and is bound directly without navigating.
                if (this.navigate != null || filename == "MainPage")
                {
                    CurrentBundleLoadShowed = true;
                    if (filename == "MainPage")
                    {
                        if (bundles.ContainsKey(filename + ".xaml"))
                        {
                            bundles.Remove(filename + ".xaml");
                        }

                        bundles.Add(filename + ".xaml", this);

                        UIBundle.Navigated(page, false);
                    }
                    else if (filename.IndexOf(".xaml") > 0)
                    {
                        if (bundles.ContainsKey(filename))
                        {
                            bundles.Remove(filename);
                        }
                        // Reassigns the captured parameter, so only the registry key and URI
                        // change and this.filename keeps the name passed in. For example,
                        // "Detail.xaml" with pageCount 3 is registered as "Detail.xaml?page=3" and
                        // opened at "/Detail.xaml?page=3".
                        filename = filename + "?page=" + pageCount;
                        pageCount++;
                        bundles.Add(filename, this);
                        paf.Navigate(new Uri("/" + filename, UriKind.Relative));
                    }
                    else
                    {
                        
                        // page.ToString() is compared by its last dot-separated segment, the
                        // simple class name of the page.
                        string[] split = page.ToString().Split('.');
                        string name = split[split.Length - 1];

                        filename = filename + ".xaml" + "?page=" + pageCount;
                        pageCount++;

                        if (bundles.ContainsKey(filename))
                        {
                            bundles.Remove(filename);
                        }

                        bundles.Add(filename, this);

                        if (name == filename)
                        {
                            UIBundle.Navigated(page, false);

                        }
                        else
                        {
                            paf.Navigate(new Uri("/" + filename, UriKind.Relative));
                        }
                    }
                    this.m_IsPageBundle = true;
                    UIBundle.CurrentBundle = this;
                }
                else
                {
                    // Control-bundle path: the file is either the page already shown, or a page or
                    // user control created from a type with the same simple name.
                    CurrentBundleLoadShowed = false;
                    if (bundles.ContainsKey(filename))
                    {
                        bundles.Remove(filename);
                    }

                    bundles.Add(filename, this);

                    string[] split = page.ToString().Split('.');
                    string name = split[split.Length - 1];

                    if (name != filename)
                    {
                        // The first type whose simple name equals the filename is used.
                        Type[] types = CSharpPlatform.entry.GetTypes();

                        foreach (Type type in types)
                        {
                            if (type.Name == filename)
                            {
                                this.type = type;
                                break;
                            }
                        }

                        object o = Activator.CreateInstance(this.type);
                        // Anything that is not a PhoneApplicationPage is cast to UserControl.
                        if (o is PhoneApplicationPage)
                        {
                            this.page = (PhoneApplicationPage)o;
                            this.m_IsPageBundle = true;
                            indexObject(this.page);
                        }
                        else
                        {
                            this.m_UserControl = (UserControl)o;
                            this.m_IsPageBundle = false;
                            indexObject(m_UserControl);
                        }
                    }
                    else
                    {
                        this.page = page;

                        indexObject(page);

                        // Called directly because the page is already laid out, so appBar is set
                        // and loadEvent is signalled without waiting for layout.
                        this.OnLayoutUpdate(null, null);
                    }
                }
                return null;
            };
            UiInvoker.callOnUiThread(call);

        }

        /// <summary>
        /// Binds the bundle registered under the page's navigation source to that page. Does
        /// nothing when the page has no NavigationService or its key is not registered. The key is
        /// the source URI without its leading slash, which matches the form used at registration.
        /// </summary>
        private static void Navigated(PhoneApplicationPage page, bool back)
        {
            if (page == null)
            {
                return;
            }
            string[] split = page.ToString().Split('.');
            string name = split[split.Length - 1];

            string key;
            if (page.NavigationService != null)
                key = page.NavigationService.CurrentSource.OriginalString.TrimStart('/');
            else
                return;

            if (bundles.ContainsKey(key))
            {
                UIBundle left = CurrentBundle;
                CurrentBundle = bundles[key];
                // A page left by back navigation is off the stack, so its bundle is unregistered.
                if (back && left != null && left != CurrentBundle && left.navigate != null)
                {
                    // Keys are collected first because removing entries while enumerating a
                    // Dictionary throws.
                    List<string> stale = new List<string>();
                    foreach (KeyValuePair<string, UIBundle> entry in bundles)
                    {
                        if (entry.Value == left)
                            stale.Add(entry.Key);
                    }
                    foreach (string k in stale)
                        bundles.Remove(k);
                }
                CurrentBundle.page = page;
                appBar = page.ApplicationBar;
                if (!CurrentBundle.indexed)
                {
                    CurrentBundle.indexObject(CurrentBundle.page);
                    CurrentBundle.indexed = true;
                }

                if (!CurrentBundle.backkey)
                {
                    CurrentBundle.page.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(page_BackKeyPress);
                    CurrentBundle.page.NavigationService.Navigating += new NavigatingCancelEventHandler(UIBundle.NavigationService_Navigating);

                    CurrentBundle.backkey = true;
                }

                if (CurrentBundle.navigate != null)
                {
                    // Forward arrival calls onLoaded. Back arrival, or a forward arrival with no
                    // element 0, falls to onBack, so navigate must hold at least three elements
                    // whenever that branch runs.
                    if (!back && CurrentBundle.navigate[0] != null)
                    {
                        CurrentBundle.navigate[0].onLoaded(true, CurrentBundle, SysUi.uibundle_metatable, "");
                    }
                    else
                    {
                        if (CurrentBundle.navigate[2] != null)
                        {
                            CurrentBundle.navigate[2].onBack();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With backEnable off, the press is queued as an onclick event on device_btn_back and
        /// cancelled, so the script decides what back does.
        /// </summary>
        static void page_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (backEnable == false)
            {
                SysUIEventManager.queueElementEventClosureCallback(SysUi.device_btn_back, SysUIAttribute.onclick, null);
                e.Cancel = true;
            }
            else
            {
                if (UIBundle.CurrentBundle.Popup_OnNavigationStack)
                {
                    UIAlert.DismissAlert();
                    e.Cancel = true;

                }
            }
        }

        /// <summary>
        /// Cancels back navigations, when back is disabled and the event allows it, that did not
        /// come through the back-key handler.
        /// </summary>
        static void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (backEnable == false)
            {
                if (e.IsCancelable)
                {
                    if (e.NavigationMode == NavigationMode.Back)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }
        /// <summary>
        /// IsNavigationInitiator is false when the navigation crosses the app boundary, so a Back
        /// in that case means returning from a launched SMS or e-mail task. The pending callback
        /// then always reports true.
        /// </summary>
        static void paf_Navigated(object sender, NavigationEventArgs e)
        {


            PhoneApplicationPage page = (PhoneApplicationPage)e.Content;
            if (e.IsNavigationInitiator)
            {
                UIBundle.Navigated(page, e.NavigationMode == NavigationMode.Back);

            }
            else
            {
                if (e.NavigationMode == NavigationMode.Back)
                {
                    if (smsCB != null)
                    {
                        smsCB.onSMSCompleteEvent(true);
                        smsCB = null;
                    }
                    if (emailCB != null)
                    {
                        emailCB.onEMailCompleteEvent(true);
                        emailCB = null;
                    }
                }
            }
        }

        /// <summary>
        /// Showing a screen collapses every other known screen; hiding one collapses only that
        /// screen. For example, with screens A, B and C, showing B leaves A and C collapsed.
        /// </summary>
        public void changeScreenVisibility(Screen screen, bool _vis)
        {

            if (_vis == true) // Visible is true, hide all other screens.
            {
                foreach (Screen lscreen in mScreens)
                {
                    if (lscreen != screen)
                    {
                        lscreen.Visibility = Visibility.Collapsed;
                    }
                }
            }
            //Show this screen.
            screen.Visibility = (_vis == true ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Does nothing for bundles without both a page and a frame, such as user-control bundles,
        /// or page bundles whose UI-thread setup has not yet run.
        /// </summary>
        private static void SetBundle(UIBundle bundle)
        {
            if (bundle.page == null || bundle.paf == null)
            {
                return;
            }

            UiInvoker.callOnUiThread( (param) =>
            {
                appBar = bundle.page.ApplicationBar;
                bundle.paf.Content = bundle.page;
                UIBundle.CurrentBundle = bundle;
                bundle.loadEvent.Set();
                return null;
            }
            );
           

        }

        /// <summary>
        /// Unsubscribes first so it handles only one layout pass. appBar is reset to null unless a
        /// page is known and the root is a frame, and loadEvent then releases one waiter.
        /// </summary>
        private void OnLayoutUpdate(object sender, EventArgs e)
        {
            if (paf != null)
            {
                paf.LayoutUpdated -= OnLayoutUpdate;
            }
            UIElement rootVisual = Application.Current.RootVisual;
            appBar = null;
            if (rootVisual is PhoneApplicationFrame && page != null)
            {
                appBar = page.ApplicationBar;
            }

            loadEvent.Set();
        }

        /// <summary>
        /// Collects descendants depth-first in document order, descending only through Panel
        /// children.
        /// </summary>
        private void FindChildern(UIElement e, ref List<UIElement> childern)
        {
            if (e is Panel)
            {
                Panel p = (Panel)e;
                foreach (UIElement c in p.Children)
                {
                    if (c != null)
                        childern.Add(c);

                    if (c is Panel)
                        FindChildern(c, ref childern);
                }
            }
        }

        /// <summary>
        /// Walks up the logical Parent chain, nearest first, while each parent is a
        /// FrameworkElement.
        /// </summary>
        private void FindParents(UIElement e, ref List<UIElement> parents)
        {
            if (e is FrameworkElement)
            {
                FrameworkElement f = (FrameworkElement)e;
                if (f.Parent != null &&  f.Parent is FrameworkElement)
                {
                    parents.Add((UIElement)f.Parent);
                    FindParents((UIElement)f.Parent, ref parents);
                }
            }
        }

        /// <summary>
        /// Recursively indexes a visual tree and ItemsControl items; anything that is not a
        /// DependencyObject, such as plain data items, is skipped.
        /// </summary>
        private void indexObject(object obj)
        {
            if (!(obj is DependencyObject))
            {
                return;
            }

            DependencyObject o = (DependencyObject)obj;
            
            if (o is FrameworkElement)
            {
                FrameworkElement f = (FrameworkElement)o;
                string s = f.Name;
                // A later element with the same name replaces an earlier one, except LayoutRoot,
                // where the first one found stays indexed.
                if (!string.IsNullOrEmpty(s))
                {
                    if (s != "LayoutRoot")
                    {
                        uielements[s] = f;
                    }
                    else if(s == "LayoutRoot" && uielements.ContainsKey("LayoutRoot")  == false)
                    {
                        uielements[s] = f;
                    }
                }
                if (obj is ItemsControl)
                {
                    foreach (Object item in ((ItemsControl)obj).Items)
                    {
                        indexObject(item);
                    }
                }
            }
            if (o is Screen)
            {
                Screen s = (Screen)o;
                if (!mScreens.Contains(s))
                {
                    mScreens.Add((Screen)o);
                }

            }
            // Indexes for SysUIEventManager //
            if (o is UIElement)
            {
                UIElement ui = (UIElement)o;
                if (!mEventHandlerChecker.ContainsKey(ui)){
                    mEventHandlerChecker[ui] = true;
                    // Call set element event handler.
                    SysUIEventManager.setElementEventHandler(ui, appBar);
                }
            }

            // Elements reached through both Items and the visual tree are visited twice; the
            // overwrite and the handler check keep that harmless.
            int c = VisualTreeHelper.GetChildrenCount(o);
            for (int i = 0; i < c; i++)
            {
                indexObject(VisualTreeHelper.GetChild(o, i));
            }
            // Fall back option when mono is used and GetChild is very slow
            if (c == 0 && obj is ContentControl)
            {
                indexObject(((ContentControl)obj).Content);
            }
        }

        /// <summary>
        /// Exact, case-sensitive name lookup in this bundle's index only.
        /// </summary>
        internal bool lookup(string name, out UIElement uielement)
        {
            return uielements.TryGetValue(name, out uielement);
        }
    }

}
