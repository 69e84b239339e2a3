/*
 * Connects the agent to incoming-call handling. Initialize first clears leftover custom contacts
 * when a counter file exists and schedules the custom contact store for deletion after a delay,
 * then starts monitoring. StartMonitor loads a call-origin component by reflection and hooks its
 * annotation-request event to one of two private handlers, chosen by IsChinaVariant, and its log
 * event to WriteLogQuickInfo, then starts it. Each annotation handler asks the
 * IsPhoneNumberBlocked subscribers first and returns an empty annotation for blocked numbers.
 * StopMonitor and Dispose stop the started components.
 */
using Microsoft.Phone.Info;
using Nokia.SpamFilter.Common;
using Nokia.SpamFilter.CoreUtility;
using Nokia.SpamFilter.FilterEngine;
using Nokia.SpamFilter.PhoneCall;
using System;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Phone.PersonalInformation;

namespace Nokia.SpamFilter.Agent
{
    /// <summary>
    /// Implements IPhoneCallExtension and owns a one-shot timer and the call components it starts.
    /// </summary>
    class PhoneCallExtension : IPhoneCallExtension, IDisposable
    {
        #region Private variables

        /// <summary>
        /// Used as the timer's due time, so the store deletion runs once, about 3000 ms after
        /// DelayDeleteCustomContactStore is called.
        /// </summary>
        private static readonly int DeleteContactStoreDelay = 3000; // Delay after the custom contact is setting null, to avoid API returning old data
        /// <summary>
        /// Backing delegate for IsPhoneNumberBlocked; the annotation handlers invoke it directly,
        /// and with several subscribers the last one's result decides.
        /// </summary>
        private IsPhoneNumberBlocked_EventHandler _isPhoneNumberBlockedHandler;
        /// <summary>
        /// Backing delegate for EnsureIntializingFilterEngine, passed through to
        /// PhoneCallExtensionCommon.PhoneNumberOrigin.
        /// </summary>
        private EnsureIntializingFilterEngine_EventHandler _ensureFilterEngineHandler;
        private PhoneCallMonitor _phoneCallMonitor;
        /// <summary>
        /// Typed as object because the component is only reached through reflection; it stays null
        /// if loading fails before creation.
        /// </summary>
        private object _callOrigin = null;
        /// <summary>
        /// Created on the first OnCallIdentifierRequested call and reused afterwards.
        /// </summary>
        private object _callLookup = null;
        /// <summary>
        /// Set to null once cleanup has removed its file.
        /// </summary>
        private TempContactsCounter _tempContactsCounter = new TempContactsCounter();
        private Timer _delayDeleteStoreTimer; // A 3 second callback timer to after deleting contact store
        private bool _disposed;

        #endregion

        #region Constructor & Destructor

        public PhoneCallExtension()
        {

        }

        /// <summary>
        /// Passes false, so the finalizer leaves the timer alone and only stops the phone call
        /// monitor.
        /// </summary>
        ~PhoneCallExtension()
        {
            Dispose(false);
        }

        #endregion

        #region Public properties

        public bool IsChinaVariant { get; set; }

        #endregion

        #region Public event

        public event IsPhoneNumberBlocked_EventHandler IsPhoneNumberBlocked
        {
            add { _isPhoneNumberBlockedHandler += value; }
            remove { _isPhoneNumberBlockedHandler -= value; }
        }

        public event EnsureIntializingFilterEngine_EventHandler EnsureIntializingFilterEngine
        {
            add { _ensureFilterEngineHandler += value; }
            remove { _ensureFilterEngineHandler -= value; }
        }

        #endregion

        #region Interface methods

        /// <summary>
        /// Always true, so monitoring is requested unconditionally.
        /// </summary>
        public bool CheckIfMonitorNeeded()
        {
            return true;
        }

        public void Initialize()
        {
            // Contacts are cleaned up before StartMonitor, so annotations are not served while old
            // custom contacts remain.
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Initialize", true);           

			//WP8.1: Clear custom contacts first
            CleanupCustomContacts();

            //WP8.1: Start filter
            StartMonitor();
        }

        /// <summary>
        /// Clean up deleted phone numbers from contact store
        /// </summary>
        private void CleanupCustomContacts()
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: CleanupCustomContacts", true); 

            // Cleanup happens only when a counter file from an earlier run exists; otherwise
            // nothing is touched.
            if (_tempContactsCounter.FileExists())
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Counter file exists", true); 

                //WP8.1
                PhoneCallExtensionCommon.ClearCustomContacts(_tempContactsCounter);

                // The store is deleted on a timer rather than at once, after the contacts were
                // cleared; the counter file is then removed.
                DelayDeleteCustomContactStore();

                _tempContactsCounter.RemoveFile();
                _tempContactsCounter = null;
            }
        }

        /// <summary>
        /// Register intercept events
        /// </summary>
        private void StartMonitor()
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtensions: StartMonitor", true);

            try
            {
                // WP8.1
                AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Start call annotation...", true);
                // Any failure here, such as a missing assembly, event or Start method, is caught
                // and logged, and StartMonitor still goes on to the phone call monitor setup.
                Assembly annotation = Assembly.Load("Nokia.SpamFilter.CallOrigin");
                _callOrigin = annotation.CreateInstance("Nokia.SpamFilter.CallOrigin.CallOrigin");

                //Call annotation
                System.Reflection.EventInfo annotationEvent = _callOrigin.GetType().GetEvent("RequestCallAnnotation");

                // The handler is bound by name, so it must match a private method on this class
                // whose signature fits the event's handler type.
                string handlerName = IsChinaVariant ? "OnCallOriginRequested" : "OnCallIdentifierRequested";
                Delegate annotationHandler = Delegate.CreateDelegate(annotationEvent.EventHandlerType, this, handlerName);
                annotationEvent.AddEventHandler(_callOrigin, annotationHandler);

                System.Reflection.EventInfo logEvent = _callOrigin.GetType().GetEvent("LogInfoHandler");
                // Forwards the component's log messages to WriteLogQuickInfo below, again matched
                // by method name.
                Delegate logHandler = Delegate.CreateDelegate(logEvent.EventHandlerType, this, "WriteLogQuickInfo");
                logEvent.AddEventHandler(_callOrigin, logHandler);

                // Start is invoked with no arguments, after both handlers are attached.
                MethodInfo method = _callOrigin.GetType().GetMethod("Start");
                method.Invoke(_callOrigin, null);
                AgentLog.WriteLogQuickInfo("PhoneCallExtensions: Call annotation started", true);

            }
            catch (Exception ex)
            {
                AgentLog.WriteLogError(string.Format("PhoneCallExtensions: WP8.1 call origin exception {0} ", ex.Message), true);
            }

            // The free connected-call monitor runs only when IsChinaVariant is set; a failed start
            // is only logged.
            if (IsChinaVariant)
            {
                // free phone call
                _phoneCallMonitor = new PhoneCallMonitor();
                _phoneCallMonitor.CallConnected += OnCallConnected;
                bool result = _phoneCallMonitor.Start();
                if (!result)
                {
                    AgentLog.WriteLogError(string.Format("PhoneCallExtensions: Start phone call monitor failed."), true);
                }
            }
        }

        /// <summary>
        /// Stops whichever components were created; a call-origin object without a public Stop
        /// method is skipped.
        /// </summary>
        public void StopMonitor()
        {
            //WP8.1
            if (_callOrigin != null)
            {
                MethodInfo method = _callOrigin.GetType().GetMethod("Stop");
                if (method != null)
                {
                    method.Invoke(_callOrigin, null);
                }
            }

            //free phone call
            if (_phoneCallMonitor != null)
            {
                _phoneCallMonitor.Stop();
            }
        }

        #endregion

        #region Monitor events
        /* This event is raised when a call gets connected. This event is free */
        private void OnCallConnected(Nokia.SpamFilter.PhoneCall.CallInfo callInfo)
        {
            // Only incoming calls trigger the vibration, using the duration and intensity from
            // PhoneCallExtensionCommon.
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallConnected  Call ID: {0} Number: {1}", callInfo.CallId, callInfo.PhoneNumber), true);
            // Check if it is an incoming call
            if (callInfo.CallDirection == CallDirection.Incoming)
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Vibrating device for 200 milliseconds");
                DeviceVibration.Instance().Vibrate(PhoneCallExtensionCommon.PhoneVibrationDuration, PhoneCallExtensionCommon.PhoneVibrationIntensity);
            }
        }

        /// <summary>
        /// Attached when IsChinaVariant is true; returns an empty string for blocked numbers,
        /// otherwise the origin text from PhoneCallExtensionCommon.PhoneNumberOrigin.
        /// </summary>
        private string OnCallOriginRequested(string phoneNumber)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallOriginRequested {0}", phoneNumber), true);

            // Set annotation
            if (_isPhoneNumberBlockedHandler(phoneNumber))
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Phone number is in black list");
                return string.Empty;
            }

            // Lookup name
            bool isCompleted = false;
            // isCompleted is passed by reference, but its value is not read afterwards.
            string annotation = PhoneCallExtensionCommon.PhoneNumberOrigin(_ensureFilterEngineHandler, phoneNumber, ref isCompleted);

            return annotation;
        }

        /// <summary>
        /// Attached when IsChinaVariant is false; it uses the lookup component instead of the
        /// filter engine helper.
        /// </summary>
        private string OnCallIdentifierRequested(string phoneNumber)
        {
            AgentLog.WriteLogQuickInfo(string.Format("PhoneCallExtension: OnCallNameRequested {0}", phoneNumber), true);

            // Set annotation
            if (_isPhoneNumberBlockedHandler(phoneNumber))
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtension: Phone number is in black list");
                return string.Empty;
            }


            // If loading fails, the field stays null and the next call tries to load again.
            if(_callLookup == null)
            {
                try
                {
                    Assembly callLookup = Assembly.Load("Nokia.SpamFilter.CallLookup");
                    _callLookup = callLookup.CreateInstance("Nokia.SpamFilter.CallLookup.CallLookupEngine");
                }
                catch(Exception ex)
                {
                    AgentLog.WriteLogError(string.Format("PhoneCallExtensions: WP8.1 loading Nokia.SpamFilter.CallLookup exception {0} ", ex.Message), true);
                    return string.Empty;
                }
            }


            // Lookup name
            if (_callLookup != null)
            {
                try
                {
                    Type lookupType = _callLookup.GetType();
                    // Calls the public instance GetAnnotationForPhoneNumber with the number and a
                    // null second argument, and returns the result's ToString.
                    object identifier = lookupType.InvokeMember("GetAnnotationForPhoneNumber",
                        BindingFlags.InvokeMethod |
                        BindingFlags.Public | BindingFlags.Instance,
                        null, _callLookup, new object[] { phoneNumber, null });

                    return identifier.ToString();
                }
                catch (Exception ex)
                {
                    // After a lookup failure the method falls through and returns an empty
                    // annotation.
                    AgentLog.WriteLogError(string.Format("PhoneCallExtensions: WP8.1 calling GetAnnotationForPhoneNumber exception {0} ", ex.Message), true);
                }

            }
            // Also reached when CreateInstance produced no object.
            return string.Empty;
        }

        /// <summary>
        /// Target of the component's LogInfoHandler event; the name must match the string used in
        /// StartMonitor.
        /// </summary>
        private void WriteLogQuickInfo(string log)
        {
            AgentLog.WriteLogQuickInfo(log);
        }
        #endregion

        #region Delay deleting Contact store
      
        /// <summary>
        /// After setting null phone number to set custom contact, 3 seconds delay to delete contact store
        /// It's useful to fix phone API returns wrong data.
        /// Because setting contact is an asynchronous API.
        /// </summary>
        private void DelayDeleteCustomContactStore()
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtension: Start delay deleting contact store...", true);

            // A pending timer is disposed first, so repeated calls restart the countdown and only
            // one deletion is scheduled.
            if (_delayDeleteStoreTimer != null)
            {
                _delayDeleteStoreTimer.Dispose();
                _delayDeleteStoreTimer = null;
            }

            // A period of Timeout.Infinite makes the timer fire once.
            _delayDeleteStoreTimer = new Timer(DeleteStoreTimerCallback, null, DeleteContactStoreDelay, Timeout.Infinite);
        }

        private void DeleteStoreTimerCallback(object state)
        {
            // The timer disposes itself before deleting, so it cannot fire again.
            if (_delayDeleteStoreTimer != null)
            {
                _delayDeleteStoreTimer.Dispose();
                _delayDeleteStoreTimer = null;
            }

            DeleteCustomContactStore();
        }

        /// <summary>
        /// async void, so the caller never waits for deletion to finish and exceptions are caught
        /// here.
        /// </summary>
        private async void DeleteCustomContactStore()
        {
            try
            {
                // Opens the app's contact store and deletes it along with its custom contacts.
                ContactStore contactStore = await ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly);
                await contactStore.DeleteAsync();
            }
            catch (Exception ex)
            {
                AgentLog.WriteLogError(string.Format("PhoneCallExtension: Delete contact store failed. {0}", ex.Message));
            }
        }

        #endregion

        #region IDispose

        public void Dispose()
        {
            Dispose(true);

            // Finalization is suppressed because disposal has already been done.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The timer is disposed only on the explicit Dispose path; the monitor is stopped
                // on both paths.
                if (disposing && _delayDeleteStoreTimer != null)
                {
                    _delayDeleteStoreTimer.Dispose();
                }

                if (_phoneCallMonitor != null)
                {
                    _phoneCallMonitor.Stop();
                }
            }

            // The flag is set on every call, so later Dispose calls do nothing.
            _disposed = true;
        }
        #endregion
    }
}
