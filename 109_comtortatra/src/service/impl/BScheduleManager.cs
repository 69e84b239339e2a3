/*
 * Abstract service component that runs an action on a daily schedule and while that action runs
 * follows its status through broadcast intents. On start, open builds two intent filters once,
 * registers the receiver with the narrow filter and the responder for the get-prefs action, and
 * creates a share object and a timer that does not fire. A set-schedule or on/off intent arms the
 * timer through scheduleNextAction. Each tick or reminder-alarm intent calls manageAction, which
 * switches the receiver to the full filter and calls the subclass's launchAction. A terminated or
 * cannot-start intent switches it back to the narrow filter. Subclasses supply every action name
 * and handler.
 */
using com.tortatra.basis;
using com.tortatra.service;
using com.tortatra.utils;

using System;
using System.Threading;
using System.Globalization;
using System.Data.Linq;
using System.Collections.Generic;

using com.tortatra.app;

namespace com.tortatra.service.impl
{
	abstract public class BScheduleManager : BAbstractServiceComponent
	{
		private const string TAG = "BScheduleManager - ";

		/// <summary>
		/// Name under which the schedule share object is exposed.
		/// </summary>
		public const string SCHEDULE_SHARE_OBJECT = "ScheduleShareObject";

		protected internal const int REQUEST_CODE_INTENT = 1;

		private const int ONE_DAY = 1;
		/// <summary>
		/// 86,400,000 ms, the default repeat period of the timer.
		/// </summary>
		protected const long INTERVAL_DAY = 1000*60*60*24;
      
		protected internal Context mContext;

		/// <summary>
		/// Hour and minute added to midnight of the target day in scheduleNextAction; onCreate sets
		/// both to 0, so by default the reminder falls at midnight.
		/// </summary>
		protected internal int mReminderHour = 0;
		protected internal int mReminderMinute = 0;
		/// <summary>
		/// Milliseconds until the first tick and between later ticks, as last passed to
		/// mTimer.Change.
		/// </summary>
		protected internal long mReminderTime;
		protected internal long mReminderPeriod;

		/// <summary>
		/// Narrow filter used while no action is running: reminder alarm, reset settings when
		/// non-empty, set schedule, on/off and set prefs.
		/// </summary>
		protected internal IntentFilter mIntentFilter;

		/// <summary>
		/// Full filter used while an action runs; it adds terminated, started and cannot-start to
		/// the narrow set.
		/// </summary>
		protected internal IntentFilter mIntentFilterFull;

		/// <summary>
		/// Created idle in open, replaced when scheduleNextAction resets, disposed by close or by
		/// an "off" on/off intent.
		/// </summary>
		protected internal Timer mTimer;

		private ScheduleShareObject mScheduleShareObject;
		private bool mbStarted;

		/// <summary>
		/// Keeps filter building and receiver registration to the first open after construction or
		/// after close.
		/// </summary>
		private bool mbRegisteredReceiver;

		protected internal IIntentReceiver mBroadcastReceiver;

		protected internal IIntentResponder mBroadcastResponder;

		public BScheduleManager()
		{
			InitBlock();
		}
		private void  InitBlock()
		{
			// One class serves both roles, but the receiver and the responder are two separate
			// instances.
			mBroadcastReceiver = new AnonymousClassBroadcastReceiver(this);
			mBroadcastResponder = new AnonymousClassBroadcastReceiver(this);
		}

		internal class AnonymousClassBroadcastReceiver : IIntentReceiver, IIntentResponder
		{
			private void  InitBlock(BScheduleManager enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private BScheduleManager enclosingInstance;
			public BScheduleManager Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}

			}
			public AnonymousClassBroadcastReceiver(BScheduleManager enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
	        
			/// <summary>
			/// Matches the upper-cased action against the action names. Reset-settings and
			/// reminder-alarm are compared as returned, not upper-cased, so they match only when
			/// the subclass returns them in upper case.
			/// </summary>
			public void onReceiveIntent(Intent a_Intent)
			{
				Context context = enclosingInstance.mContext;

				if (BAppConfig.DEBUG)
					Log.v("PHONEBACKUP_SRV",TAG + "onReceive = " + a_Intent.getAction());

				if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionResetSettings))
				{
					if (BAppConfig.DEBUG)
						Log.d("PHONEBACKUP_SRV", TAG + "==========> ACTION_RESET_SETTINGS <==========");
					Enclosing_Instance.resetSettings();
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionReminderAlarm))
				{
					if (BAppConfig.DEBUG)
						Log.d("PHONEBACKUP_SRV",TAG + "==========> ALARM <==========");
					enclosingInstance.manageAction(context, a_Intent);
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionTerminated.ToUpper()))
				{
					// Returns to the narrow filter, so started, terminated and cannot-start
					// broadcasts are ignored until the next launch widens the filter again.
					Enclosing_Instance.mContext.unregisterIntentReceiver(this);
					Enclosing_Instance.mContext.registerIntentReceiver(this, Enclosing_Instance.mIntentFilter);
					enclosingInstance.manageActionTerminated(a_Intent);
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionCannotStart.ToUpper()))
				{
					Enclosing_Instance.mContext.unregisterIntentReceiver(this);
					Enclosing_Instance.mContext.registerIntentReceiver(this, Enclosing_Instance.mIntentFilter);
					enclosingInstance.manageActionCannotStart(a_Intent);
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionStarted.ToUpper()))
				{
					enclosingInstance.manageActionStarted(a_Intent);
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionSetSchedule.ToUpper()))
				{
					// When the "firstTime" extra is true, the "firstDelay" extra (default one day)
					// sets the day count; otherwise getNextAlarmTime does.
					enclosingInstance.scheduleNextAction(true, a_Intent.getBooleanExtra("firstTime", false), a_Intent.getIntExtra("firstDelay", ONE_DAY));
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionSetOnOffSchedule.ToUpper()))
				{
					bool onoff = a_Intent.getBooleanExtra("onoff", false);
					if (BAppConfig.DEBUG)
						Log.v("PHONEBACKUP_SRV",TAG + "onReceive bOnOff " + onoff);
					if(onoff)
					{
						enclosingInstance.scheduleNextAction(true, a_Intent.getBooleanExtra("firstTime", false), a_Intent.getIntExtra("firstDelay", ONE_DAY));
					}
					else
					{
						// "Off" only disposes the timer. A later "on" or set-schedule works
						// because it passes reset = true, which creates a new timer.
						Enclosing_Instance.mTimer.Dispose();
					}
				}
				else if(a_Intent.getAction().ToUpper().Equals(Enclosing_Instance.ActionSetPrefs.ToUpper()))
				{
					enclosingInstance.manageActionSetPrefs(context, a_Intent);
				}
			}

			/// <summary>
			/// Returns 0 after answering get-prefs and -1 for any other action. The reply keeps the
			/// request's action and carries the value in an extra keyed by the action name.
			/// </summary>
			public int onRespondIntent(Intent a_InIntent,Intent a_OutIntent)
			{
				Context context = enclosingInstance.mContext;

				int iReturnValue = -1;

				if(a_InIntent.getAction().ToUpper().Equals(Enclosing_Instance.ActionGetPrefs.ToUpper()))
				{
					a_OutIntent.setAction(a_InIntent.getAction());
					int iPrefValue = enclosingInstance.manageActionGetPrefs(context);
					a_OutIntent.putExtra(enclosingInstance.ActionGetPrefs, iPrefValue);

					iReturnValue = 0;
				}
				return iReturnValue;
			}

		}

		public abstract void manageActionTerminated(Intent a_Intent);

		public abstract void manageActionStarted(Intent a_Intent);

		public abstract void manageActionCannotStart(Intent a_Intent);

		public abstract void manageActionSetPrefs(Context a_Context,Intent a_Intent);

		public abstract int manageActionGetPrefs(Context a_Context);

		protected internal abstract void launchAction(Context a_Context);

		protected internal abstract void resetSettings();

		public abstract string ActionReminderAlarm{get;}

		public abstract string ActionSetSchedule{get;}

		public abstract string ActionSetOnOffSchedule{get;}

		public abstract string ActionTerminated{get;}

		public abstract string ActionStarted{get;}

		public abstract string ActionCannotStart{get;}

		public abstract string ActionResetSettings{get;}

		public abstract string ActionSetPrefs{get;}

		public abstract string ActionGetPrefs{get;}


		public override bool Started
		{
			get
			{
				if (BAppConfig.DEBUG)
					Log.d("PHONEBACKUP_SRV",TAG + "isStarted mbStarted " + mbStarted);
				return mbStarted;
			}
		}

		public override ShareObject ShareObject
		{
			get
			{
				return mScheduleShareObject;
			}
		}

		/// <summary>
		/// Interval between two scheduled actions, in milliseconds
		/// </summary>
		protected internal virtual long RepeatInterval
		{
			get
			{
				if (BAppConfig.DEBUG)
					Log.v("PHONEBACKUP_SRV",TAG + "getRepeatInterval");
				return INTERVAL_DAY;
			}
		}

		/// <summary>
		/// Only captures the context. Intents are not handled until onStart calls open.
		/// </summary>
		public override void onCreate(IServiceManager a_ServiceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
		{
			mContext = (Context) a_ServiceManager.getContext();
			mReminderHour = 0;
			mReminderMinute = 0;
		}

		public override void onUpgrade(int a_OldVersion, int a_NewVersion)
		{
		}

		public override void onStart(object a_Params)
		{
			if (BAppConfig.DEBUG)
				Log.d("PHONEBACKUP_SRV",TAG + "onStart");
			open();
			
		}

		public override void onDestroy()
		{
			close();
		}

		/// <summary>
		/// Test if an action can be launched
		/// <para>
		/// This method is only used for tests purpose
		/// </para>
		/// </summary>
		/// <param name="a_Context">current context</param>
		/// <returns> true if the action can be launched, false else </returns>
		public virtual bool canLaunchAction(Context a_Context)
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "canLaunchAction NOT implempented");
			return true;
		}

		/// <summary>
		/// Part of middleware mechanism this method intercept the reminder intent
		/// and launch middleware actions
		/// </summary>
		/// <param name="a_Context"> the receiver context </param>
		/// <param name="a_Intent"> the received intent </param>
		protected internal virtual void manageAction(Context a_Context,Intent a_Intent)
		{
			// The intent is not read here; the timer path passes null.
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "manageAction ");
		 
			// Widens to the full filter before launching, so the started, terminated or
			// cannot-start broadcasts the action sends reach this receiver.
			mContext.unregisterIntentReceiver(mBroadcastReceiver);
			mContext.registerIntentReceiver(mBroadcastReceiver, mIntentFilterFull);

			launchAction(a_Context);
		}

		/// <summary>
		/// Schedule the next middleware reminder
		/// </summary>
		/// <param name="a_Reset"> reset at start id middleware </param>
		public virtual void scheduleNextAction(bool a_Reset, bool a_FirstTime)
		{
			scheduleNextAction(a_Reset, a_FirstTime, ONE_DAY);
		}

		/// <summary>
		/// Example: at 14:30 with the reminder at 0:00 and a one-day count, dtNext is the next
		/// midnight, so the first tick comes after 34,200,000 ms and then every 86,400,000 ms. With
		/// a zero-day count, dtNext is this morning's midnight; the negative gap is clamped to 0
		/// and the timer fires at once.
		/// </summary>
		public virtual void scheduleNextAction(bool a_Reset, bool a_FirstTime, int firstDelayFromToday)
		{
			GregorianCalendar tomorrow = new GregorianCalendar();

			DateTime dtToTick = DateTime.Now;

			if(a_Reset)
			{
				// Reset throws away the old schedule and replaces it with an idle timer before
				// re-arming.
				mTimer.Dispose ();
				mTimer = new Timer(new TimerCallback(TimerCallback), this, Timeout.Infinite, Timeout.Infinite);
			}

			// getNextAlarmTime returns a day count, not a time, so the cast to int is only a
			// narrowing.
			int iDays = a_FirstTime ? firstDelayFromToday : (int)getNextAlarmTime();
			DateTime dtNext = dtToTick.Date.AddDays(iDays).AddHours(mReminderHour).AddMinutes(mReminderMinute);
			mReminderTime = Math.Max(0L, (long)(dtNext - dtToTick).TotalMilliseconds);

			mReminderPeriod = RepeatInterval;

			// Arms the timer: the first callback comes after mReminderTime ms, then one every
			// mReminderPeriod ms.
			mTimer.Change(mReminderTime, mReminderPeriod);
		}

		/// <summary>
		/// Get the next alarm time
		/// 
		/// By default return the schedule delay
		/// </summary>
		/// <returns> alarm time for new alarm </returns>
		protected internal virtual long getNextAlarmTime()
		{
			// Logs the current time and passes it to getScheduleDelay; subclasses can override
			// either method to change the day count.
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "getNextAlarmTime mReminderHour " + mReminderHour + " mReminderMinute " + mReminderMinute);

			GregorianCalendar gregorianCalendar = new GregorianCalendar();

			DateTime dtToTick = DateTime.Now;

			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "Current Day of Month " + dtToTick.Day + " Month " + dtToTick.Month +
					" Year " + dtToTick.Year + " Hour of Day " + dtToTick.Hour + " M " + dtToTick.Minute);

			return getScheduleDelay(dtToTick);
		}

		/// <summary>
		/// Get the schedule delay depending on the given time
		/// 
		/// By default return 1 day
		/// </summary>
		/// <param name="a_time"> current date and time </param>
		/// <returns> a delay for scheduling the next action </returns>
		protected internal virtual int getScheduleDelay(DateTime a_time)
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "getScheduleDelay ONE_DAY");
			return ONE_DAY;
		}

		/// <summary>
		/// Marks the component started. After a close it builds the filters again, registers the
		/// narrow receiver and the prefs responder, and creates a new share object and an idle
		/// timer.
		/// </summary>
		protected internal virtual void open()
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "open");
			mbStarted = true;

			if(!mbRegisteredReceiver)
			{
				mIntentFilter = new IntentFilter(ActionReminderAlarm);

				// An empty reset-settings name is left out of both filters.
				if(!TextUtils.isEmpty(ActionResetSettings))
					mIntentFilter.AddAction(ActionResetSettings);

				mIntentFilter.AddAction(ActionSetSchedule);
				mIntentFilter.AddAction(ActionSetOnOffSchedule);
				mIntentFilter.AddAction(ActionSetPrefs);

				mIntentFilterFull = new IntentFilter(ActionTerminated);
				mIntentFilterFull.AddAction(ActionReminderAlarm);

				if(!TextUtils.isEmpty(ActionResetSettings))
					mIntentFilterFull.AddAction(ActionResetSettings);

				mIntentFilterFull.AddAction(ActionSetSchedule);
				mIntentFilterFull.AddAction(ActionCannotStart);

				mIntentFilterFull.AddAction(ActionStarted);

				mIntentFilterFull.AddAction(ActionSetOnOffSchedule);
				mIntentFilterFull.AddAction(ActionSetPrefs);

				// Only the narrow filter is registered at first; manageAction switches to the full
				// one.
				mContext.registerIntentReceiver(mBroadcastReceiver, mIntentFilter);
				mContext.registerIntentResponder(mBroadcastResponder, ActionGetPrefs);

				mbRegisteredReceiver = true;
			}	  
			  
			mScheduleShareObject = new ScheduleShareObject(this, SCHEDULE_SHARE_OBJECT,this);

			// Both times are Timeout.Infinite, so nothing fires until scheduleNextAction calls
			// Change.
			mTimer = new Timer(new TimerCallback(TimerCallback), this, Timeout.Infinite, Timeout.Infinite);
		}

		 /// <summary>
		 /// Disposes the timer, unregisters the receiver when it is registered, and clears the
		 /// started flag; the next open registers again.
		 /// </summary>
		 protected internal virtual void close()
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "close");

			if(mTimer != null)
				mTimer.Dispose ();

			if(mbRegisteredReceiver)
			{
				mContext.unregisterIntentReceiver(mBroadcastReceiver);
				mbRegisteredReceiver = false;
			}

			mbStarted = false;
		}

		 public List<IDatabaseComponent> getDatabaseComponents()
		 {
			 return null;
		 }

		 /// <summary>
		 /// Runs on a thread-pool thread. The state is the manager passed when the timer was built,
		 /// and the intent passed on is null.
		 /// </summary>
		 private static void TimerCallback(Object state)
		 {
			BScheduleManager scheduleManager = (BScheduleManager)state;
			scheduleManager.manageAction(scheduleManager.mContext, null);
		 }

		 /// <summary>
		 /// Lets other components start the action directly. runAction calls launchAction, not
		 /// manageAction, so the receiver keeps its current filter.
		 /// </summary>
		 public class ScheduleShareObject : ShareObject
		 {
			 private readonly BScheduleManager enclosingInstance;

			 public BScheduleManager Enclosing_Instance
			 {
				 get
				 {
					 return enclosingInstance;
				 }
			 }

			 public ScheduleShareObject(BScheduleManager enclosingInstance, string name, object a_Object) : base(name, a_Object)
			 {
				 this.enclosingInstance = enclosingInstance;
			 }
			
			/// <param name="a_Context">context to use, could be null, depend on impl</param>
			public virtual void runAction(Context a_Context)
			{
				enclosingInstance.launchAction(a_Context);
			}
	    }
	}
}
