#region Using Directives

using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Windows.Phone.PersonalInformation;
using System.Threading;
using System.Threading.Tasks;
using Nokia.SpamFilter.PhoneCall;
using Nokia.SpamFilter.Win32Prt;
#endregion

namespace Nokia.SpamFilter.Agent
{
    /// <summary>
    /// Turns phone call monitor events into short-lived contacts. Each contact is tracked by call
    /// id in _tempContactsInfo and counted in _tempContactsCounter, so contacts that were never
    /// deleted can be cleared on the next Initialize.
    /// </summary>
    class PhoneCallExtensionWP8 : IPhoneCallExtension, IDisposable
    {
        #region member variables

        /// <summary>
        /// Milliseconds between a call leaving the ringing state and deletion of its temporary
        /// contact. It is passed as the due time of a one-shot Timer.
        /// </summary>
        private static readonly int DeleteTempContactDelay = 2000;
        
        /// <summary>
        /// Occurs when is phone number blocked (x screen service) event
        /// </summary>
        public event IsPhoneNumberBlocked_EventHandler IsPhoneNumberBlocked;

        /// <summary>
        /// Occurs when [ensure intializing filter engine].
        /// </summary>
        public event EnsureIntializingFilterEngine_EventHandler EnsureIntializingFilterEngine;

        /// <summary>
        /// phone call monitor instance
        /// </summary>
        private PhoneCallMonitor _phoneCallMonitor = null;

        /// <summary>
        /// list of created temporary contacts
        /// </summary>
        private List<TempContactInfo> _tempContactsInfo = new List<TempContactInfo>();
        /// <summary>
        /// Guards _tempContactsInfo. The list is touched by monitor event handlers and by timer
        /// callbacks on thread pool threads.
        /// </summary>
        private object _lockTempContactsInfo = new object();

        /// <summary>
        /// which indicates if class instance disposed or not
        /// </summary>
        private bool _disposed = false;
        
        /// <summary>
        /// Counts contacts that were saved but not yet deleted. It rises only after SaveAsync
        /// succeeds and falls only after DeleteContactAsync succeeds, so failed deletes stay
        /// counted.
        /// </summary>
        private TempContactsCounter _tempContactsCounter = new TempContactsCounter();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneCallExtensionWP8"/> class.
        /// </summary>
        public PhoneCallExtensionWP8()
        {
        }

        #region destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="PhoneCallExtensionWP8"/> class.
        /// </summary>
        ~PhoneCallExtensionWP8()
        {
            // Passing false leaves the list and timers alone during finalization, but the monitor
            // is still stopped.
            Dispose(false);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether the SIM card in in China.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if in China variant; otherwise, <see langword="false" />.
        /// </value>
        public bool IsChinaVariant { get; set; }
        #endregion

        /// <summary>
        /// Checks if phone call extension needs to initialize
        /// </summary>
        /// <returns>true if feature required</returns>
        public bool CheckIfMonitorNeeded()

        {
#pragma warning disable 0436
            AgentLog.WriteLogQuickInfo("PhoneCallExtension: CheckIfMonitorNeeded...", true);

            // Both conditions must hold. IsChinaVariant is set by the caller, and the firmware
            // check and its logging run only when it is true.
            if (IsChinaVariant && IsFeatureSupported())
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Feature is supported", true);

                return true;
            }

            AgentLog.WriteLogQuickInfo("PhoneCallExtension: Feature is not supported", true);

            return false;
        }
        #region public method

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Leftover contacts are cleared before the monitor starts adding new ones.
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Initialize", true);
            
            // clean up 
            CleanupCustomContacts();

            // start phone call monitor
            StartMonitor();
        }

        /// <summary>
        /// Cleanups the custom contacts.
        /// </summary>
        public void CleanupCustomContacts()
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: CleanupCustomContacts", true);
            
            // check counter file for first
            if (_tempContactsCounter.FileExists())
            {
                // The counter file exists only if contacts were counted, so without it there is
                // nothing to clear.
                AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Counter file exists..", true);
                
                PhoneCallExtensionCommon.ClearCustomContacts(this._tempContactsCounter);
            }
        }
        #endregion 

        #region phone call monitor

        /// <summary>
        /// Starts the monitor.
        /// </summary>
        public void StartMonitor()
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: StartMonitor", true);

            // Every handler is attached before Start, so events raised as soon as monitoring
            // begins reach them.
            _phoneCallMonitor = new PhoneCallMonitor();

            _phoneCallMonitor.NewCallIncoming += OnNewCallIncoming;
            _phoneCallMonitor.NewCallOutgoing += OnNewCallOutgoing;
            _phoneCallMonitor.CallConnected += OnCallConnected;
            _phoneCallMonitor.CallDisconnected += OnCallDisconnected;
            _phoneCallMonitor.CallOnHold += OnCallOnHold;
            _phoneCallMonitor.CallUnknownStatus += OnCallUnknownStatus;
            
            // A failed start is only logged. The monitor is kept, and StopMonitor and Dispose
            // still call Stop on it.
            if (_phoneCallMonitor.Start() == false)
            {
                AgentLog.WriteLogError(string.Format("PhoneCallExtensions: Start phone call monitor failed."), true);
            }
        }

        /// <summary>
        /// Stops the monitor.
        /// </summary>
        public void StopMonitor()
        {
            if (_phoneCallMonitor != null)
            {
                _phoneCallMonitor.Stop();
            }
        }

        /// <summary>
        /// Called when [new call incoming].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnNewCallIncoming(CallInfo callInfo)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnNewCallIncoming  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);

            // decide if this phone number is in block list
           var isBlocked = this.IsPhoneNumberBlocked(callInfo.PhoneNumber);
            // IsPhoneNumberBlocked is invoked without a null check, so a handler must be
            // subscribed before the monitor starts. Blocked calls get no contact, and later events
            // for that call id find no entry.
            if (isBlocked == false)
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Creating temporary contact", true);
                
                // crate custom caller contact
                Task createTempCustomerContactTask = CreateTempCustomContact(callInfo.CallId, callInfo.PhoneNumber, CallDirection.INCOMING);

                // Blocks the handler until the contact is saved and recorded in _tempContactsInfo.
                // Store exceptions are caught inside, but an exception from PhoneNumberOrigin
                // surfaces here wrapped in an AggregateException.
                createTempCustomerContactTask.Wait();
            }
            else
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Phone number is in black list");
            }
        }

        /// <summary>
        /// Called when [new call outgoing].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnNewCallOutgoing(CallInfo callInfo)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnNewCallOutgoing  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
        }

        /// <summary>
        /// Called when [new call connected].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnCallConnected(CallInfo callInfo)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallConnected  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
            
           // Incoming calls no longer need the contact once answered. Outgoing calls get a short
           // vibration on connect instead.
           if (callInfo.CallDirection == CallDirection.INCOMING)
            {
                DelayDeleteTempCustomContact(callInfo.CallId);
            }
            else if (callInfo.CallDirection == CallDirection.OUTGOING)
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Vibrating device for 50 milliseconds");
                
                DeviceVibration.Instance().Vibrate(PhoneCallExtensionCommon.PhoneVibrationDuration,
                    PhoneCallExtensionCommon.PhoneVibrationIntensity);
            }
        }

        /// <summary>
        /// Called when [call disconnected].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnCallDisconnected(CallInfo callInfo)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallDisconnected  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
            
            if (callInfo.CallDirection == CallDirection.INCOMING)
            {
                DelayDeleteTempCustomContact(callInfo.CallId);
            }
        }

        /// <summary>
        /// Called when [call on hold].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnCallOnHold(CallInfo callInfo)
        {
			AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallOnHold  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
			
            // On hold and unknown status schedule deletion whatever the direction. Outgoing calls
            // never have an entry, so for them the lookup finds nothing.
            DelayDeleteTempCustomContact(callInfo.CallId);
        }

        /// <summary>
        /// Called when [call unknown status].
        /// </summary>
        /// <param name="callInfo">The call info.</param>
        private void OnCallUnknownStatus(CallInfo callInfo)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallUnknownStatus  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
            
            DelayDeleteTempCustomContact(callInfo.CallId);
        }

        #endregion

        #region contact operation

        /// <summary>
        /// Creates the temporary custom contact.
        /// </summary>
        /// <param name="callId">The call id.</param>
        /// <param name="phoneNumber">The phone number.</param>
        /// <param name="direction">The direction.</param>
        /// <returns> temp contact id </returns>
        async Task<string> CreateTempCustomContact(int callId, string phoneNumber, CallDirection direction)
        {
            // Returns the new contact id, or an empty string when the number has no known origin
            // or any store step throws. Only a non-empty id is recorded.
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: Creating custom contact for {0}", phoneNumber), true);

            // Overwritten by the ref parameter below when an origin is found; otherwise no contact is made, so the initial value is never used.
            bool isMobileNumber = true;

            string displayName = PhoneCallExtensionCommon.PhoneNumberOrigin(this.EnsureIntializingFilterEngine, phoneNumber, ref isMobileNumber);

            string tempContactId = string.Empty;
            // No origin text means no contact is created.
            if (string.IsNullOrEmpty(displayName) == false)
            {
                try
                {
                    // open contacts
                    ContactStore store = await ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly);

                    // add contact
                    var storedContact = new StoredContact(store);

                    // Only incoming calls get the fixed prefix before the origin text.
                    if (direction == CallDirection.INCOMING)
                    {
                        displayName = string.Format("来自 {0}", displayName);
                    }

                    storedContact.DisplayName = displayName;

                    // set contact number field
                    string phoneNumberProperty = Windows.Phone.PersonalInformation.KnownContactProperties.WorkTelephone;

                    // Mobile numbers go into the mobile field, and all others into the work
                    // telephone field.
                    if (isMobileNumber)
                    {
                        phoneNumberProperty = Windows.Phone.PersonalInformation.KnownContactProperties.MobileTelephone;
                    }
                
                    var properties = await storedContact.GetPropertiesAsync();
                
                    // The indexer replaces an existing value, while Add would throw on an existing
                    // key.
                    if (properties.ContainsKey(phoneNumberProperty))
                    {
                        properties[phoneNumberProperty] = phoneNumber;
                
                    }
                    else
                    {
                        properties.Add(phoneNumberProperty, phoneNumber);
                    }
                
                    // save the change 
                    await storedContact.SaveAsync();
                
                    // Counted only after the save succeeded. This pairs with
                    // DecreaseTempContactsCount after a successful delete.
                    _tempContactsCounter.IncreaseTempContactsCount();

                    // Read after SaveAsync, once the store has assigned the id.
                    tempContactId = storedContact.Id;

                    AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: Temporary contact {0} created", tempContactId), true);
                    
                }
                catch (Exception exp)
                {
                    AgentLog.WriteLogError(string.Format("PhoneCallExtension: Exception in creating temporary contact {0}", exp.Message));
                }
            }

            // An empty id means nothing was saved, so there is nothing to delete later.
            if (string.IsNullOrEmpty(tempContactId) == false)
            {
                // save to temp contact info, delete it after call connected or disconnected

                TempContactInfo contactInfo = new TempContactInfo();

                contactInfo.CallId = callId;
                contactInfo.PhoneNumber = phoneNumber;
                contactInfo.TempContactId = tempContactId;
    
                lock (_lockTempContactsInfo)
                {
                    _tempContactsInfo.Add(contactInfo);
                }

            }

            return tempContactId;
        }

        /// <summary>
        /// Updates the temporary custom contact.
        /// async method which update display name of a contact though contact Id
        /// </summary>
        /// <param name="contactId">The contact id.</param>
        /// <param name="displayName">Display name of the temp contact.</param>
        async private void UpdateTempCustomContact(string contactId, string displayName)
        {
            // This is async void, so DelayDeleteTempCustomContact does not wait for it. The rename
            // can still be running when the delete timer fires.
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: Update contact {0} display names as {1}", contactId, displayName), true);
            
            // open contacts
            ContactStore store = await ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly);
             
            StoredContact storedContact = null;

            try
            {

                storedContact = await store.FindContactByIdAsync(contactId);
            
            }
            catch (Exception exp)
            {
                AgentLog.WriteLogError(string.Format("PhoneCallExtension: Exceptin in FindContactByIdAsync. Contact Id: {0} Exception: {1}", contactId, exp.Message), true);
            }
            
            // Null when no contact has that id or when the lookup threw.
            if (storedContact != null)
            {
                // update display name
                storedContact.DisplayName = displayName;

                try
                {
                    // save the change 
                    await storedContact.SaveAsync();
                }
                catch (Exception exception)
                {
                    AgentLog.WriteLogError(string.Format("PhoneCallExtension: Save contacts failed. {0}", exception.Message));
                }

                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Contact display name updated", true);
            }
        }

        /// <summary>
        /// Delays the delete temporary custom contact.
        /// </summary>
        /// <param name="callId">The call id.</param>
        private void DelayDeleteTempCustomContact(int callId)
        {
            TempContactInfo contactInfo = null;
            
            // find contact by phone number
            lock (_lockTempContactsInfo)
            {
                // Matches by call id, not by phone number. Find returns the first match, or null.
                contactInfo = _tempContactsInfo.Find(info => info.CallId == callId);
            }

            // The display name is first reset to the bare phone number, and the delete is then
            // scheduled.
            if (contactInfo != null)
            {
                //restore display name
                UpdateTempCustomContact(contactInfo.TempContactId, contactInfo.PhoneNumber);
                
                
                AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: Temporary contact info found, start delay deleting timer... Contact Id: {0}", contactInfo.TempContactId));

                // Due after DeleteTempContactDelay (2000 ms). A period of 0 disables repeats, so
                // the callback fires once. The timer is stored on the entry so the callback or
                // Dispose can dispose it.
                contactInfo.DelayDeleteContactTimer = new Timer(DeleteTempContactCallback, contactInfo, DeleteTempContactDelay, 0);
            }
        }

        /// <summary>
        /// Deletes the temporary contact callback.
        /// </summary>
        /// <param name="state">The state.</param>
        async private void DeleteTempContactCallback(object state)
        {
            // cast from call back state
            TempContactInfo contactInfo = state as TempContactInfo;
            
            if (contactInfo != null)
            {
                
                // Runs on a thread pool thread. Because the method is async void, exceptions the
                // try blocks miss are not returned to any caller.
                AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: deleting temporary contact ... Contact Id: {0}", contactInfo.TempContactId), true);
                
                // clear timer 
                if (contactInfo.DelayDeleteContactTimer != null)
                {
                    // dispose current timer
                    contactInfo.DelayDeleteContactTimer.Dispose();
                    // Cleared so nothing else disposes this timer again.
                    contactInfo.DelayDeleteContactTimer = null;
                }

                // remove it from cache 
                lock (_lockTempContactsInfo)
                {
                    try
                    {
                        // The entry is removed before the store delete, so a later event for the
                        // same call finds nothing, even if the delete fails.
                        _tempContactsInfo.Remove(contactInfo);
                    }
                    catch (Exception exception)
                    {
                        AgentLog.WriteLogError(String.Format("PhoneCallExtension: Exception in _tempContactsInfo.Remove {0}", exception.Message));
                    }

                }

                if (string.IsNullOrEmpty(contactInfo.TempContactId) == false)
                {
                    try
                    {
                        
                        ContactStore store = await ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly);
                    
                        await store.DeleteContactAsync(contactInfo.TempContactId);
                        // Reached only when the delete succeeded. A failed delete leaves the count
                        // raised for the next cleanup.
                        _tempContactsCounter.DecreaseTempContactsCount();
                        AgentLog.WriteLogQuickInfo("PhoneCallExtension: Temporary contact deleted", true);

                    }
                    catch (Exception exp)
                    {
                        AgentLog.WriteLogError(string.Format("PhoneCallExtension: Delete contact {0} failed, {1}", contactInfo.TempContactId, exp.Message));
                    }
                }
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// check whether phone supported in China or not
        /// </summary>
        /// <returns>is feature supported</returns>
        private static bool IsFeatureSupported()
        {
             // The firmware version must have exactly four dot-separated parts, and the third must
             // parse as an integer of at least 1326. For example, "a.b.1330.d" gives 1330, so the
             // check returns true. "a.b.1325.d" returns false, and "1.2.3" has three parts and
             // also returns false.
             AgentLog.WriteLogQuickInfo(string.Format("Device name: {0}",
                 Microsoft.Phone.Info.DeviceStatus.DeviceName), true);
            
            AgentLog.WriteLogQuickInfo(string.Format("Device firmware version: {0}",
                Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion), true);

            // split each part of version
            string[] versionSplits = Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion.Split('.');
            
            if (versionSplits.Count() != 4)   // splits count should be 4
            {
                AgentLog.WriteLogError(String.Format("PhoneCallExtension: Firmware version {0} is wrong.", Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion));
                
                return false;
            }

            int weekOfRelease = 0;
            
            try
            {
                // Throws FormatException for a non-numeric or empty part, which is handled as
                // unsupported.
                weekOfRelease = Convert.ToInt32(versionSplits[2]);
            
            }
            catch (Exception exp)
            {
                AgentLog.WriteLogError(string.Format("PhoneCallExtension: Convert version to week of release failed. Exception: {0}", exp.Message));
                
                return false;

            }
           
            return weekOfRelease >= 1326;
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // After a full dispose the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Managed state (timers and the list) is released only when disposing is true. The
            // monitor is stopped on both paths, and _disposed makes repeat calls skip the work.
            if (!_disposed)
            {
                if (disposing)
                {
                    lock (_lockTempContactsInfo)
                    {
                        foreach (var tempContact in _tempContactsInfo)
                        {
                            if (tempContact.DelayDeleteContactTimer != null)
                            {
                                tempContact.DelayDeleteContactTimer.Dispose();
                            }
                        }

                        // Pending entries are dropped without deleting their contacts from the
                        // store. They stay counted, so the next CleanupCustomContacts can remove
                        // them.
                        _tempContactsInfo.Clear();
                    }
                }

                if (_phoneCallMonitor != null)
                {
                    _phoneCallMonitor.Stop();
                }

            }

            _disposed = true;
        }
        #endregion
    }
}
