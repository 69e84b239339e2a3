using com.tortatra.service.sync;

using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using BAppConfig = com.tortatra.app.BAppConfig;
using Context = com.tortatra.basis.Context;
using IIntentReceiver = com.tortatra.basis.IIntentReceiver;

using IntentFilter = com.tortatra.basis.IntentFilter;
using Log = com.tortatra.basis.Log;
using IPreferenceManager = com.tortatra.tools.IPreferenceManager;

namespace com.tortatra.service.impl
{
    using Intent = com.tortatra.basis.Intent;
    using IIntentResponder = com.tortatra.basis.IIntentResponder;

    /// <summary>
    /// Javadoc for class :  PreferenceManager
    /// </summary>
    public class PreferenceManager : BAbstractServiceComponent, IIntentReceiver, IIntentResponder
    {
        /// <summary>
        /// The preference manager ShareObject.
        /// </summary>
        public override ShareObject ShareObject
        {
            // Returns the object created in onCreate, so it is null until onCreate has run;
            // ServiceFactory only stores a share object that is non-null and has a name.
            get
            {
                return mPreferenceShareObject;
            }

        }
        /// <summary>
        /// The preference manager is always started.
        /// </summary>
        public override bool Started
        {
            get
            {
                // Always true, so ServiceFactory.startComponent and startAllComponent never ask
                // the service manager to start this component, and onBind never starts it first.
                return true;
            }

        }
        /// <summary>
        /// Javadoc for class :  PreferenceShareObject
        /// </summary>
        public class PreferenceShareObject : ShareObject
        {
            public PreferenceShareObject(PreferenceManager enclosingInstance, string name, object a_Object)
                : base(name, a_Object)
            {
                InitBlock(enclosingInstance);
            }
            private void InitBlock(PreferenceManager enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }
            public PreferenceManager Enclosing_Instance
            {
                get
                {
                    return enclosingInstance;
                }

            }
            private PreferenceManager enclosingInstance;
        }
        /// <summary>
        /// Javadoc for method :  onCreate - registers the preference intents
        /// </summary>
        /// <param name="serviceManager">
        /// </param>
        public override void onCreate(IServiceManager serviceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
        {
            // The context is kept for unregistering in close and for passing to setObject and
            // getObject when intents arrive.
            mContext = (Context)serviceManager.getContext();

            // New intentFilter
            IntentFilter f_IntentFilter = new IntentFilter(SyncCoreServices.ACTION_SET_PREFERENCE);

            // Register Service to receive action ACTION_SET_PREFERENCE
            mContext.registerIntentReceiver(this, f_IntentFilter);

            // register ACTION_GET_PREFERENCE
            mContext.registerIntentResponder(this, SyncCoreServices.ACTION_GET_PREFERENCE);
            // Set only after both registrations, so close unregisters only what onCreate
            // registered. Close only unregisters the receiver; the ACTION_GET_PREFERENCE responder
            // is not removed there.
            mRegistered = true;

            // register ShareObject
            mPreferenceShareObject = new PreferenceShareObject(this, PREFERENCE_SHARE_OBJECT, this);

        }

        /// <summary>
        /// Javadoc for method :  onUpgrade 
        /// </summary>
        /// <param name="a_OldVersion">
        /// </param>
        /// <param name="a_NewVersion">
        /// </param>
        public override void onUpgrade(int a_OldVersion, int a_NewVersion)
        {
            // No stored preference needs migrating, so ServiceFactory still records the new
            // version even though nothing runs here.
            return;
        }

        public override void onDestroy()
        {
            this.close();
        }



        /// <summary>
        /// Javadoc for method :  OnBind 
        /// </summary>
        /// <param name="intent"> 
        /// </param>
        /// <returns> Service interface
        /// </returns>
        public override object onBind(object intent)
        {
            // Returns null so that ServiceFactory.onBind with no service name skips this component
            // and asks the next one.
            return null;
        }


        /// <summary>
        /// Javadoc for method :  Close 
        /// </summary>
        public virtual void close()
        {
            if (BAppConfig.VERBOSE)
            {
                Log.d(Log.PHONEBACKUP_SRV, "PreferenceManager - close");
            }

            // Guards against a second unregister when close is called both directly and through
            // onDestroy.
            if (mRegistered)
            {
                mContext.unregisterIntentReceiver(this);
                mRegistered = false;
            }
        }

        /// <summary>
        /// Javadoc for method :  OnReceive
        /// </summary>
        /// <param name="a_Intent"> 
        /// </param>
        public void onReceiveIntent(Intent a_Intent)
        {
            Intent f_Intent = a_Intent;
            // Only ACTION_SET_PREFERENCE is handled; any other action is ignored silently.
            if (f_Intent.getAction().Equals(SyncCoreServices.ACTION_SET_PREFERENCE))
            {
                if (com.tortatra.app.BAppConfig.DEBUG)
                {
                    Log.v(Log.PHONEBACKUP_SRV, "PreferenceManager - onReceive ACTION_SET_PREFERENCE");
                }
                string f_EditorName = a_Intent.getStringExtra("PreferenceName");

                object value = a_Intent.getExtra("PreferenceValue", null);
                // A missing name or a null value leaves the settings untouched, so an intent
                // cannot store null or remove a key.
                if (f_EditorName != null && value != null)
                {
                    setObject(mContext, IPreferenceManager.PREFS_NAME, f_EditorName, value);
                }

            }
        }

        /// <summary>
        /// Javadoc for method :  OnRespondIntent
        /// </summary>
        /// <param name="a_InIntent">
        /// </param>
        /// <param name="a_OutIntent">
        /// </param>
        public int onRespondIntent(Intent a_InIntent, Intent a_OutIntent)
        {
            // The reply carries the same action so the caller can match it to its request.
            a_OutIntent.setAction(a_InIntent.getAction());

            string f_sEditorName = a_InIntent.getStringExtra("PreferenceName");
            object f_EditorDefaultValue = a_InIntent.getExtra("PreferenceDefaultValue", null);

            // A missing key yields the default from the request, which is null if the caller sent
            // none.
            object f_Obj = getObject(mContext, IPreferenceManager.PREFS_NAME, f_sEditorName, f_EditorDefaultValue);

            a_OutIntent.putExtra("PreferenceValue", f_Obj);
            // Always 0; a missing key is not reported as a failure.
            return 0;
        }

        /// <summary>
        /// Javadoc for method :  getDatabaseComponents
        /// </summary>
        public List<IDatabaseComponent> getDatabaseComponents()
        {
            return null;
        }

        /// <summary>
        /// Javadoc for method :  onStart 
        /// </summary>
        /// <param name="a_Params">
        /// </param>
        public override void onStart(object a_Params)
        {
            //nothing 
        }


        /// <summary>
        /// One process-wide store shared by every instance and static call; each access locks on it
        /// because the settings dictionary may be reached from background threads.
        /// </summary>
        private static IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        private const string TAG = "PreferenceManager - ";
        /// <summary>
        /// Javadoc for class :  < The ShareObject name of the preference manager.
        /// </summary>
        public const string PREFERENCE_SHARE_OBJECT = "PreferenceShareObject";

        /// <summary>
        /// Javadoc for class :  < The application context.
        /// </summary>
        protected internal Context mContext;
        /// <summary>
        /// Javadoc for class :  < The preference manager ShareObject.
        /// </summary>
        protected internal PreferenceShareObject mPreferenceShareObject;
        /// <summary>
        /// Javadoc for class :  < true if the link has been done.
        /// </summary>
        protected bool mRegistered = false;

        /// <summary>
        /// Javadoc for method :  Checks if preference is present in the application settings
        /// </summary>
        /// <param name="a_Context"> </param>
        /// <param name="a_PrefsName"> The preferences file set name </param>
        /// <param name="a_Key"> </param>
        /// <returns> true if the preference is present </returns>
        public static bool isPresent(Context a_Context, string a_PrefsName, string a_Key)
        {
            // The context and prefs name are ignored: every preference set shares one flat key
            // space, so equal keys in different sets overwrite each other.
            lock (settings)
            {
                return settings.Contains(a_Key);
            }
        }

        /// <summary>
        /// Javadoc for method :  Get a value given a name from the application settings. This value is valid in background thread 
        /// </summary>
        /// <param name="a_Context"> </param>
        /// <param name="a_PrefsName"> The preferences file set name </param>
        /// <param name="a_Key"> Name of preference to retrieve </param>
        /// <param name="a_DefaultValue"> Value to get if the preference doesn't exists </param>
        /// <returns> value preference value </returns>
        public static object getObject(Context a_Context, string a_PrefsName, string a_Key, object a_DefaultValue)
        {
            object value = null;
            lock (settings)
            {
                // If the key holds a value of a different type, TryGetValue is expected to fail
                // and the default is returned instead of a cast exception.
                if (!settings.TryGetValue(a_Key, out value))
                {
                    value = a_DefaultValue;
                }
            }
            return value;
        }
		
        public static bool getBoolean(Context a_Context, string a_PrefsName, string a_Key, bool a_DefaultValue)
        {
            bool value = false;
            lock (settings)
            {
                if (!settings.TryGetValue(a_Key, out value))
                {
                    value = a_DefaultValue;
                }
            }
            return value;
        }

        public static int getInt(Context a_Context, string a_PrefsName, string a_Key, int a_DefaultValue)
        {
            int value = 0;
            lock (settings)
            {
                if (!settings.TryGetValue(a_Key, out value))
                {
                    value = a_DefaultValue;
                }
            }

            return value;
        }

        public static long getLong(Context a_Context, string a_PrefsName, string a_Key, long a_DefaultValue)
        {
            long value = 0;
            lock (settings)
            {
                if (!settings.TryGetValue(a_Key, out value))
                {
                    value = a_DefaultValue;
                }
            }
            return value;
        }

        public static string getString(Context a_Context, string a_PrefsName, string a_Key, string a_DefaultValue)
        {
            string value = null;
            lock (settings)
            {
                if (!settings.TryGetValue(a_Key, out value))
                {
                    value = a_DefaultValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Javadoc for method :  Save a value in the application settings. This value is valid in background thread !
        /// </summary>
        /// <param name="a_Context"> </param>
        /// <param name="a_PrefsName"> The preferences file set name </param>
        /// <param name="a_Key"> Name of preference to modify </param>
        /// <param name="a_Value"> New value for the preference </param>
        public static void setObject(Context a_Context, string a_PrefsName, string a_Key, object a_Value)
        {
            lock (settings)
            {
                // Contains then indexer or Add keeps Add from throwing on a key that already
                // exists.
                if (settings.Contains(a_Key))
                {
                    settings[a_Key] = a_Value;
                }
                else
                {
                    settings.Add(a_Key, a_Value);
                }
                // Saving on every write persists the change at once, at the cost of a storage
                // write per call.
                settings.Save();
            }
        }

        public static void setBoolean(Context a_Context, string a_PrefsName, string a_Key, bool a_Value)
        {
            lock (settings)
            {
                if (settings.Contains(a_Key))
                {
                    settings[a_Key] = a_Value;
                }
                else
                {
                    settings.Add(a_Key, a_Value);
                }
                settings.Save();
            }
        }

        public static void setInt(Context a_Context, string a_PrefsName, string a_Key, int a_Value)
        {
            lock (settings)
            {
                if (settings.Contains(a_Key))
                {
                    settings[a_Key] = a_Value;
                }
                else
                {
                    settings.Add(a_Key, a_Value);
                }
                settings.Save();
            }
        }

        public static void setLong(Context a_Context, string a_PrefsName, string a_Key, long a_Value)
        {
            lock (settings)
            {
                if (settings.Contains(a_Key))
                {
                    settings[a_Key] = a_Value;
                }
                else
                {
                    settings.Add(a_Key, a_Value);
                }
                settings.Save();
            }
        }

        public static void setString(Context a_Context, string a_PrefsName, string a_Key, string a_String)
        {
            lock (settings)
            {
                if (settings.Contains(a_Key))
                {
                    settings[a_Key] = a_String;
                }
                else
                {
                    settings.Add(a_Key, a_String);
                }
                settings.Save();
            }
        }

        /// <summary>
        /// Removes every key, including the service version records that ServiceFactory reads, so
        /// all components see an upgrade from -1 on the next open.
        /// </summary>
        public static void clear(Context a_Context)
        {
            lock (settings)
            {
                settings.Clear();
                settings.Save();
            }
        }

        public static bool isSyncWhileRoaming(Context a_Context)
        {
            // Roaming sync is off unless the user turned it on.
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "SyncRoaming", false);
        }


        public static void setSyncWhileRoaming(Context a_Context, bool a_SyncRoaming)
        {
            // A null context makes the call do nothing, even though the storage does not use the
            // context.
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "SyncRoaming", a_SyncRoaming);
                // allow to prompt again when leaving and coming back to roaming zone after re enabling sync roaming
                setRoamingPopupValidated(a_Context, false);
                setBoolean(a_Context, com.tortatra.tools.IPreferenceManager.PREFS_NAME, "RoamingPopupDontPrompt", false);
            }
        }

        public static bool isRoamingPopupValidated(Context a_Context)
        {
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "RoamingPopupValidated", false);
        }

        public static void setRoamingPopupValidated(Context a_Context, bool a_RoamingPopupValidated)
        {
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "RoamingPopupValidated", a_RoamingPopupValidated);
            }
        }

        public static bool isUseDataConnectWhenWifiOff(Context a_Context)
        {
            // Defaults to true, so mobile data is used when Wi-Fi is off unless the user disabled
            // it.
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "UseDataConnectWhenWifiOff", true);
        }

        public static void setUseDataConnectWhenWifiOff(Context a_Context, bool a_DataConnect)
        {
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "UseDataConnectWhenWifiOff", a_DataConnect);
            }
        }

        public static bool isSyncStatusWhenRoaming(Context a_Context)
        {
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "SyncStatusWhenRoaming", true);
        }

        public static void setSyncStatusWhenRoaming(Context a_Context, bool a_StatusRoaming)
        {
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "SyncStatusWhenRoaming", a_StatusRoaming);
            }
        }

        public static bool isStopSyncWhenBatteryLow(Context a_Context)
        {
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "StopSyncWhenBatteryLow", true);
        }

        public static void setStopSyncWhenBatteryLow(Context a_Context, bool a_StopSyncBattery)
        {
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "StopSyncWhenBatteryLow", a_StopSyncBattery);
            }
        }

        public static bool isRoamingPopupDontPrompt(Context a_Context)
        {
            return getBoolean(a_Context, IPreferenceManager.PREFS_NAME, "RoamingPopupDontPrompt", false);
        }

        public static void setRoamingPopupDontPrompt(Context a_Context, bool a_RoamingPopupDontPrompt)
        {
            if (a_Context != null)
            {
                setBoolean(a_Context, IPreferenceManager.PREFS_NAME, "RoamingPopupDontPrompt", a_RoamingPopupDontPrompt);
            }
        }

        public static void remove(Context a_Context, string a_PrefsName, string a_Key)
        {
            lock (settings)
            {
                // Saves only when a key was actually removed; removing a missing key leaves
                // storage untouched.
                if (settings.Remove(a_Key))
                {
                    settings.Save();
                }
            }
        }
    }
}
