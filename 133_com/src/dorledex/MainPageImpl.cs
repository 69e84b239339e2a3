/*
 * A single shared instance links a phone page to a LuaJ script runtime. initialize must run first.
 * It sets the platform, reads env.txt into the static env map, picks the script, and adds a
 * collapsed WinmoLuaJControl to LayoutRoot. It then fills the Lua global arg table from the launch
 * query string and hooks lifecycle events that notify WinmoEvent and stop media. Later calls find
 * elements by name through getElement, which uses the stored page and caches tree-search hits. The
 * getters return values through out parameters and then signal uiAccessCompleteEvent, so a thread
 * waiting on that event knows the value is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using org.luaj.vm;
using org.luaj.platform;
using Microsoft.Phone.Controls;
using com.prirovel.client.dotnet;
using System.IO;
using com.prirovel.client.sys.media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using com.prirovel.client.sys.evnt;
using System.Threading;
using System.Reflection;
using System.Text;
using com.prirovel.client.luaj;

namespace dorledex
{
    public class MainPageImpl
    {
        /// <summary>
        /// Created once, eagerly. The private constructor makes Instance the only way to reach it.
        /// </summary>
        private static readonly MainPageImpl instance = new MainPageImpl();

        /// <summary>
        /// Script used by the two-argument initialize when neither the environment table nor
        /// env.txt names one.
        /// </summary>
        private static readonly string DEFAULT_SCRIPT = "main.lua";

        /// <summary>
        /// Pairs read from env.txt. initialize hands this same dictionary object to WinmoOsLib.env,
        /// so both see later changes.
        /// </summary>
        public static Dictionary<string, string> env = new Dictionary<string, string>();

        private PhoneApplicationPage root;

        private WinmoLuaJControl control;

        /// <summary>
        /// Starts unsignaled. Each getter sets it once at its end, which releases one waiting
        /// thread and resets it automatically.
        /// </summary>
        private readonly AutoResetEvent _uiAccessCompleteEvent = new AutoResetEvent(false);

        public AutoResetEvent uiAccessCompleteEvent
        {
            get { return _uiAccessCompleteEvent; }
        }

        /// <summary>
        /// Set in initialize: false when the app starts by reactivation (StartupMode.Activate),
        /// true for any other startup.
        /// </summary>
        public bool sendForeground = true;

        /**
         * A dictionary that will cache UIElement references by Name.
         */
        private IDictionary<string, UIElement> uiElementRefs = new Dictionary<string, UIElement>();


        /// <summary>
        /// An explicit static constructor, even an empty one, keeps the type from being marked
        /// beforefieldinit, so instance is built at the first use of the type.
        /// </summary>
        static MainPageImpl()
        {
            
        }

        private MainPageImpl() 
        {}

        public static MainPageImpl Instance
        {
            get
            {
                return MainPageImpl.instance;
            }
        }

        /// <summary>
        /// Reads all of env.txt through the platform and stores each name=value entry in env. A
        /// missing or empty file leaves env untouched.
        /// </summary>
        private void loadEnv()
        {
            Stream file = Platform.Instance.openFile("env.txt");
            if (file == null || file.Length == 0)
            {
                return;
            }
            byte[] bIn = new byte[file.Length];
            // Stream.Read may return fewer bytes than asked, so reading repeats, advancing by n,
            // until the whole length is filled.
            for (int i = 0, n; i < file.Length; i += n)
            {
                n = file.Read(bIn, i, (int)file.Length - i);
                
            }
            UTF8Encoding u = new UTF8Encoding();
            // Only trailing CR and LF are trimmed. Spaces around entries stay part of the keys and
            // values.
            String env1 = u.GetString(bIn, 0, bIn.Length).TrimEnd('\r', '\n');
            // Example: "script=a.lua;mode=x" gives env["script"]="a.lua" and env["mode"]="x". An
            // entry without '=' is skipped, and "k=a=b" stores only "a".
            string[] envVar = env1.Split(';');
            foreach (string var in envVar)
            {
                string[] pair = var.Split('=');
                if (pair.Length >= 2)
                {
                    // debugger_ip is passed to LDebugger and also kept in env like any other key.
                    if (pair[0] == "debugger_ip")
                    {
                        LDebugger.setDebuggerIP(pair[1]);
                    }
                    // Dictionary.Add throws when a key is already present, so a key repeated in
                    // the file stops loading at that point.
                    MainPageImpl.env.Add(pair[0], pair[1]);
                }
            }
        }

        /**
         * Initialize a LuaJ App in the given page
         * @param root the page whose LayoutRoot receives the LuaJ control
         * @param runtime the assembly holding the app's resources
         * @param _script the script to run when no other is configured
         */
        public void initialize(PhoneApplicationPage root, Assembly runtime, string _script)
        {
            // Kept for getElement and for the slide transitions, which both look up LayoutRoot on
            // this page.
            this.root = root;

            // Must come before loadEnv, which opens env.txt through Platform.Instance, and before
            // defaultLuaState is used below.
            Platform.Instance = new CSharpPlatform(runtime);

            loadEnv();



            /*
             * check for overriding script location
             * 1. environment table
             * 2. env file
             * 3. _script
             */
 

            string script;
            // Order of choice: "script" in WinmoOsLib.environment wins; otherwise env.txt's
            // "script"; otherwise _script. If neither map has it, TryGetValue leaves script null
            // and the next check falls back to _script.
            if (!WinmoOsLib.environment.TryGetValue("script", out script) && MainPageImpl.env.ContainsKey("script"))
            {
                script = MainPageImpl.env["script"];
            }
            WinmoOsLib.env = MainPageImpl.env;
            if (script == null)
            {
                script = _script;
            }

            // LayoutRoot must exist on the page and be a Panel. Its size is read once here and
            // given to the new control.
            Panel layoutRoot = (Panel) root.FindName("LayoutRoot");
            int width = (int) layoutRoot.ActualWidth;
            int height = (int) layoutRoot.ActualHeight;

            control = new WinmoLuaJControl(root, script, width, height);

          

            // Fully opaque (alpha 255) background for the Lua control.
            control.Background = new SolidColorBrush(Color.FromArgb(255, 68, 102, 68));

            layoutRoot.Children.Add(control);

            // The control is added hidden. Nothing in this method shows it.
            control.Visibility = Visibility.Collapsed;

        

            string widgetHeader = null;
            string widgetText = null;

            /*
             * Grab the current state of LuaJ from the Platform, it is like a luaj_thread in C#
             */
            LuaState state = Platform.defaultLuaState();

            /*
             * based on how app has be started, set flag in environment
             */
            sendForeground = PhoneApplicationService.Current.StartupMode == StartupMode.Activate ? false : true;

            // A fresh arg table is stored and read back so the launch values below go into the
            // table Lua scripts see as the global arg.
            state._G.put("arg", new LTable());
            LTable argi =  (LTable) state._G.getValu(LString.valueOf("arg")); 

     
            // arg[0] holds the chosen script name.
            argi.put(0, LString.valueOf(script));


            /*
             * check for any parameters for the launch
             */
            if (root.NavigationContext.QueryString != null)
            {
                // arg[-1] is set to the integer 38 only when the query string has no FromTile key.
                if (!root.NavigationContext.QueryString.Keys.Contains("FromTile"))
                {
                    argi.put(-1, LInteger.valueOf(38));
                }

                LTable qsTable = new LTable();
                foreach (string qs in root.NavigationContext.QueryString.Keys)
                {
                    // "header" and "DeepLinkParms" both write arg[1]; if both are present, the one
                    // enumerated last wins.
                    if (qs == "header")
                    {
                        widgetHeader = root.NavigationContext.QueryString[qs].ToString();
                        argi.put(1, LString.valueOf(widgetHeader));
                    }
                    else if (qs == "DeepLinkParms")
                    {
                        widgetHeader = root.NavigationContext.QueryString[qs].ToString();
                        argi.put(1, LString.valueOf(widgetHeader));
                    }
                    else
                    {
                        // Every other key, FromTile included, is copied by name into qsTable.
                        // Example: "?FromTile=1&x=5" leaves arg[-1] unset and puts FromTile and x
                        // into qsTable.
                        widgetText = root.NavigationContext.QueryString[qs].ToString();
                        qsTable.put(qs, LString.valueOf(widgetText));
                    }
                }
                if (qsTable.size() > 0)
                {
                    // arg[2] is set only when qsTable.size() is above zero.
                    argi.put(2, qsTable);
                }
            }

            /*
             * we want to get platform lifecycle events, such as deactivate
             * MediaElement will need to know these event to support proper recovery
             */
            PhoneApplicationService service = PhoneApplicationService.Current;
            // Each call to initialize subscribes these handlers again, so a second call delivers
            // every lifecycle event twice.
            service.Activated += phoneApplicationService_Activated;
            service.Deactivated += phoneApplicationService_Deactivated;

            PhoneApplicationFrame frame = (PhoneApplicationFrame) Application.Current.RootVisual;
            frame.Obscured += phoneApplicationFrame_Obscured;
            frame.Unobscured += phoneApplicationFrame_Unobscured;
        }

        public void initialize(PhoneApplicationPage root, Assembly runtime)
        {
            // Same as the three-argument form with DEFAULT_SCRIPT as the fallback script.
            initialize(root, runtime, DEFAULT_SCRIPT);
        }

        /// <summary>
        /// Becoming unobscured is reported to WinmoEvent as activation.
        /// </summary>
        void phoneApplicationFrame_Unobscured(object sender, EventArgs e)
        {
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.activated();
        }

        /// <summary>
        /// Being obscured is reported as deactivation. Any current playback is stopped and its
        /// reset flag set.
        /// </summary>
        void phoneApplicationFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.deactivated();
            if (MediaImpl.playbackImpl != null)
            {
                MediaImpl.playbackImpl.stop();
                MediaImpl.playbackImpl.reset = true;
            }
        }

        /// <summary>
        /// Same handling as being obscured: WinmoEvent is deactivated and playback is stopped with
        /// reset set.
        /// </summary>
        void phoneApplicationService_Deactivated(object sender, Microsoft.Phone.Shell.DeactivatedEventArgs e)
        {
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.deactivated();
            if (MediaImpl.playbackImpl != null)
            {
                MediaImpl.playbackImpl.stop();
                MediaImpl.playbackImpl.reset = true;
            }
        }

        void phoneApplicationService_Activated(object sender, Microsoft.Phone.Shell.ActivatedEventArgs e)
        {
            WinmoEvent evt = WinmoEvent.getWinmoEvnet();
            evt.activated();
        }

        /// <summary>
        /// Calls require("_env") in protected mode with one argument and one result. On success
        /// (pcall returns 0), each key and value of the returned table is copied as a native string
        /// into WinmoOsLib.environment, replacing existing keys. A failed require or a non-table
        /// result leaves the environment unchanged.
        /// </summary>
        private static void loadEnvironment()
        {
            LuaState state = Platform.defaultLuaState();
            state.pushlvalue(state._G.getValu(new LString("require")));
            state.pushlvalue(new LString("_env"));

            if (state.pcall(1, 1) == 0)
            {
                LTable t = state.totable(-1);
                if (t != null)
                {
                    LValue[] k = t.Keys;
                    for (int i = 0, n = k.Length; i < n; i++)
                    {
                        LValue v = t.getValu(k[i]);
                        string key = k[i].toNativeString();
                        string value = v.toNativeString();
                        WinmoOsLib.environment[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Panels are counted through their Children collection and other objects through
        /// VisualTreeHelper. getChild makes the same choice, so indexes from one method match the
        /// other.
        /// </summary>
        private int getChildrenCount(DependencyObject root)
        {
            if (root is Panel)
            {
                return ((Panel)root).Children.Count;
            }
            else
            {
                return VisualTreeHelper.GetChildrenCount(root);
            }
        }

        private DependencyObject getChild(DependencyObject root, int i)
        {
            if (root is Panel)
            {
                return ((Panel)root).Children.ElementAt(i);
            }
            else
            {
                return VisualTreeHelper.GetChild(root, i);
            }
        }

        /**
         * A Depth First search will really only work for simple panels, such as Grid
         * @param xName
         * @param Panel
         */
        private UIElement findChildByName(string uiElementName, DependencyObject root)
        {
            UIElement element = null;

            /*
             * check the cached value
             */
            if (uiElementRefs.ContainsKey(uiElementName) && uiElementRefs.TryGetValue(uiElementName, out element))
            {
                return element;
            }

            for (int i = getChildrenCount(root), c = 0; c < i; c++)
            {
                DependencyObject child = getChild(root, c);

                // FindName looks in the child's name scope. A hit replaces any cached entry for
                // the name, and the scan of this level ends.
                if (child is FrameworkElement)
                {
                    FrameworkElement childFrameworkElement = (FrameworkElement)child;
                    /*
                     * Attempt to find the Lua reference by name
                     */
                    Object fElement = childFrameworkElement.FindName(uiElementName);
                    if (fElement is UIElement )
                    {
                        element = (UIElement) fElement;
                        uiElementRefs.Remove(uiElementName);
                        uiElementRefs.Add(uiElementName, element);
                        break;
                    }
                       
                }
               
                // Descends into any child that has children of its own, and the recursive result
                // is assigned to element.
                if (getChildrenCount(child) > 0)
                {  
                    element = findChildByName(uiElementName, child);
                    
                }
                
            }
            return element;
        }

        /**
         * This function is used to get the UIElement from its name in all controls
         *
         * @param name the UIElement name looking for
         * @return the UIElement with that name
         */
        public UIElement getElement(string xName)
        {
            PhoneApplicationPage root = this.root;
            UIElement element;
            UIElement fElement = (UIElement) root.FindName(xName);
            if (fElement == null)
            {
                Panel layoutRoot = (Panel) root.FindName("LayoutRoot");
                element= findChildByName(xName, layoutRoot);
            }
            else
            {
                element = fElement;
            }

            return element;
        }

        public void setElementVisible(string xName, bool visible, string transition)
        {
            UIElement e = getElement(xName);
            setElementVisible(e, visible, transition);
      
        }

        /// <summary>
        /// A null element is ignored. Visibility is set before the transition, so the animation
        /// also plays when an element is being collapsed.
        /// </summary>
        public void setElementVisible(UIElement e, bool visible, string transition)
        {
            if (e != null)
            {
                e.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }

            if (transition != null && e != null)
            {
                doTransistion(e, transition);
            }
        }

        /// <summary>
        /// Builds one 800 ms animation chosen by name and starts it at once. "flip" returns with no
        /// animation.
        /// </summary>
        private void doTransistion(UIElement e, string transition)
        {
            Storyboard storyboard = new Storyboard();

            Duration duration = new Duration(TimeSpan.FromMilliseconds(800.0));
            if (transition.Equals("flip"))
            {
                return;
            }
            else if (transition.Equals("reveal"))
            {
                // "reveal" swings the element around the Y axis from -90 to 0 degrees on a fresh
                // PlaneProjection, with the rotation centre at X -0.25.
                PlaneProjection projection = new PlaneProjection();

                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.To = 0;
                doubleAnimation.Duration = duration;
                doubleAnimation.BeginTime = new TimeSpan(0);
                PlaneProjection myProjection = new PlaneProjection();
                e.Projection = myProjection;
                myProjection.CenterOfRotationX = -0.25;
                doubleAnimation.From = -90;
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UIElement.Projection).(PlaneProjection.RotationY)"));
                Storyboard.SetTarget(doubleAnimation, e);
                storyboard.Children.Add(doubleAnimation);
            }
            else if (transition.Equals("fade"))
            {
                // "fade" sets opacity to 0 first, so the element does not flash fully visible
                // before the animation raises it to 1.
                e.Opacity = 0;
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = 0;
                doubleAnimation.To = 1;
                doubleAnimation.Duration = duration;
                doubleAnimation.BeginTime = new TimeSpan(0);
                Storyboard.SetTarget(doubleAnimation, e);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));
                storyboard.Children.Add(doubleAnimation);
            }
            else
            {

                DoubleAnimation doubleAnimation = new DoubleAnimation();
                Panel layout = (Panel)root.FindName("LayoutRoot");
                doubleAnimation.To = 0;
                // The slides start one LayoutRoot width or height off-screen and move to 0.
                // Example: with a 480-wide layout, slideleft animates Canvas.Left from 480 to 0.
                // Canvas.Left and Canvas.Top move the element only inside a Canvas.
                if (transition.Equals("slideleft"))
                {
                    doubleAnimation.From = layout.ActualWidth;
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Left)"));
                }
                else if (transition.Equals("slideright"))
                {
                    doubleAnimation.From = layout.ActualWidth * -1;
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Left)"));
                }
                else if (transition.Equals("slideup"))
                {
                    doubleAnimation.From = layout.ActualHeight;
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)"));
                }
                else if (transition.Equals("slidedown"))
                {
                    doubleAnimation.From = layout.ActualHeight * -1; //Reversed
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)"));
                }

                doubleAnimation.Duration = duration;
                doubleAnimation.BeginTime = new TimeSpan(0);
                Storyboard.SetTarget(doubleAnimation, e);
                storyboard.Children.Add(doubleAnimation);


            }
            storyboard.Begin();
        }

        public void setElementText(string xName, string value)
        {
            UIElement e = getElement(xName);
            setElementText(e, value);
        }


        /// <summary>
        /// Writes value into whichever text-bearing property the element type has. A null element
        /// or any other type is left unchanged.
        /// </summary>
        public void setElementText(UIElement e, string value)
        {
            if (e != null)
            {
                if (e is TextBox)
                {
                    TextBox input = (TextBox)e;
                    input.Text = value;
                }
                else if (e is TextBlock)
                {
                    TextBlock output = (TextBlock)e;
                    output.Text = value;
                }
                else if (e is PivotItem)
                {
                    PivotItem pivotItem = (PivotItem)e;
                    pivotItem.Header = value;

                }
                else if (e is Button)
                {
                    Button button = (Button)e;
                    button.Content = value;
                }
                else if (e is ElranexButton)
                {
                    ElranexButton button = (ElranexButton)e;
                    button.ElranexButtonText = value;
                }
                else if (e is CheckBox)
                {
                    CheckBox checkBox = (CheckBox)e;
                    checkBox.Content = value;
                }
            }
        }


        /// <summary>
        /// Image elements go to setImageUrl, and TordaBexType or MediaElement go to setMediakUrl.
        /// Any other element is ignored.
        /// </summary>
        public void setElementUrl(string xName, string url)
        {

            UIElement e = getElement(xName);
            if (e is Image)
            {
                setImageUrl(e, url);
            }
            else if (e is TordaBexType || e is MediaElement)
            {
                setMediakUrl(e, xName, url);
            }

        }

        public void setImageUrl(UIElement e, string url)
        {
            // An empty string is treated like null and clears the image.
            if (string.IsNullOrEmpty(url))
                url = null;

            Image img = (Image)e;
            BitmapImage image = new BitmapImage();


            if (url != null)
            {
                // new Uri(string) accepts only absolute URIs and throws on a relative one. The
                // element must be an Image, or the cast above throws.
                image.UriSource = new Uri(url);
            }
            else
            {
                image.UriSource = null;
            }

            img.Source = image;
        }

        public void setMediakUrl(UIElement element, String name, String url)
        {

        }

        public void setLicense(String xName, String license)
        {
            
        }

        /**
        * 08/28/2014 - Added to set policies into ElranexPlaybackImpl
        */
        public void setPolicy(string xName, String json_policy)
        {
            // The policy is applied only when the named element is a MediaElement. It goes to the
            // control's playback implementation, so initialize must have run.
            UIElement element = getElement(xName);
            if (element is MediaElement)
            {
                control.sys.media.getPlaybackImpl().setPolicy(json_policy);
            }
        }

        /// <summary>
        /// Sets Value on a ProgressBar or Slider; other element types are ignored.
        /// </summary>
        public void setElementPosition(String xName, int position)
        {
            UIElement element = getElement(xName);
            if (element is ProgressBar)
            {
                ProgressBar m = (ProgressBar)element;
                m.Value = position;
            }
            else if (element is Slider)
            {
                Slider m = (Slider)element;
                m.Value = position;
            }
        }

        /// <summary>
        /// alt is kept in Tag as a fallback address. The element must be an Image. Each call adds
        /// another ImageFailed subscription.
        /// </summary>
        public void setImageAlt(string xName, string alt)
        {
            Image img = (Image)getElement(xName);
            img.Tag = alt;
            img.ImageFailed+=image_ImageFailed;
        }

        /// <summary>
        /// On a failed load, switches the image to the Tag address (relative or absolute) or to an
        /// empty bitmap. The handler unsubscribes itself first, so a failing fallback does not
        /// trigger it again. Errors while setting the fallback are swallowed.
        /// </summary>
        void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Image img = sender as Image;
            img.ImageFailed -= image_ImageFailed;

            if (img != null)
            {
                BitmapImage image = null;
                try
                {
                    if (img.Tag != null)
                    {
                        image = new BitmapImage(new Uri((string)img.Tag, UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        image = new BitmapImage();
                    }
                    img.Source = image;
                }
                catch{}
            }
        }

        /**
        * Due to a limitation in Luaj, native code must perform some or all of its logic in
        * a callback function. This va.
        *
        * @param text call by ref string - is populated from the UIElement in the UIContext with name specified
        * @param xName
        *            the name of the UIElement, so that it can be looked up
        */
        public void getElementText(String xName, out String text)
        {
            UIElement e = getElement(xName);
            getElementText(e, out text);
        }

        /**
 * Due to a limitation in Luaj, native code must perform some or all of its logic in
 * a callback function. This va.
 *
 * @param text call by ref string - is populated from the UIElement in the UIContext with name specified
 * @param xName
 *            the name of the UIElement, so that it can be looked up
 */
        public void getElementText(UIElement e, out String text)
        {
            // Defaults to "" for a null element or an unsupported type. A Button whose Content is
            // not a string reads as "".
            text = "";

            if (e != null)
            {
                if (e is TextBox)
                {
                    TextBox input = (TextBox)e;
                    text = input.Text;
                }
                else if (e is TextBlock)
                {
                    TextBlock output = (TextBlock)e;
                    text = output.Text;
                }
                else if (e is Button)
                {
                    Button button = (Button)e;
                    text = button.Content as string ?? "";
                }
                else if (e is ElranexButton)
                {
                    ElranexButton button = (ElranexButton)e;
                    text = button.ElranexButtonText;
                }
            }

            // Set on every path, including the "" default, so a waiting thread is always released.
            this.uiAccessCompleteEvent.Set();
        }

        public void getElementChecked(string xName, out bool isChecked)
        {
            UIElement e = getElement(xName);
            getElementChecked(e, out isChecked);
        }

        /// <summary>
        /// Reports a CheckBox's IsChecked value; any other element gives false.
        /// </summary>
        public void getElementChecked(UIElement e, out bool isChecked)
        {
            isChecked = false;

            if (e != null)
            {
                if (e is CheckBox)
                {
                    CheckBox checkBox = (CheckBox)e;
                    isChecked = checkBox.IsChecked.Value;
                }
            }

            this.uiAccessCompleteEvent.Set();
        }

        public void getElementPosition(String xName, out int position)
        {
            UIElement e = getElement(xName);
            getElementPosition(e, out position);
        }

        /// <summary>
        /// Slider and ProgressBar values are doubles; the int cast truncates toward zero, so 42.9
        /// reads as 42. Other elements give 0.
        /// </summary>
        public void getElementPosition(UIElement e, out int position)
        {
            position = 0;

            if (e != null)
            {
                if (e is ProgressBar)
                {
                    ProgressBar p = (ProgressBar)e;
                    position = (int)p.Value;
                }
                else if (e is Slider)
                {
                    Slider p = (Slider)e;
                    position = (int)p.Value;
                }
            }

            this.uiAccessCompleteEvent.Set();
        }

        public void getElementMinMax(String xName, out int value, bool min)
        {
            UIElement e = getElement(xName);
            getElementMinMax(e, out value, min);
        }

        /// <summary>
        /// min chooses Minimum over Maximum. Example: a Slider from 0 to 100 with min false gives
        /// 100. Non-Slider elements give 0.
        /// </summary>
        public void getElementMinMax(UIElement e, out int value, bool min)
        {
            value = 0;

            if (e != null && e is Slider)
            {
                Slider p = (Slider)e;
                if (min)
                {
                    value = (int)p.Minimum;
                }
                else
                {
                    value = (int)p.Maximum;
                }
            }

            this.uiAccessCompleteEvent.Set();
        }

        /// <summary>
        /// Commands go to the control's shared playback implementation, not to the named element.
        /// "pause" calls stop and "stop" calls close; other strings are ignored.
        /// </summary>
        public void setPlaybackState(string xName, string state)
        {
            UIElement element = getElement(xName);
            if (element is MediaElement || element is TordaBexType)
            {
                if (state == "play") 
                {
                    control.sys.media.getPlaybackImpl().start();
                }
                else if (state == "pause")
                {
                    control.sys.media.getPlaybackImpl().stop();
                }
                else if (state == "stop")
                {
                    control.sys.media.getPlaybackImpl().close();
                }
            }
        }

        /// <summary>
        /// Fills a ListPicker with the first text of each bound data row: array[1] of every row,
        /// which must be an LString. Example: rows whose array[1] are "A" and "B" give items
        /// ["A","B"]. A name with no data throws.
        /// </summary>
        private void loadPickerData(String uiElementName)
        {
            ListPicker listPicker = (ListPicker)getElement(uiElementName);

            ICollection<LTable> dataSet = SysBinding.getData(uiElementName);
            if (dataSet == null)
            {
                throw new Exception("data not found!");
            }
            String[] data = new String[dataSet.Count];
            int i = 0;
            foreach (LTable d in dataSet)
            {
                data[i++] = ((LString)d.array[1]).toNativeString();
            }

            listPicker.ItemsSource = data;
        }
        public void loadData(string uiElementName)
        {
        }

        /// <summary>
        /// The sender's Name is the action key, so the sender must be a named Control.
        /// </summary>
        public void ButtonClicked(Object sender, RoutedEventArgs e)
        {
            Control button = (Control)sender;
            SysBinding.fireAction(button.Name, "onclick");
        }

        /**
         * 11/6/2014 - Do not support row proxies in the platform, send the class reference
         * instead (which is now allowed to be gobal)
         */
        public void ButtonClicked(string sender, LTable rowProxy)
        {
            SysBinding.fireAction(sender, "onclick", rowProxy);
        }

        /**
         * Important note on the widget.onselect - the index value is required to be 1-based since this is the same
         * value given to Lua.
         */
        public void ListSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Example: clearing the selection gives SelectedIndex -1, which is sent as 0.
            ListBox listBox = (ListBox)sender;
            SysBinding.fireAction(listBox.Name, "onselect", listBox.SelectedIndex + 1);
        }

        /**
         * Important note on the widget.onselect - the index value is required to be 1-based since this is the same
         * value given to Lua.
         */
        public void ListPickerSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            ListPicker listBox = (ListPicker)sender;
            // Picker actions are keyed by the name plus ".default"; a picker named colors fires on
            // "colors.default".
            SysBinding.fireAction(listBox.Name + ".default", "onselect", listBox.SelectedIndex + 1);
        }

        public void sendForegroundEvent()
        {
            SysBinding.sendForegroundEvent();
        }

        public void sendBackgroundEvent()
        {
            SysBinding.sendBackgroundEvent();
        }

        /// <summary>
        /// Returns whatever SysBinding decides for the back key.
        /// </summary>
        public bool OnBackKeyPress()
        {
           return SysBinding.OnBackKeyPress();
        }
    }
}
