/*
 * Watches the device battery charge and tells registered listeners whether the level is good or
 * bad, using two thresholds so that small swings between them cause no callbacks. onCreate reads
 * and checks the "LevelBad" and "LevelGood" settings and creates the listener list and the share
 * object. onStart subscribes to charge-change events and checks once; onDestroy unsubscribes.
 * Other components register listeners through the share object. The list is locked while it
 * changes and copied before callbacks run. The last result is also kept in a static flag.
 */
using com.tortatra.basis;
using com.tortatra.service;
using com.tortatra.app;

using System.Data.Linq;
using System.Collections.Generic;

using Windows.Phone.Devices.Power;

using Microsoft.Phone.Info;

namespace com.tortatra.service.impl
{
	public class BatteryExManager : BAbstractServiceComponent
	{
		private const string TAG = "BatteryExManager - ";

		public const string BATTERY_EX_SHARE_OBJECT = "BatteryExShareObject";

		private Context mContext;
		private Battery mBattery;

		private bool mbStarted;

		private BatteryExShareObject mBatteryExShareObject;

		/// <summary>
		/// Created in onCreate. Register, unregister and snapshotListeners all lock on this list.
		/// </summary>
		private List<BatteryEventListener> mBatteryEventListenerList;

		/// <summary>
		/// Defaults are 25 and 35 percent. onCreate keeps the disconnect limit strictly below the
		/// connect limit.
		/// </summary>
		private int miRatioBatteryLimitForAutoDisconnect = RATIO_BATTERY_LIMIT_LOW;

		private int miRatioBatteryLimitForAutoConnect = RATIO_BATTERY_LIMIT_HIGH;

		public override bool Started
		{
			get
			{
				return mbStarted;
			}
		}

		public override ShareObject ShareObject
		{
			get
			{
				return mBatteryExShareObject;
			}
		}

		/// <summary>
		/// Static, so it is shared by every instance. It stays false until the first charge check.
		/// </summary>
		private static bool mbBadLevel = false;

		/// <summary>
		/// Battery Level Bad can be access with this attribute
		/// to avoid overhead memory.
		/// </summary>
		public static bool BatteryLevelBad
		{
			get
			{
				return mbBadLevel;
			}
		}

		public override void onCreate(IServiceManager a_ServiceManager,ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
		{
			if (BAppConfig.VERBOSE)
				Log.d("PHONEBACKUP_SRV",TAG + "onCreate");

			mContext = (Context)a_ServiceManager.getContext();
			mBattery = Battery.GetDefault();

			mBatteryEventListenerList = new List<BatteryEventListener>();

			mBatteryExShareObject = new BatteryExShareObject(this, BATTERY_EX_SHARE_OBJECT,this);

			// Battery Level limit used for auto disconnect
			miRatioBatteryLimitForAutoDisconnect = RATIO_BATTERY_LIMIT_LOW;
			// int.Parse throws on a non-numeric value. Values from 1 to 100 are accepted; any
			// other value keeps 25.
			string strLevel = a_ConfigParams.getString("LevelBad");
			if(null != strLevel)
			{
				int iLevel = int.Parse(strLevel);
				if (BAppConfig.DEBUG)
					Log.d("PHONEBACKUP_SRV",TAG + "onCreate LevelBad from config " + iLevel);
				if(iLevel > 0 && iLevel <= 100)
				{
					miRatioBatteryLimitForAutoDisconnect = iLevel;
					if (BAppConfig.DEBUG)
						Log.w("PHONEBACKUP_SRV",TAG + "onCreate miRatioBatteryLimitForAutoDisconnect " + miRatioBatteryLimitForAutoDisconnect);
				}
				else if (BAppConfig.DEBUG) // DEBUG
					Log.w("PHONEBACKUP_SRV",TAG + "onCreate bad LevelBad from config ");
			}
	      
			// Battery Level limit used for auto connect
			// Must be upper the previous limit
			miRatioBatteryLimitForAutoConnect = RATIO_BATTERY_LIMIT_HIGH;
			strLevel = a_ConfigParams.getString("LevelGood");
			if(null != strLevel)
			{
				int iLevel = int.Parse(strLevel);
				if (BAppConfig.DEBUG)
					Log.w("PHONEBACKUP_SRV",TAG + "onCreate levelGood from config "	+ iLevel);
				// LevelGood must only exceed the disconnect limit; it has no upper bound check.
				if(iLevel > miRatioBatteryLimitForAutoDisconnect)
				{
				miRatioBatteryLimitForAutoConnect = iLevel;
				}
				else if (BAppConfig.DEBUG) // DEBUG
					Log.w("PHONEBACKUP_SRV",TAG + "onCreate bad levelGood from config ");
			}
			// Example: "LevelBad" = 40 with no "LevelGood" leaves 40 against 35; 35 <= 40, so both
			// limits fall back to 25 and 35.
			if(miRatioBatteryLimitForAutoConnect <= miRatioBatteryLimitForAutoDisconnect)
			{
				if (BAppConfig.DEBUG)
					Log.w("PHONEBACKUP_SRV",TAG +
					"onCreate invalid value from config , then used default value");
				miRatioBatteryLimitForAutoDisconnect = RATIO_BATTERY_LIMIT_LOW;
				miRatioBatteryLimitForAutoConnect = RATIO_BATTERY_LIMIT_HIGH;
			}
		}

		public virtual void open()
		{
			// nothing to do
		}

		private const int RATIO_BATTERY_LIMIT_LOW = 25;

		private const int RATIO_BATTERY_LIMIT_HIGH = 35;


		public override void onStart(object a_BundleParams)
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "onStart");
			mbStarted = true;
			if(mBattery != null)
			{
				// Subscribes first and then checks at once, so the flag and the listeners get a
				// state without waiting for a change.
				mBattery.RemainingChargePercentChanged += this.BatteryChargePercentChanged;
				CheckBatteryCharge();
			}
		}

		public override void onDestroy()
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "onDestroy");
			if(mBattery != null)
				mBattery.RemainingChargePercentChanged -= BatteryChargePercentChanged;

			mbStarted = false;
		}

		public void BatteryChargePercentChanged(object  sender, object e)
		{
			CheckBatteryCharge();
		}

		/// <summary>
		/// On battery, with limits 25/35: 36% or more sets good and notifies good; 26–35% only sets
		/// the bad flag; 25% or less sets bad and notifies bad. The comparisons are strict, so
		/// exactly 35% counts as the middle band. On external power the level is treated as good.
		/// </summary>
		private void CheckBatteryCharge()
		{
			if (BAppConfig.DEBUG)
				Log.v("PHONEBACKUP_SRV",TAG + "BatteryChargePercentChanged");

			int level = mBattery.RemainingChargePercent;
			if(DeviceStatus.PowerSource == PowerSource.Battery)
			{
				if(level > miRatioBatteryLimitForAutoDisconnect)
				{
					// We always fire listeners because we can have delta interval switch
					if(level > miRatioBatteryLimitForAutoConnect)
					{
					mbBadLevel = false;
						// Level is now good
						if(mBatteryEventListenerList != null)
						{
							// A listener that registers or unregisters from inside this callback
							// only changes the list for later rounds, since a copy is iterated.
							foreach(BatteryEventListener batteryEventListener in snapshotListeners())
							{
								batteryEventListener.batteryLevelGood();
							}
						}
					}
					else
					{
					if (BAppConfig.DEBUG)
							Log.d("PHONEBACKUP_SRV",TAG + "onReceive ACTION_BATTERY_CHANGED - level superior to " +
								miRatioBatteryLimitForAutoDisconnect + "" + " but inferior to "	+
								miRatioBatteryLimitForAutoConnect);
					// In the middle band listeners keep the last state they were told.
					mbBadLevel = true;
					// This level is not good but we must not fire listeners
					return;
					}
				}
				else
				{
					if (BAppConfig.DEBUG)
						Log.d("PHONEBACKUP_SRV",TAG + "onReceive ACTION_BATTERY_CHANGED batteryLevelBad inferior to " + miRatioBatteryLimitForAutoDisconnect);
				mbBadLevel = true;
					// Level is now bad
					if(mBatteryEventListenerList != null)
					{
					foreach(BatteryEventListener batteryEventListener in snapshotListeners())
						{
							batteryEventListener.batteryLevelBad();
						}
					}
				}
			}
			else
			{
				if (BAppConfig.VERBOSE)
					 Log.w("PHONEBACKUP_SRV",TAG + "onReceive ACTION_BATTERY_CHANGED SUB/ AC plugged");
				// External power is plugged, level is supposed to be good
				mbBadLevel = false;
				// While external power is connected, every charge change notifies good again.
				if(mBatteryEventListenerList != null)
				{
					foreach(BatteryEventListener batteryEventListener in snapshotListeners())
					{
						batteryEventListener.batteryLevelGood();
					}
				}
			}
          
		}

		/// <summary>
		/// The copy is taken under the lock so that callbacks run without holding it.
		/// </summary>
		private BatteryEventListener[] snapshotListeners()
		{
			lock(mBatteryEventListenerList)
			{
				return mBatteryEventListenerList.ToArray();
			}
		}

		public List<IDatabaseComponent> getDatabaseComponents()
		{
			return null;
		}

		public override void onUpgrade(int a_OldVersion, int a_NewVersion)
		{
		}

		public override object onBind(object a_Intent)
		{
			return null;
		}
	 
		public interface BatteryEventListener
		{
			void batteryLevelBad();
			void batteryLevelGood();
		}

		private class BatteryExShareObject : ShareObject, IBatteryExEventRegister
		{
			private readonly BatteryExManager enclosingInstance;

			public BatteryExManager Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
			}

			public BatteryExShareObject(BatteryExManager enclosingInstance, string name, object a_Object) : base(name, a_Object)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// A null listener is logged and ignored. Duplicates are not checked, so a listener
			/// added twice is notified twice.
			/// </summary>
			public virtual void registerBatteryEventListener(BatteryEventListener a_BatteryEventListener)
			{
				if (BAppConfig.DEBUG)
					Log.w("PHONEBACKUP_SRV",TAG + "registerEventListener");

				if(enclosingInstance.mBatteryEventListenerList != null)
				{
					if(a_BatteryEventListener != null)
						lock(enclosingInstance.mBatteryEventListenerList)
							enclosingInstance.mBatteryEventListenerList.Add(a_BatteryEventListener);
					else
						Log.e("PHONEBACKUP_SRV",TAG + "registerEventListener FAILED listener null");
				}
				else
					Log.e("PHONEBACKUP_SRV",TAG + "setEventListener FAILED mBatteryEventListenerList null");
			}

			/// <summary>
			/// A null argument removes every listener. Otherwise only the first matching entry is
			/// removed, and a miss is logged.
			/// </summary>
			public virtual void unregisterBatteryEventListener(BatteryEventListener a_BatteryEventListener)
			{
				if (BAppConfig.DEBUG)
					Log.w("PHONEBACKUP_SRV",TAG + "unregisterEventListener");

				if(enclosingInstance.mBatteryEventListenerList != null)
				{
					// The lock covers the whole if/else that follows, including Clear.
					lock(enclosingInstance.mBatteryEventListenerList)
					if(a_BatteryEventListener != null)
					{
						if(!enclosingInstance.mBatteryEventListenerList.Remove(a_BatteryEventListener))
							Log.e("PHONEBACKUP_SRV",TAG + "unregisterEventListener FAILED to remove event listener");
					}
					else
						enclosingInstance.mBatteryEventListenerList.Clear();
				}
				else
					Log.e("PHONEBACKUP_SRV",TAG + "unregisterEventListener FAILED mBatteryEventListenerList null");
			}
	 
		}
	 
		/// <summary>
		/// BatteryExShareObject is private, so callers reach register and unregister by casting the
		/// share object to this interface.
		/// </summary>
		public interface IBatteryExEventRegister
		{
			void registerBatteryEventListener(BatteryEventListener a_BatteryEventListener);
			void unregisterBatteryEventListener(BatteryEventListener a_BatteryEventListener);
		}


	}
}
