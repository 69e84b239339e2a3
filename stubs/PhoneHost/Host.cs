// Stands in for the phone's shell and touch screen: loads a part, creates its App (raising Launching) or
// a plain frame, navigates to the start page and runs the user's commands on it, printing what the phone
// would show outside the app (launchers, message boxes, toasts, tiles, Terminate) as HostRecords and
// WindowsRecords get it. Closing the app (back from the first page, or Terminate) ends the run.
// Commands: show, tap NAME, doubletap NAME, hold NAME (a context menu's entry is tapped by its header; a search box's tap touches its icon), text NAME [VALUE], select NAME INDEX, appbar TEXT, answer BUTTON (the
// open message box), back (an open message box it closes), go URI, pin URI (a secondary tile, as the user pins it), agent CLASS [MESSAGE-FILE], quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneHostRuntime;

namespace PhoneHost
{
    public sealed class Host
    {
        private static Host current;
        private readonly StringBuilder output = new StringBuilder();

        static Host()
        {
            HostRecords.Recorded += Record;
            WindowsRecords.Recorded += Record;
            MessageBox.Showing += (text, caption, button) =>
                Record("messagebox", (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text + " [" + button + "]");
            MessageBox.Answer = (text, caption, button) => current != null ? current.AnswerBox(text, caption, button) : MessageBoxResult.OK;
            Microsoft.Xna.Framework.GamerServices.Guide.Answer = (title, text, buttons) => current != null && current.Input != null ? (current.Choose(text, title, buttons) is int chosen && chosen >= 0 ? chosen : (int?)null)
                : (HostRecords.Answer != null ? HostRecords.Answer("Guide.MessageBox") : null) as int?;
        }

        private static void Record(string kind, string text)
        {
            Host host = current;
            if (host != null) lock (host.output) host.output.AppendLine("[" + kind + "] " + text);
        }

        public Assembly Part { get; private set; }
        public Application App { get; private set; }
        public PhoneApplicationFrame Frame { get; private set; }
        public object Page { get { return Frame != null ? Frame.Content : null; } }
        public bool Quit { get { return quit || (App != null && (App.IsTerminated || closed)); } }

        /// <summary>Where the user's answer to a plain message box is read from, and where what was printed
        /// goes meanwhile; without Input a plain message box answers OK.</summary>
        public TextReader Input { get; set; }
        public TextWriter Output { get; set; }

        /// <summary>Where the command was run: a file that a command names is taken from there, as the settings' files are.</summary>
        public string Folder { get; set; }

        private bool quit, closed;
        private string openBox;
        private System.Threading.Tasks.Task<string> typed;
        private int uiThread;
        /// <summary>A box that the app opened off the UI thread (its buttons the task's state): it waits for the user's lines that the host's loop reads.</summary>
        private volatile System.Threading.Tasks.TaskCompletionSource<int?> waiting;

        /// <summary>Loads the part, starts its app and navigates to the start page (default /MainPage.xaml).</summary>
        public string Start(string part, string startUri = null)
        {
            current = this;
            uiThread = Environment.CurrentManagedThreadId;
            PhoneOS.Apply();
            Run(delegate
            {
                Part = LoadPart(part);
                Application.StartAssembly = Part;
                Deploy(Part);
                Type appType = Part.GetTypes().Where(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract)
                    .OrderBy(t => t.Name == "App" ? 0 : 1).FirstOrDefault();
                App = appType != null ? (Application)Activator.CreateInstance(appType) : new Application();
                App.Exit += delegate { closed = true; };
                foreach (PhoneApplicationService service in App.ApplicationLifetimeObjects.OfType<PhoneApplicationService>()) service.Launch();
                App.RaiseStartup();

                Frame = AppFrame();
                if (Frame == null)
                {
                    Frame = new PhoneApplicationFrame();
                    App.RootVisual = Frame;
                }
                if (Frame.Content == null && Frame.Source == null && (startUri != null || XamlResources.ClassOf(Part, "MainPage.xaml") != null))
                    Frame.Navigate(new Uri(startUri ?? "/MainPage.xaml", UriKind.Relative));
            });
            return Take();
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Execute(string line)
        {
            string[] words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            // while a box that the app opened off the UI thread waits, the user's line goes to it alone
            System.Threading.Tasks.TaskCompletionSource<int?> box = waiting;
            if (box != null)
            {
                int? chosen;
                if (BoxCommand(line, (string[])box.Task.AsyncState, out chosen))
                {
                    waiting = null;
                    openBox = null;
                    box.SetResult(chosen);
                    // the app's answer to it runs on as a command's does
                    Run(delegate { });
                }
                return Take();
            }
            string command = words[0].ToLowerInvariant();
            string arg = words.Length > 1 ? (words.Length > 2 ? words[1] + " " + words[2] : words[1]) : null;
            Run(delegate
            {
                switch (command)
                {
                    case "show": Show(); break;
                    case "tap": Tap(arg); break;
                    case "doubletap": Named(words, 2).RaiseDoubleTap(); break;
                    case "hold": Named(arg != null ? new[] { command, arg } : words, 2).RaiseHold(); break;
                    case "text": TypeText(Enabled(Named(words, 2)), words.Length > 2 ? words[2] : ""); break;
                    case "select": SetProperty(Row(Enabled(Named(words, 3)), int.Parse(words[2])), int.Parse(words[2]), "SelectedIndex"); break;
                    case "appbar": AppBar(arg); break;
                    case "answer": Answer(arg); break;
                    // the Back key closes an open message box (as its cancel) before it reaches the page
                    case "back": if (CustomMessageBox.OpenBoxes.Count > 0) CustomMessageBox.OpenBoxes.Last().Dismiss(); else Frame.PressBack(); break;
                    case "go": Frame.Navigate(new Uri(arg, UriKind.RelativeOrAbsolute)); break;
                    case "tombstone": Tombstone(); break;
                    case "pin": ShellTile.Create(new Uri(arg, UriKind.Relative), new StandardTileData()); break;
                    case "agent": Agent(arg); break;
                    case "quit": quit = true; break;
                    default: Print("unknown command: " + command); break;
                }
            });
            return Take();
        }

        /// <summary>The user's next line from Input (null at its end). Until it is typed the phone's loop runs on, as the
        /// phone's does while the user looks at the screen, and what the app prints meanwhile goes to Output; an open
        /// message box holds the loop (modal).</summary>
        public string ReadLine(bool modal = false)
        {
            while (true)
            {
                if (typed == null) typed = Input.ReadLineAsync();
                if (modal || typed.Wait(50)) break;
                if (!Quit) Run(delegate { });
                if (Output != null) Output.Write(Take());
                if (Quit) return null;
            }
            string line = typed.Result;
            typed = null;
            return line;
        }

        public static Assembly LoadPart(string part)
        {
            if (File.Exists(part) && part.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                return Assembly.LoadFrom(Path.GetFullPath(part));
            string name = part.TrimEnd('/', '\\');
            string folder = FindUp(name);
            if (folder != null)
            {
                string project = Directory.GetFiles(folder, "*.csproj").FirstOrDefault();
                if (project == null) throw new FileNotFoundException("No project in " + folder + ".");
                XElement assemblyName = XDocument.Load(project).Descendants("AssemblyName").FirstOrDefault();
                name = assemblyName != null ? assemblyName.Value.Trim() : Path.GetFileNameWithoutExtension(project);
            }
            return Assembly.Load(new AssemblyName(name));
        }

        /// <summary>The application's package: the part and the assemblies it brings (not the runtime's nor the host's).</summary>
        private static void Deploy(Assembly part)
        {
            Deployment.Current.EntryPointAssembly = part.GetName().Name;
            Deployment.Current.Parts.Clear();
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            HashSet<string> host = new HashSet<string>(typeof(Host).Assembly.GetReferencedAssemblies().Select(a => a.Name));
            HashSet<string> seen = new HashSet<string>();
            Queue<Assembly> queue = new Queue<Assembly>(new[] { part });
            while (queue.Count > 0)
            {
                Assembly assembly = queue.Dequeue();
                if (!seen.Add(assembly.GetName().Name)) continue;
                Deployment.Current.Parts.Add(new AssemblyPart { Source = assembly.GetName().Name + ".dll" });
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (host.Contains(reference.Name) || seen.Contains(reference.Name)) continue;
                    Assembly loaded;
                    try { loaded = Assembly.Load(reference); }
                    catch (Exception) { continue; }
                    if (string.IsNullOrEmpty(loaded.Location) || Path.GetDirectoryName(loaded.Location) == runtime) continue;
                    queue.Enqueue(loaded);
                }
            }
            // The phone makes every app's isolated store with the Shared/ShellContent folder (for tile images).
            using (System.IO.IsolatedStorage.IsolatedStorageFile store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory("Shared/ShellContent");
            // The package's manifest, which apps also open by a relative path, is where the host runs: the app's data folder.
            System.Windows.Resources.StreamResourceInfo manifest = Application.GetResourceStream(new Uri("WMAppManifest.xml", UriKind.Relative));
            if (manifest != null)
                using (Stream from = manifest.Stream, to = File.Create(Path.Combine(Path.GetDirectoryName(Windows.Storage.ApplicationData.Current.LocalFolder.Path), "WMAppManifest.xml"))) from.CopyTo(to);
        }

        private static string FindUp(string folder)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, folder);
                    if (Directory.Exists(candidate) && Directory.GetFiles(candidate, "*.csproj").Length > 0) return candidate;
                }
            }
            return null;
        }

        // ---- commands ----

        private void Show()
        {
            FrameworkElement page = Page as FrameworkElement;
            if (page == null)
            {
                Print("page: (none)");
            }
            else
            {
                string flow = page.FlowDirection == FlowDirection.RightToLeft ? " RightToLeft" : "";
                Print("page: " + page.GetType().FullName + " " + (Frame.CurrentSource != null ? Frame.CurrentSource.OriginalString : "") + flow);
                ShowTree(page, "  ", page.Visibility != Visibility.Collapsed);
                PhoneApplicationPage phonePage = page as PhoneApplicationPage;
                if (phonePage != null && phonePage.ApplicationBar != null)
                {
                    foreach (IApplicationBarMenuItem item in phonePage.ApplicationBar.Buttons) Print("  appbar button: " + item.Text + (item.IsEnabled ? "" : " (disabled)"));
                    foreach (IApplicationBarMenuItem item in phonePage.ApplicationBar.MenuItems) Print("  appbar menu: " + item.Text + (item.IsEnabled ? "" : " (disabled)"));
                }
            }
            foreach (Popup popup in Popup.OpenPopups)
            {
                Print("popup: " + (popup.Child != null ? popup.Child.GetType().FullName : "(empty)"));
                if (popup.Child != null) ShowTree(popup.Child, "  ", true);
            }
            if (openBox != null) Print("messagebox: " + openBox);
            foreach (CustomMessageBox box in CustomMessageBox.OpenBoxes)
            {
                Print("messagebox: " + (box.Caption ?? box.Title) + ": " + box.Message + " [" + string.Join(", ", new[] { BoxButton(box.LeftButtonContent, box.IsLeftButtonEnabled), BoxButton(box.RightButtonContent, box.IsRightButtonEnabled) }.Where(b => b != null)) + "]");
                if (box.Content is UIElement) ShowTree(box, "  ", true);
            }
            if (App != null && App.IsTerminated) Print("app: terminated");
        }

        private static string BoxButton(object content, bool enabled)
        {
            return content == null ? null : content + (enabled ? "" : " (disabled)");
        }

        private static string Describe(FrameworkElement element)
        {
            StringBuilder sb = new StringBuilder();
            PropertyInfo text = element.GetType().GetProperty("Text", typeof(string));
            if (text != null) sb.Append(" text=\"" + text.GetValue(element) + "\"");
            // a web browser's page (one given as text, as the app wrote it)
            MethodInfo page = element.GetType().GetMethod("SaveToString", Type.EmptyTypes);
            if (page != null) sb.Append(" page=\"" + page.Invoke(element, null) + "\"");
            ContentControl content = element as ContentControl;
            // a pivot's page by its header, as the pivot's header strip shows it
            if (element is PivotItem) sb.Append(" header=\"" + Header((PivotItem)element) + "\"");
            else if (content != null && content.Content != null)
                sb.Append(" content=\"" + (content.Content is UIElement ? content.Content.GetType().Name : content.Content.ToString()) + "\"");
            ToggleButton toggle = element as ToggleButton;
            if (toggle != null) sb.Append(" checked=" + (toggle.IsChecked.HasValue ? toggle.IsChecked.Value.ToString() : "null"));
            PropertyInfo isChecked = toggle == null ? element.GetType().GetProperty("IsChecked") : null;
            if (isChecked != null) sb.Append(" checked=" + isChecked.GetValue(element));
            ItemsControl items = element as ItemsControl;
            if (items != null) sb.Append(" items=" + Count(items));
            PropertyInfo selected = element.GetType().GetProperty("SelectedItem");
            // a picker's item of its own shows its content, a pivot's page its header
            object item = selected != null ? selected.GetValue(element) : null;
            if (item != null) sb.Append(" selected=\"" + (item is ListPickerItem ? ((ListPickerItem)item).Content : item is PivotItem ? Header((PivotItem)item) : item) + "\"");
            DateTimePickerBase picker = element as DateTimePickerBase;
            if (picker != null) sb.Append(" value=\"" + picker.ValueString + "\"");
            Slider range = element as Slider;
            if (range != null) sb.Append(" value=" + range.Value.ToString("0.##", CultureInfo.InvariantCulture) + " of " + range.Minimum.ToString("0.##", CultureInfo.InvariantCulture) + ".." + range.Maximum.ToString("0.##", CultureInfo.InvariantCulture));
            if (element.Visibility == Visibility.Collapsed) sb.Append(" collapsed");
            if (element is Control && !((Control)element).IsEnabled) sb.Append(" disabled");
            return sb.ToString();
        }

        /// <summary>A pivot page's header as the header strip shows it: its text, or the text of the element given as header.</summary>
        private static object Header(PivotItem item)
        {
            FrameworkElement header = item.Header as FrameworkElement;
            return header != null ? string.Join(" ", Texts(header)) : item.Header;
        }

        /// <summary>Prints the root's descendants: named elements and buttons, and the text that the page shows
        /// (unnamed text, rich text, list rows on a line each), each indented under the element it is in.</summary>
        private void ShowTree(UIElement root, string indent, bool shown, bool inRow = false)
        {
            ItemsControl list = root as ItemsControl;
            foreach (UIElement child in root.TreeChildren)
            {
                FrameworkElement element = child as FrameworkElement;
                bool visible = shown && child.Visibility != Visibility.Collapsed;
                bool row = list != null && list.Containers.Contains(child);
                string line = element == null ? null
                    : !string.IsNullOrEmpty(element.Name) || element is ButtonBase || element is WebBrowser ? element.Name + " (" + element.GetType().Name + ")" + Describe(element)
                    : !visible || (inRow && !row) ? null
                    : Quote(row ? string.Join(" | ", Texts(element)) : ShownText(element) ?? "");
                if (line != null) Print(indent + line);
                string inner = line != null ? indent + "  " : indent;
                RichTextBox rich = child as RichTextBox;
                if (rich != null && visible)
                    foreach (string text in rich.Blocks.Select(b => Quote(b.PlainText)).Where(t => t != null)) Print(inner + text);
                // a named row (a pivot's page) prints its own elements, not one line of texts
                ShowTree(child, inner, visible, inRow || (row && (element == null || string.IsNullOrEmpty(element.Name))));
            }
        }

        /// <summary>The text an element shows itself: a text block's text, or an item shown as text.</summary>
        private static string ShownText(FrameworkElement element)
        {
            PropertyInfo text = element.GetType().GetProperty("Text", typeof(string));
            string value = text != null ? (string)text.GetValue(element) : null;
            ContentPresenter presenter = element as ContentPresenter;
            ContentControl control = element as ContentControl;
            if (presenter != null && presenter.ContentTemplate == null && !(presenter.Content is UIElement)) value = Convert.ToString(presenter.Content);
            if (control != null && control.ContentTemplate == null && !(control.Content is UIElement)) value = Convert.ToString(control.Content);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>The texts that the element and the visible elements below it show.</summary>
        private static IEnumerable<string> Texts(FrameworkElement element)
        {
            return Elements(element).Select(ShownText).Where(t => t != null);
        }

        private static string Quote(string text)
        {
            text = text.Trim();
            return text.Length == 0 ? null : "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
        }

        /// <summary>The elements below the root that are not collapsed (nor inside a collapsed one).</summary>
        private static IEnumerable<FrameworkElement> Elements(UIElement root)
        {
            if (root.Visibility == Visibility.Collapsed) yield break;
            FrameworkElement fe = root as FrameworkElement;
            if (fe != null) yield return fe;
            foreach (UIElement child in root.TreeChildren)
                foreach (FrameworkElement e in Elements(child))
                    yield return e;
        }

        /// <summary>What the user sees on top first: the open message boxes, then the open popups, then the page.</summary>
        private IEnumerable<UIElement> Screens()
        {
            return CustomMessageBox.OpenBoxes.Reverse().Cast<UIElement>().Concat(Popup.OpenPopups.Reverse().Select(p => p.Child))
                .Concat(new[] { Page as UIElement }).Where(e => e != null);
        }

        private UIElement Named(string[] words, int count)
        {
            if (words.Length < count) throw new CommandError("usage: " + words[0] + (count == 2 ? " NAME" : " NAME VALUE"));
            return Named(words[1]);
        }

        private UIElement Named(string name)
        {
            // PARENT.CHILD: an element inside a named control (names hold no spaces; a text may end in a dot)
            int dot = name.IndexOf('.');
            if (dot > 0 && dot < name.Length - 1 && name.IndexOf(' ') < 0)
                return Elements(Named(name.Substring(0, dot))).FirstOrDefault(e => e.Name == name.Substring(dot + 1))
                    ?? throw new CommandError("no element named " + name);
            foreach (UIElement screen in Screens())
            {
                UIElement found = Elements(screen).FirstOrDefault(e => e.Name == name)
                    // a button the code made without a name is tapped by what it shows
                    ?? Elements(screen).OfType<ButtonBase>().FirstOrDefault(b => string.IsNullOrEmpty(b.Name) && b.Content != null && b.Content.ToString() == name)
                    // else an element without a name by the text it shows (a list's row) or by its type (a box the code made)
                    ?? Elements(screen).FirstOrDefault(e => string.IsNullOrEmpty(e.Name) && (ShownText(e) == name || e.GetType().Name == name));
                if (found != null) return found;
            }
            FrameworkElement page = Page as FrameworkElement;
            UIElement named = page != null ? page.FindName(name) as UIElement : null;
            for (UIElement e = named; e != null; e = e.TreeParent)
                if (e.Visibility == Visibility.Collapsed) named = null;
            if (named == null) throw new CommandError("no element named " + name);
            return named;
        }

        /// <summary>Taps the element or rich-text link of that name (or a button or link by its text).</summary>
        private void Tap(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new CommandError("usage: tap NAME");
            Hyperlink link = Screens().SelectMany(s => Elements(s)).OfType<RichTextBox>().SelectMany(r => r.Blocks.OfType<Paragraph>())
                .SelectMany(p => Links(p.Inlines)).FirstOrDefault(l => l.Name == name || l.PlainText == name);
            // an entry of an open context menu by its header
            Microsoft.Phone.Controls.MenuItem entry = Screens().SelectMany(s => Elements(s)).Select(e => ContextMenuService.GetContextMenu(e))
                .Where(m => m != null && m.IsOpen).SelectMany(m => m.Items.OfType<Microsoft.Phone.Controls.MenuItem>()).FirstOrDefault(i => string.Concat(i.Header) == name);
            if (link != null) link.RaiseClick();
            else if (entry != null) entry.RaiseTap();
            // a text box with an action icon (a search box) is tapped on its icon
            else if (Named(name) is PhoneTextBox) ((PhoneTextBox)Named(name)).RaiseActionIconTapped();
            else Named(name).RaiseTap();
        }

        private static IEnumerable<Hyperlink> Links(IEnumerable<Inline> inlines)
        {
            foreach (Span span in inlines.OfType<Span>())
            {
                if (span is Hyperlink) yield return (Hyperlink)span;
                foreach (Hyperlink inner in Links(span.Inlines)) yield return inner;
            }
        }

        /// <summary>Answers the open message box by one of its buttons: the toolkit's box by its button's text.</summary>
        private void Answer(string button)
        {
            CustomMessageBox box = CustomMessageBox.OpenBoxes.LastOrDefault();
            if (box == null) throw new CommandError("no message box is open");
            CustomMessageBoxResult result = string.Equals(button, Convert.ToString(box.LeftButtonContent), StringComparison.OrdinalIgnoreCase) ? CustomMessageBoxResult.LeftButton
                : string.Equals(button, Convert.ToString(box.RightButtonContent), StringComparison.OrdinalIgnoreCase) ? CustomMessageBoxResult.RightButton
                : throw new CommandError("the message box has no button " + button);
            if (!(result == CustomMessageBoxResult.LeftButton ? box.IsLeftButtonEnabled : box.IsRightButtonEnabled)) throw new CommandError(button + " is disabled");
            box.Dismiss(result);
        }

        /// <summary>A plain message box holds the app until the user answers it: meanwhile the host reads the user's
        /// commands (show, answer BUTTON, back, quit).</summary>
        private MessageBoxResult AnswerBox(string text, string caption, MessageBoxButton button)
        {
            if (Input == null) return MessageBoxResult.OK;
            string[] buttons = button == MessageBoxButton.OKCancel ? new[] { "OK", "Cancel" } : new[] { "OK" };
            int? chosen = Choose(text, caption, buttons);
            return chosen < 0 ? MessageBoxResult.Cancel : chosen.HasValue ? (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), buttons[chosen.Value]) : MessageBoxResult.None;
        }

        /// <summary>The index of the button that the user answers the box with (-1: the Back key; null: quit, no more input,
        /// or an app that has terminated, which asks nothing more).</summary>
        private int? Choose(string text, string caption, string[] buttons)
        {
            string shown = (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text + " [" + string.Join(", ", buttons) + "]";
            if (Environment.CurrentManagedThreadId != uiThread)
            {
                if (Quit) return null;
                // opened off the UI thread: the host's loop reads on and hands the user's lines to the box (Execute), which closes it
                System.Threading.Tasks.TaskCompletionSource<int?> box = new System.Threading.Tasks.TaskCompletionSource<int?>(buttons);
                waiting = box;
                openBox = shown;
                return box.Task.Result;
            }
            openBox = shown;
            try
            {
                while (true)
                {
                    if (Output != null) Output.Write(Take());
                    string line = Quit ? null : ReadLine(true);
                    if (line == null) return null;
                    int? chosen;
                    if (BoxCommand(line, buttons, out chosen)) return chosen;
                }
            }
            finally
            {
                openBox = null;
            }
        }

        /// <summary>Runs the user's line at an open box (show, answer BUTTON, back, quit); true when it closes the box.</summary>
        private bool BoxCommand(string line, string[] buttons, out int? chosen)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            int answer = words.Length > 1 ? Array.FindIndex(buttons, b => string.Equals(b, words[1].Trim(), StringComparison.OrdinalIgnoreCase)) : -1;
            chosen = command == "answer" && answer >= 0 ? answer : command == "back" ? -1 : (int?)null;
            if (command == "show") Show();
            else if (command == "quit") quit = true;
            else if (chosen == null && command != "") Print("error: a message box is open: answer " + string.Join(" or ", buttons));
            return chosen != null || command == "quit";
        }

        /// <summary>The user leaves the app (the Start key) and the phone ends its process, keeping the app's stores; on the
        /// user's return it starts the app again, raises Activated (instance not preserved) and goes back to the page left.</summary>
        private void Tombstone()
        {
            Uri uri = Frame.CurrentSource;
            Uri[] back = Frame.BackStack.Select(e => e.Source).Reverse().ToArray();
            Page page = Frame.Content as Page;
            if (page != null) page.NavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(null, new Uri("app://external/"), System.Windows.Navigation.NavigationMode.New, false));
            foreach (PhoneApplicationService service in App.ApplicationLifetimeObjects.OfType<PhoneApplicationService>()) service.Deactivate(DeactivationReason.ApplicationAction);
            HostRecords.Add("app", "tombstoned");
            App = (Application)Activator.CreateInstance(App.GetType());
            App.Exit += delegate { closed = true; };
            foreach (PhoneApplicationService service in App.ApplicationLifetimeObjects.OfType<PhoneApplicationService>()) service.Activate(false);
            App.RaiseStartup();
            Frame = AppFrame() ?? throw new InvalidOperationException("The app has no frame.");
            Frame.NavigationService.Resume(uri, back);
        }

        /// <summary>The app's frame: its root visual, else a frame property of the App (the template's static RootFrame).</summary>
        private PhoneApplicationFrame AppFrame()
        {
            return App.RootVisual as PhoneApplicationFrame ?? App.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(p => typeof(PhoneApplicationFrame).IsAssignableFrom(p.PropertyType))
                .Select(p => p.GetValue(App) as PhoneApplicationFrame).FirstOrDefault(f => f != null);
        }

        /// <summary>Puts the text in the element; into a text box the phone's keyboard types it, a key press a character
        /// (KeyDown and KeyUp, the character in the box between them; "\n" is the Enter key); a slider is dragged to the
        /// value (its manipulation starts and completes).</summary>
        private static void TypeText(UIElement element, string value)
        {
            RangeBase range = element as RangeBase;
            if (range != null)
            {
                range.RaiseManipulation(new System.Windows.Input.ManipulationStartedEventArgs(), null, null);
                range.Value = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                range.RaiseManipulation(null, null, new System.Windows.Input.ManipulationCompletedEventArgs());
                return;
            }
            TextBox box = element as TextBox;
            if (element is DateTimePickerBase)
            {
                // A date or time picked
                ((DateTimePickerBase)element).Value = DateTime.Parse(value, CultureInfo.InvariantCulture);
                return;
            }
            if (box == null)
            {
                SetProperty(element, value, "Text", "Password");
                return;
            }
            // what the box holds is erased as the user does it, by the Back key
            for (int n = box.Text.Length; n > 0 && box.Text.Length > 0; n--)
                box.RaiseKey(Key.Back, 8, () => box.Text = box.Text.Substring(0, box.Text.Length - 1));
            foreach (char c in value.Replace("\\n", "\n"))
            {
                Key key = c == '\n' ? Key.Enter : c >= '0' && c <= '9' ? Key.D0 + (c - '0') : char.IsLetter(c) && c < 128 ? Key.A + (char.ToUpperInvariant(c) - 'A') : Key.Unknown;
                box.RaiseKey(key, char.ToUpperInvariant(c), () => { if (c != '\n' || box.AcceptsReturn) box.Text += c; });
            }
        }

        private static void SetProperty(UIElement element, object value, params string[] names)
        {
            foreach (string name in names)
            {
                PropertyInfo pi = element.GetType().GetProperty(name);
                if (pi != null && pi.CanWrite)
                {
                    pi.SetValue(element, value);
                    return;
                }
            }
            throw new CommandError(element.GetType().Name + " has no " + string.Join(" or ", names));
        }

        private static int Count(ItemsControl items)
        {
            return items.ItemsSource != null ? items.ItemsSource.Cast<object>().Count() : items.Items.Count;
        }

        /// <summary>The touch screen selects only a row that the list has.</summary>
        private static UIElement Row(UIElement element, int index)
        {
            if (element is ItemsControl && (index < 0 || index >= Count((ItemsControl)element))) throw new CommandError(((FrameworkElement)element).Name + " has no row " + index);
            return element;
        }

        /// <summary>The touch screen reaches a control only while it is enabled.</summary>
        private static UIElement Enabled(UIElement element)
        {
            if (element is Control && !((Control)element).IsEnabled) throw new CommandError(((Control)element).Name + " is disabled");
            return element;
        }

        private void AppBar(string text)
        {
            PhoneApplicationPage page = Page as PhoneApplicationPage;
            IApplicationBar bar = page != null ? page.ApplicationBar : null;
            if (bar == null) throw new CommandError("the page has no application bar");
            object item = bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>())
                .FirstOrDefault(i => string.Equals(((IApplicationBarMenuItem)i).Text, text, StringComparison.OrdinalIgnoreCase));
            if (item == null) throw new CommandError("no application bar item " + text);
            // a menu item is reached by opening the menu (the app's handler may update the items), which closes after the tap
            ApplicationBar menu = bar.MenuItems.Contains(item) ? bar as ApplicationBar : null;
            if (menu != null) menu.SetMenuVisible(true);
            try
            {
                if (!((IApplicationBarMenuItem)item).IsEnabled) throw new CommandError("the application bar item " + text + " is disabled");
                MethodInfo tap = item.GetType().GetMethod("Tap", Type.EmptyTypes);
                tap.Invoke(item, null);
            }
            finally
            {
                if (menu != null) menu.SetMenuVisible(false);
            }
        }

        private void Agent(string arg)
        {
            // CLASS [MESSAGE-FILE]: a network message (three lines of hex: digest, header, body) invokes the agent with it.
            string[] parts = arg.Split(' ');
            string className = parts[0];
            Type type = Part.GetTypes().FirstOrDefault(t => t.FullName == className || t.Name == className);
            if (type == null) throw new CommandError("no class " + className + " in " + Part.GetName().Name);
            object agent = Activator.CreateInstance(type, true);
            Windows.ApplicationModel.Background.IBackgroundTask task = agent as Windows.ApplicationModel.Background.IBackgroundTask;
            if (task != null)
            {
                // A background task runs as the phone's task host runs it, under its registration when it has one.
                Print("agent " + type.FullName + ".Run");
                new BackgroundTaskRun(Windows.ApplicationModel.Background.BackgroundTaskRegistration.AllTasks.Values
                    .OfType<Windows.ApplicationModel.Background.BackgroundTaskRegistration>().FirstOrDefault(r => r.TaskEntryPoint == type.FullName)).Run(task);
                return;
            }
            if (agent is Microsoft.Phone.Scheduler.ScheduledTaskAgent && Microsoft.Phone.Scheduler.ScheduledActionService.AgentIsOff)
                throw new CommandError("the task of " + type.FullName + " is off: the agent aborted, and its app has not scheduled it again");
            MethodInfo run = type.GetMethod("OnInvoke", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? type.GetMethod("Run", BindingFlags.Public | BindingFlags.Instance)
                ?? type.GetMethod("Boot", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (run == null) throw new CommandError(className + " has no OnInvoke, Run or Boot");
            object[] args = run.GetParameters().Select(p => parts.Length > 1 && p.ParameterType.IsAssignableFrom(typeof(Microsoft.Phone.NetworkOperators.IncomingMobileNetworkMessageTask))
                ? NetworkMessage(className, Path.Combine(Folder ?? "", parts[1])) : ArgumentFor(p.ParameterType, className)).ToArray();
            Print("agent " + type.FullName + "." + run.Name);
            run.Invoke(agent, args);
        }

        private static object NetworkMessage(string name, string file)
        {
            byte[][] hex = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => Convert.FromHexString(l.Trim())).ToArray();
            if (hex.Length != 3) throw new CommandError(file + " holds no digest, header and body lines");
            return new Microsoft.Phone.NetworkOperators.IncomingMobileNetworkMessageTask(name, hex[0], hex[1], hex[2]);
        }

        /// <summary>A task object for an agent's entry: the parameter's type or a concrete one deriving from it.</summary>
        private static object ArgumentFor(Type type, string name)
        {
            IEnumerable<Type> candidates = new[] { type }.Concat(AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                .Where(t => type.IsAssignableFrom(t)));
            foreach (Type t in candidates.Where(t => !t.IsAbstract && !t.IsInterface))
            {
                ConstructorInfo byName = t.GetConstructor(new[] { typeof(string) });
                if (byName != null) return byName.Invoke(new object[] { name });
                ConstructorInfo plain = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (plain != null) return plain.Invoke(null);
            }
            return null;
        }

        // ---- running ----

        /// <summary>Runs what is due on the host's loop, the action, then the loop until it is idle; what goes wrong is printed.</summary>
        private void Run(Action action)
        {
            // The thread that runs the commands is the phone's UI thread: awaits there resume on the loop.
            DispatcherLoop.Current.AttachToCurrentThread();
            if (!(SynchronizationContext.Current is DispatcherSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            Pump();
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
            Pump();
        }

        private void Pump()
        {
            DispatcherLoop loop = DispatcherLoop.Current;
            int idle = 0;
            for (int round = 0; round < 100 && idle < 3; round++)
            {
                int ran;
                try
                {
                    ran = loop.Pump();
                }
                catch (Exception e)
                {
                    Report(e);
                    ran = 1;
                }
                if (ran > 0) idle = 0;
                else
                {
                    idle++;
                    Thread.Sleep(20);
                }
            }
        }

        private void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (e is CommandError) Print("error: " + e.Message);
            else if (App != null) App.RaiseUnhandledException(e);
            else Print("unhandled: " + e.GetType().Name + ": " + e.Message);
        }

        private sealed class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        private void Print(string line)
        {
            lock (output) output.AppendLine(line);
        }

        private string Take()
        {
            lock (output)
            {
                string text = output.ToString();
                output.Clear();
                return text;
            }
        }
    }
}
