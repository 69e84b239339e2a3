/*
 * Holds a list of radio menu items and drives its loading through a small state machine.
 * Subclasses plug into that machine through Load and Parse. Activate runs the step for the current
 * state, and Proceed moves the state on by one and then calls Activate. A subclass that finishes a
 * step therefore calls Proceed or DisplayMenu to move on, and DisplayMenu raises Completed and
 * pushes the state to Complete. The Add, Remove and RemoveFromBack methods edit the list in place,
 * respect an optional item cap and raise Updated unless told not to, while Save writes the list as
 * XML to isolated storage or to a settings property, chosen by the kind of URI.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Xml.Serialization;
using Mirovia.Radio.Pages;
using Platform;
using System.Collections.Generic;
using System.Diagnostics;
using Mirovia.Radio;


namespace Mirovia.Controller.Menu
{
    public abstract class MenuController
    {
        /// <summary>
        /// None is the start state. Error is reached only when a subclass sets it; after that,
        /// Proceed leaves it unchanged and each Activate shows the network error again.
        /// </summary>
        public enum MenuState {None, Loading, Parsing, Complete, Error}; 
        /// <summary>
        /// Read and written only through RadioMenuState, so every real change raises
        /// MenuStateChanged.
        /// </summary>
        MenuController.MenuState mMenuState;
        /// <summary>
        /// Stays null until a subclass loads or parses a list. Most editing methods then do
        /// nothing, but RemoveAll and RemoveFromBack need it to be set.
        /// </summary>
        protected List<RadioMenuItem> mMenuItemList;
        protected string mTitle;
        protected string mMenuURL;
        protected string mSaveURL;
        /// <summary>
        /// Zero or any negative value, including the default -1, means no cap. A positive value
        /// limits Add and AddToFront, which evict the last item first.
        /// </summary>
        protected int mMaxItems;
        protected int mIgnoreErrorsOnLoad;

        public int MaxItems
        {
            get {return mMaxItems;}
            set 
            {
                // Lowering the cap trims the list from the back straight away without raising
                // Updated. For example, five items with MaxItems = 3 drops the last two.
                mMaxItems = value;
                if (mMaxItems > 0)
                {
                    while (mMenuItemList != null && (mMenuItemList.Count > mMaxItems))
                    {
                        RemoveFromBack(false);
                    }
                }
            }
        }
        /// <summary>
        /// When true, DisplayMenu sorts the list by title just before raising Completed.
        /// </summary>
        public bool SortList {get;set;}

        /// <summary>
        /// Each subclass starts fetching its list here. Activate calls it in both the None and
        /// Loading states, so activating again while loading starts the fetch over.
        /// </summary>
        public abstract int Load();
        /// <summary>
        /// Turns fetched data into items; Activate calls it only in the Parsing state.
        /// </summary>
        public abstract int Parse();
        
        
        /// <summary>
        /// Raised by DisplayMenu. Sorting only happens when this event has at least one subscriber.
        /// </summary>
        public event EventHandler Completed;
        /// <summary>
        /// Raised by the list-editing methods unless their bThrowUpdate argument is false.
        /// </summary>
        public event EventHandler Updated;
        public event EventHandler MenuStateChanged;

        public MenuController()
        {
            RadioMenuState = MenuState.None;
            // -1 leaves the list uncapped until MaxItems is set.
            mMaxItems = -1;
        }
            public MenuController(string title, string url)
        {
            RadioMenuState = MenuState.None;
            mTitle = title;
            mMenuURL = url;
            mMaxItems = -1;
        }

        public string Title
        {
            get {return mTitle;}
        }
        
        public List<RadioMenuItem> MenuItemList
        {
            get {return mMenuItemList;}
        }

        public MenuController.MenuState RadioMenuState
        {
            get {return mMenuState;}
            set 
            {
                // Assigning the state it already has raises nothing.
                if (mMenuState != value)
                {
                    mMenuState = value;
                    if (MenuStateChanged != null)
                        MenuStateChanged(this, new EventArgs());
                }
            }
        }

        public int Count
        {
            get 
            {
                // Returns -1 when there is no list yet, which keeps it apart from an empty list
                // (0).
                return mMenuItemList == null?-1:mMenuItemList.Count;
            }
        }

        /// <summary>
        /// Returns the subclass result for Load or Parse. It returns -1 for Complete, Error or any
        /// other state, and for Error it also shows the network error.
        /// </summary>
        public int Activate()
        {
            switch (RadioMenuState)
            {
                case MenuState.None:
                    return Load();
                case MenuState.Loading:
                    return Load();
                case MenuState.Parsing:
                    return Parse();
                case MenuState.Complete:
                   return -1;
                case MenuState.Error:
                    DisplayError();
                   return -1;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Moves one step along None, Loading, Parsing, Complete, while Complete and Error stay
        /// put. The step for the new state runs at once: a subclass in Loading that calls Proceed
        /// has its Parse called before Proceed returns.
        /// </summary>
        public void Proceed()
        {
            switch (RadioMenuState)
            {
                case MenuState.None:
                    RadioMenuState = MenuState.Loading;
                    break;
                case MenuState.Loading:
                    RadioMenuState = MenuState.Parsing;
                    break;
                case MenuState.Parsing:
                      RadioMenuState = MenuState.Complete;
                    break;
                case MenuState.Complete:
                    break;
                case MenuState.Error:
                    break;
            }

            Activate();
        }

        /// <summary>
        /// Shows the network error text on the UI thread. The error is tagged with the type and
        /// method name from stack frame 1, the method that called DisplayError.
        /// </summary>
        static void DisplayError()
        {
            StackTrace stackTrace = null;
            try
            {
                // If building the trace or reading the frame throws MethodAccessException, the
                // catch below skips the error display entirely.
                stackTrace = new StackTrace();	// get call stack
                if (stackTrace != null)
                {
                    // get calling method name
                    StackFrame stackFrame = stackTrace.GetFrame(1);
                    
                    // get the display going on the UiThread so that if it is Queued from a poller
                    //we can get the display done before it gets throttled
                    (Mirovia.Radio.BaseRadioApplication.getInstance().RootFrame.Dispatcher).BeginInvoke(() =>
                    {
                        // Runs later on the dispatcher; the captured stackFrame is read only at
                        // that point.
                        Mirovia.Radio.BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("NetWorkErrorText") as string, true, stackFrame.GetMethod().DeclaringType.Name, stackFrame.GetMethod().Name, null);
                    });      
                }
            }
            catch (System.MethodAccessException)
            {
            }
            
        }

             
        /// <summary>
        /// Call this once the list is ready. Proceed then moves Parsing to Complete, or leaves
        /// Complete as it is, so the Activate inside it returns -1 without loading again.
        /// </summary>
        public void DisplayMenu()
        {
            if (Completed != null)
            {
                if (SortList)
                {
                    mMenuItemList.Sort(CompareMenuItems);
                }
                Completed(this, new EventArgs());
                }

            Proceed(); //Proceeding to final state
            
        }

        /// <summary>
        /// Orders items by title, with null titles first, using string.CompareTo, which compares by
        /// culture. For example, null, "Rock", "Jazz" sorts to null, "Jazz", "Rock".
        /// </summary>
        private static int CompareMenuItems(RadioMenuItem a, RadioMenuItem b)
        {
            string o1 = a.title;
            string o2 = b.title;
            if (o1 == null)
            {
                return (o2 == null)? 0 : -1;
            }
            return (o2 == null)? 1 : o1.CompareTo(o2);
        }

        //a method to lookup a menu that may already have been found.
        protected static List<RadioMenuItem> lookupCachedList(String url)
        {
            // On a hit this returns the list object stored in the shared application cache for
            // this exact URL. A caller that keeps it and edits it also edits the cached entry. A
            // miss returns null.
            if (BaseRadioApplication.MenuItemListDictionary.ContainsKey(url))
            {
                List<RadioMenuItem> cachedMenuDataToParse = new List<RadioMenuItem>();
                BaseRadioApplication.MenuItemListDictionary.TryGetValue(url, out cachedMenuDataToParse);
                return cachedMenuDataToParse;
            }
            else
            {
                return null;
            }
        }


        protected void setTitleAndURL(string title, string url)
        {
            mTitle = title;
            mMenuURL = url;
        }
        
        /// <summary>
        /// Resets the state to None so that Activate calls Load() again, even after an earlier load
        /// finished or failed.
        /// </summary>
        public int Load(string title, string url)
        {
            setTitleAndURL(title, url);
            RadioMenuState = MenuState.None;
            return Activate();
        }

            /// <summary>
            /// With no argument, the list is saved back to the URI it was loaded from. URIs that
            /// are neither FILE nor SETTINGS are skipped, and 0 is returned on every path.
            /// </summary>
            public int Save(string newSaveURL = null)
            {
                if (newSaveURL != null)
                {
                    mSaveURL = newSaveURL;
                }
                else
                {
                    mSaveURL = mMenuURL;
                }

            if (mSaveURL != null)
                {
                Platform.Platform.UriType type = Platform.Platform.GetUriType(mSaveURL);
                if (type == Platform.Platform.UriType.FILE)
                {
                    WriteToFile();
                }
                else if (type == Platform.Platform.UriType.SETTINGS)
                {
                    WriteToSettings();
                }
                else
                {
                    return 0; /*For fake URI background queries*/
                }
            }
            return 0;
        }

        public void DeleteFile()
        {
            if (mMenuURL != null)
            {
                    string fileName = Platform.Platform.GetValueFromURI(mMenuURL, "file://");

                    if (fileName != null && fileName.Length > 1)
                    {//Maybe a loaded list so need to blow away file
                        IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                        if (isf.FileExists(fileName))
                        {
                            isf.DeleteFile(fileName);
                        }
                    }
            }
            
        }

        /// <summary>
        /// Passes the live list to PropertiesManager under the name taken from the save URI.
        /// Returns 1 only when PropertiesManager reports success.
        /// </summary>
        public int WriteToSettings()
        {
                string fileName = Platform.Platform.GetValueFromURI(mSaveURL, "file://");

            if(fileName != null && MenuItemList != null)
            {
                    if (PropertiesManager.SetProperty(fileName, this.MenuItemList))
                    {
                        return 1;
                    }
                    return 0;
            }

            return 0;
        }

        /// <summary>
        /// Serializes the whole list as XML into isolated storage and replaces any existing file
        /// (FileMode.Create). An IsolatedStorageException is swallowed, and 1 is returned on every
        /// path.
        /// </summary>
        int WriteToFile()
        {
                string fileName = Platform.Platform.GetValueFromURI(mSaveURL, "file://");
            if(fileName != null && (MenuItemList != null) && (fileName.Length > 1))
            {
              using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
              {
                  try
                  {
                      using (Stream isfs = new IsolatedStorageFileStream(fileName, FileMode.Create, isf))
                      {
                          XmlSerializer serializer = new XmlSerializer(typeof(System.Collections.Generic.List<RadioMenuItem>));
                          serializer.Serialize(isfs, this.MenuItemList);
                          isfs.Flush();
                      }
                  }
                  catch (IsolatedStorageException)
                  {
                      //Not much we can do here but try again
                  }
              }
            }

             return 1;
        }

        /// <summary>
        /// Indices at or past Count are ignored, but Updated is still raised when bThrowUpdate is
        /// true.
        /// </summary>
        public void RemoveAt(int indexToDelete, bool bThrowUpdate = true)
        {
            if (mMenuItemList != null && indexToDelete < mMenuItemList.Count)
            {
                mMenuItemList.RemoveAt(indexToDelete);
            }

            if (bThrowUpdate)
            {
                ThrowUpdated();
            }
        }

        /// <summary>
        /// Needs the list to exist and raises no Updated event.
        /// </summary>
        public void RemoveAll()
        {
            mMenuItemList.Clear();
        }

        /// <summary>
        /// List.Remove drops only the first element equal to each item; null entries are skipped.
        /// </summary>
        public void Remove(RadioMenuItem[] itemsToDelete, bool bThrowUpdate = true)
        {
            if (mMenuItemList != null && itemsToDelete != null)
            {
                foreach (RadioMenuItem item in itemsToDelete)
                {
                    if (item != null)
                    {
                        mMenuItemList.Remove(item);
                    }
                }
            }
            if (bThrowUpdate)
            {
                ThrowUpdated();
            }
        }

        public void Remove(int[] indexesToDelete, bool bThrowUpdate = true)
        {
            if (mMenuItemList != null && indexesToDelete != null)
            {
                int length = indexesToDelete.Length;
                //Want to collect the items since they may have changed positions
                RadioMenuItem[] itemsToDelete = new RadioMenuItem[length];
                // Counts only valid indices, so skipped ones leave trailing nulls that the
                // overload called below ignores. For example, {0, 1} on [A, B, C] collects A and
                // B, whereas removing by index one after another would take A and then C.
                int arrayToFillIndex = 0;
                foreach (int index in indexesToDelete)
                {
                    if (index >= 0 && index < mMenuItemList.Count)
                    {
                        itemsToDelete[arrayToFillIndex] = mMenuItemList[index];
                        arrayToFillIndex++;
                    }
                }
                //Remove uses the other function that already checks for null
                Remove(itemsToDelete, false);
            }

            // Updated fires once here, because the inner call was told not to raise it.
            if (bThrowUpdate)
            {
                ThrowUpdated();
            }
        }

        public void Remove(RadioMenuItem itemToDelete, bool bThrowUpdate = true)
        {
            if (mMenuItemList != null && itemToDelete != null)
            {
                mMenuItemList.Remove(itemToDelete);
            }

            if (bThrowUpdate)
            {
                ThrowUpdated();
            }
        }


            /// <summary>
            /// At the cap, the last item is evicted before inserting. For example, MaxItems 3 with
            /// [A, B, C] and AddToFront(D) gives [D, A, B].
            /// </summary>
            public void AddToFront(RadioMenuItem itemToAdd, bool bThrowUpdate = true)
            {
                if (mMenuItemList != null && itemToAdd != null)
                {
                    if ((mMaxItems > 0) && (mMenuItemList.Count >= mMaxItems))
                    {
                        RemoveFromBack(false);
                    }
                    mMenuItemList.Insert(0, itemToAdd);
                }

                if (bThrowUpdate)
                {
                    ThrowUpdated();
            }
        }

        /// <summary>
        /// Returns the first item whose uri equals the argument by ordinal string equality, or null
        /// if none does.
        /// </summary>
        public RadioMenuItem FindUri(string uri)
        {

            if (mMenuItemList != null)
            {
                foreach (RadioMenuItem item in mMenuItemList)
                {
                    if (item.uri == uri)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True only when a single item matches both the title and the uri.
        /// </summary>
        public bool Contains(string title, string uri)
        {
            if (mMenuItemList != null)
            {
                foreach (RadioMenuItem item in mMenuItemList)
                {
                    if (item.title == title && item.uri == uri)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Drops every item that shares either its title or its uri with the template and keeps the
        /// rest. For template (X, u1), items (X, u2) and (Y, u1) go and (Y, u2) stays. The field
        /// then points at a new list, so anyone holding the old instance keeps the old contents,
        /// and no Updated is raised.
        /// </summary>
        public void RemoveDuplicates(RadioMenuItem itemTemplate)
        {

            if (mMenuItemList != null && itemTemplate != null)
            {
                if (mMenuItemList.Count > 0)
                {
                    List<RadioMenuItem> newList = new List<RadioMenuItem>();

                    foreach (RadioMenuItem item in mMenuItemList)
                    {
                        if (item.title != itemTemplate.title && item.uri != itemTemplate.uri)
                        {
                            newList.Add(item);
                        }
                    }
                    newList.TrimExcess();
                    mMenuItemList = new List<RadioMenuItem>(newList);
                }
            }
        }
        /// <summary>
        /// Appends, first evicting the last item when at the cap. For example, MaxItems 3 with [A,
        /// B, C] and Add(D) gives [A, B, D].
        /// </summary>
        public void Add(RadioMenuItem itemToAdd, bool bThrowUpdate = true)
        {
                if (mMenuItemList != null && itemToAdd != null)
                {
                    if ((mMaxItems > 0) && (mMenuItemList.Count >= mMaxItems))
                    {
                        RemoveFromBack(false);
                    }
                    mMenuItemList.Add(itemToAdd);
                }
                if (bThrowUpdate)
                {
                    ThrowUpdated();
            }
        }

        
        /// <summary>
        /// Needs a non-empty list: with zero items the index is -1 and List.RemoveAt throws.
        /// </summary>
        public void RemoveFromBack(bool bThrowUpdate = true)
        {
            if (mMenuItemList != null)
            {
                int indexToRemove = mMenuItemList.Count - 1;
                mMenuItemList.RemoveAt(indexToRemove);
            }

            if (bThrowUpdate)
            {
                ThrowUpdated();
            }
        }

        protected void ThrowUpdated()
        {
            if (Updated != null)
            {
                Updated(this, new EventArgs());
            }
        }
    }
}
