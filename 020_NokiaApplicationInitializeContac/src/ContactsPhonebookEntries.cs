/*
 * Loads phonebook entries from configuration, marks the ones already present among the phone's
 * contacts, and turns each entry into vCard text. The constructor attaches three handlers to a
 * CContactsInitializerConfiguration and calls ReadConfigurationValues, so events raised during
 * that call fill theList with entries and theImages with image data by id. It then runs
 * CheckExistingEntries and detaches the handlers. CheckExistingEntries starts one asynchronous
 * contact search for each entry that has a phone and blocks on a CountdownEvent until the entries
 * have signalled; cons_SearchCompleted sets Exists from the number of results. Callers then read
 * entries by index through getCount, GetEntry and the getVcard methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Microsoft.Phone.UserData;
using ContactsInitializerConfiguration;


namespace Nokia.Application.InitializeContacts
{
    /// <summary>
    /// One configured entry. It is either field-based (Name, Fullname, Phone, and Photo as an image
    /// id) or a full vCard text in vcard with IsFullVCard set; Exists is filled in later by the
    /// contact search.
    /// </summary>
    public class ContactsPhonebookEntry
    {
        public ContactsPhonebookEntry()
        {
            Exists = false;
        }

        public bool Exists { get; set; }
        public string Name { get; set; }
        public string Fullname { get; set; }
        public string Phone { get; set; }
        public string Photo { get; set; }
        public string EntryLabel { get; set; }
        public bool IsFullVCard { get; set; }
        public string vcard { get; set; }
    }


    public class ContactsPhonebookEntries
    {
        /// <summary>
        /// Counts down once for each entry; being static, it is shared by every instance and
        /// replaced on each CheckExistingEntries call.
        /// </summary>
        static CountdownEvent waitSearch;
        private CContactsInitializerConfiguration cic;
        private List<ContactsPhonebookEntry> theList;
        /// <summary>
        /// Image data keyed by the id that entries refer to, either in Photo or in a {id}
        /// placeholder of a full vCard.
        /// </summary>
        private Dictionary<string, string> theImages;
        /// <summary>
        /// Number of search callbacks received; it is read only for logging.
        /// </summary>
        private int completedsearches;

        public ContactsPhonebookEntries()
        {
            // Every log call checks Instance() for null first, so the code runs the same when no
            // logger is present.
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaInfo("ContactsPhonebookEntries: entry");
            }

            // Each allocation is wrapped and then checked. If one fails, the error is logged and
            // the later steps are skipped, leaving the fields not yet built as null.
            try
            {
                theList = new List<ContactsPhonebookEntry>();
            }
            catch (Exception enew)
            {
				if (CEtwLogging.Instance() != null)
				{
					CEtwLogging.Instance().ObaError("OOM List:" + enew.Message);
				}
            }

            if (theList != null)
            {
                try
                {
                    theImages = new Dictionary<string, string>();
                }
                catch (Exception enew)
                {
					if (CEtwLogging.Instance() != null)
					{
						CEtwLogging.Instance().ObaError("OOM images:" + enew.Message);
					}
                }

                if (theImages != null)
                {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaInfo("ContactsInitializerConfiguration>>");
                }
                    try
                    {
                        cic = new CContactsInitializerConfiguration();
                    }
                    catch (Exception enew)
                    {
						if (CEtwLogging.Instance() != null)
						{
							CEtwLogging.Instance().ObaError("OOM cic:" + enew.Message);
						}
                    }
                    
                    if (cic != null)
                    {
                        // Handlers must be attached before ReadConfigurationValues, since only
                        // events raised while they are attached reach theList and theImages.
                        cic.entryFields += cic_entryFields;
                        cic.entryImage += cic_entryImage;
                        cic.fullVcard += cic_fullVcard;

                        if (CEtwLogging.Instance() != null)
                        {
                            CEtwLogging.Instance().ObaInfo("ContactsPhonebookEntries: ReadConfigurationValues");
                        }
                        cic.ReadConfigurationValues();

                        if (CEtwLogging.Instance() != null)
                        {
                            CEtwLogging.Instance().ObaInfo("ContactsPhonebookEntries: CheckExistingEntries>>");
                        }
                        // Runs after configuration is read so that every collected entry is
                        // searched, and blocks until the searches have reported.
                        CheckExistingEntries();
                        if (CEtwLogging.Instance() != null)
                        {
                            CEtwLogging.Instance().ObaInfo("ContactsPhonebookEntries: CheckExistingEntries<<");
                        }

                        // Detaching the handlers and dropping the configuration object means the
                        // list no longer changes once the constructor returns.
                        cic.entryFields -= cic_entryFields;
                        cic.entryImage -= cic_entryImage;
                        cic.fullVcard -= cic_fullVcard;
                        cic = null;
                        
                        return;
                    }
                    else
                    {
                        if (CEtwLogging.Instance() != null)
                        {
                            CEtwLogging.Instance().ObaError("OOM ContactsInitializerConfiguration");
                        }
                    }
                }
                else
                {
                    if (CEtwLogging.Instance() != null)
                    {
                        CEtwLogging.Instance().ObaError("OOM Dictionary");
                    }
                }
            }
            else
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("OOM List");
                }
            }
        }

        /// <summary>
        /// Returns true once the countdown reaches zero, whether or not that happened within the
        /// first two seconds.
        /// </summary>
        bool CheckExistingEntries()
        {
            bool rv;

            rv = false;

            Contacts cons = new Contacts();

            cons.SearchCompleted += cons_SearchCompleted;

            int i;
            int n;

            n = 0;
            completedsearches = 0;

            // The initial count equals the number of entries. An entry signals after its search
            // completes, when SearchAsync throws, or at once when Phone is empty. With zero
            // entries the event starts already set and Wait returns immediately.
            waitSearch = new CountdownEvent(getCount());

            for (i = 0; i < getCount(); i++)
            {
                string lStr;
                lStr = "CheckExistingEntries: " + i;
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaInfo(lStr);
                }

                ContactsPhonebookEntry e = GetEntry(i);

                // Only entries with a phone are searched, so full-vCard entries, which set no
                // Phone, keep Exists false. The search matches on display name, not number, and
                // passes the entry as state so the callback can mark it.
                if (!string.IsNullOrEmpty(e.Phone))
                {
                    try
                    {
                        if (CEtwLogging.Instance() != null)
                        {
                            string lStrphnumber = "thephone: " + e.Phone;
                            CEtwLogging.Instance().ObaInfo(lStrphnumber);
                        }
                        
                        cons.SearchAsync(e.Name, FilterKind.DisplayName, e);

                    }
                    catch (Exception l)
                    {
                        if (CEtwLogging.Instance() != null)
                        {
                            string lStrEx = "Async search exception:" + l.Message;
                            CEtwLogging.Instance().ObaInfo(lStrEx);
                        }
                        waitSearch.Signal();
                    }

                    n++;
                }
                else
                {
                    waitSearch.Signal();
                }
            }
            if (CEtwLogging.Instance() != null)
            {
                string lStr = "Waiting to find " + getCount() + " entries";
                CEtwLogging.Instance().ObaInfo(lStr);
            }
            // First waits up to two seconds so the log can report whether the searches finished in
            // that window, then waits without a limit.
            bool alldone = waitSearch.Wait(2000);

            if (CEtwLogging.Instance() != null)
            {
                string alld = "all done";
                if (alldone == false)
                {
                    alld = "all not done";
                }
                string lStr = "Completed " + completedsearches + " after 2 seconds " + alld;
                CEtwLogging.Instance().ObaInfo(lStr);
            }

            if (alldone == false)
            {
                waitSearch.Wait();
                
                if (CEtwLogging.Instance() != null)
                {
                    string lStr = "Completed " + completedsearches;
                    CEtwLogging.Instance().ObaInfo(lStr);
                }
                rv = true;
            }
            else
            {
                rv = true;
            }

            // Detached only after the countdown reaches zero, when every started search has
            // reported.
            cons.SearchCompleted -= cons_SearchCompleted;
            cons = null;

            return rv;
        }

        /// <summary>
        /// Runs once for each finished search. It counts the results by enumerating them: for
        /// example, two contacts with the entry's display name give 2, so Exists becomes true, and
        /// no match leaves it false. Signal comes last, so the waiting thread sees Exists already
        /// set.
        /// </summary>
        private void cons_SearchCompleted(object sender, ContactsSearchEventArgs e)
        {
            try
            {
                completedsearches++;
                int i = 0;
                foreach (Contact lcontact in e.Results)
                {
                    i++;
                }


                ContactsPhonebookEntry contactPhonebookEntry = (ContactsPhonebookEntry)e.State;

                if (i > 0)
                {
                    contactPhonebookEntry.Exists = true;
                }
                else
                {
                    contactPhonebookEntry.Exists = false;
                }

                waitSearch.Signal();
            }
            catch (Exception)
            {
                var lY = (ContactsPhonebookEntry)e.State;
            }
        }


        /// <summary>
        /// Adds a full-vCard entry with A_0 as its label and A_1 as the vCard text; getVcard later
        /// fills the text's {id} placeholder from theImages.
        /// </summary>
        void cic_fullVcard(string A_0, string A_1)
        {
            ContactsPhonebookEntry e = new ContactsPhonebookEntry();

            e.Exists = false;
            e.EntryLabel = A_0;
            e.IsFullVCard = true;
            e.vcard = A_1;

            theList.Add(e);
        }

        /// <summary>
        /// Stores image data A_1 under id A_0; Dictionary.Add throws if that id was already added.
        /// </summary>
        void cic_entryImage(string A_0, string A_1)
        {
            theImages.Add(A_0, A_1);
        }

        /// <summary>
        /// Adds a field-based entry, taking label, name, full name, phone and photo id in that
        /// order.
        /// </summary>
        void cic_entryFields(string A_0, string A_1, string A_2, string A_3, string A_4)
        {
            ContactsPhonebookEntry e = new ContactsPhonebookEntry();

            e.Exists = false;
            e.EntryLabel = A_0;
            e.Name = A_1;
            e.Fullname = A_2;
            e.Phone = A_3;
            e.Photo = A_4;

            theList.Add(e);
        }

        public int getCount()
        {
            return theList.Count;
        }

        /// <summary>
        /// An index out of range returns a fresh entry with Exists false and every string null
        /// instead of throwing.
        /// </summary>
        public ContactsPhonebookEntry GetEntry(int index)
        {
            ContactsPhonebookEntry e = new ContactsPhonebookEntry();

            if ((e != null) && (index >= 0) && (index < theList.Count))
            {
                e = theList[index];
            }

            return e;
        }


        /// <summary>
        /// Placeholders are {0} name, {1} full name, {2} base64 photo and {3} phone, matching the
        /// argument order used in getVcard.
        /// </summary>
        const string minimalVCardWithPhoto =
            "BEGIN:VCARD\r\n" +
            "VERSION:2.1\r\n" +
            "N:{0}\r\n" +
            "FN:{1}\r\n" +
            "TEL;WORK;VOICE:{3}\r\n" +
            "PHOTO;ENCODING=BASE64;TYPE=JPEG:{2}\r\n" +
            "REV:20080424T195243Z\r\n" +
            "END:VCARD\r\n";

        const string minimalVCard =
            "BEGIN:VCARD\r\n" +
            "VERSION:2.1\r\n" +
            "N:{0}\r\n" +
            "FN:{1}\r\n" +
            "TEL;WORK;VOICE:{2}\r\n" +
            "REV:20080424T195243Z\r\n" +
            "END:VCARD\r\n";


        /// <summary>
        /// Returns the entry's label, or an empty string for an index out of range.
        /// </summary>
        public string getVcardTitle(int index)
        {
            string rv = "";

            if (index >= 0 && index < theList.Count)
            {
                ContactsPhonebookEntry e = theList[index];
                rv = e.EntryLabel;
            }

            return rv;
        }

        public string getVcardName(int index)
        {
            string rv = "";

            if (index >= 0 && index < theList.Count)
            {
                ContactsPhonebookEntry e = theList[index];
                rv = e.Name;
            }

            return rv;
        }


        /// <summary>
        /// Builds the vCard text for one entry, returning an empty string for an index out of
        /// range.
        /// </summary>
        public string getVcard(int index)
        {
            string rv = "";

            if (index >= 0 && index < theList.Count)
            {
                ContactsPhonebookEntry e = theList[index];

                if (e.IsFullVCard == true)
                {
                    string full = e.vcard;

                    // Only the first {id} placeholder is resolved. For example, "PHOTO:{img1}"
                    // with theImages["img1"] = "ABC" gives "PHOTO:ABC". With no braces the vCard is
                    // returned as configured; with an id missing from theImages the result stays "".
                    int X = full.IndexOf("{");
                    int Y = full.IndexOf("}");
                    if (X != -1 && Y != -1)
                    {
                        string id = full.Substring(X + 1, Y - X - 1);
                        if (theImages.ContainsKey(id))
                        {
                            string fullimage = theImages[id];
                            string toreplace = "{" + id + "}";

                            rv = full.Replace(toreplace, fullimage);
                        }
                    }
                    else
                    {
                        rv = full;
                    }
                }
                else
                {
                    // A photo id is used only when theImages holds it; otherwise the card is built
                    // without a PHOTO line. For example, Name "N1", Fullname "F1", Phone "123" and
                    // no image give lines N:N1, FN:F1 and TEL;WORK;VOICE:123.
                    if (e.Photo.Length > 0)
                    {
                        if (theImages.ContainsKey(e.Photo))
                        {
                            string fullimage = theImages[e.Photo];
                            rv = String.Format(minimalVCardWithPhoto, e.Name, e.Fullname, fullimage, e.Phone);
                        }
                        else
                        {
                            rv = String.Format(minimalVCard, e.Name, e.Fullname, e.Phone);
                        }
                    }
                    else
                    {
                        rv = String.Format(minimalVCard, e.Name, e.Fullname, e.Phone);
                    }
                }
            }

            return rv;
        }
    }
}
