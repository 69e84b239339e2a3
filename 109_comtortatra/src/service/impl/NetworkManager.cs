/*
 * Watches the device's network availability and passes connect, disconnect and interface-type
 * switch notices to listeners that register through a share object. onCreate builds the listener
 * list, the share object returned by ShareObject and the remembered interface type. onStart
 * subscribes to DeviceNetworkInformation.NetworkAvailabilityChanged and onDestroy unsubscribes, so
 * notices arrive only between those two calls. The handler, the nested share object and
 * isSameNetworkType all work on the same listener list and stored interface type, and the share
 * object reaches them through its reference to this manager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Net.NetworkInformation;
using com.tortatra.app;
using com.tortatra.basis;

namespace com.tortatra.service.impl
{
	/// <summary>
	/// Component Network Manager
	/// </summary>
	public class NetworkManager : BAbstractServiceComponent
	{
	#region "Const"
		private const String TAG = "NetworkManager - ";

		/// <summary>
		/// Name given to the share object created in onCreate.
		/// </summary>
		public const String NETWORK_SHARE_OBJECT = "NetworkShareObject";
	#endregion

	#region "private Members"
		/// <summary>
		/// The context of component
		/// </summary>
		private Context mContext;
		
		/// <summary>
		/// True if component is started
		/// </summary>
		private bool mbStarted = false;
		
		/// <summary>
		/// The event listener
		/// </summary>
		private List<NetworkEventListener> mNetworkEventListenerList;

		/// <summary>
		/// The native share object with upper layers
		/// </summary>
		private NetworkShareObject mNetworkShareObject;
		
		/// <summary>
		/// The interface type seen last. It is read in onCreate and refreshed after every handled
		/// notice, and CharacteristicUpdate compares against it to decide whether listeners get
		/// networkSwitch.
		/// </summary>
		private NetworkInterfaceType currentNetworkInterfaceType;
	#endregion

	#region "Constructor"
		public NetworkManager()
		{}
	#endregion
		
	#region "Public Methods"
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#isStarted()
		 */
		public override Boolean Started
		{
			get
			{
				return mbStarted;
			}
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#getShareObject()
		 */
		public override ShareObject ShareObject
		{
			get
			{
				return mNetworkShareObject;
			}
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#onCreate(com.tortatra.service.IServiceManager)
		 */
		public override void onCreate(IServiceManager a_ServiceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<String, ShareObject> a_ShareObjects)
		{
			if (BAppConfig.VERBOSE)
			{
				Log.d("PHONEBACKUP_SRV", TAG + "onCreate");
			}

			mContext = (Context)a_ServiceManager.getContext();
			// Each onCreate makes a fresh list, which drops any listeners registered before. The
			// share object built next gets this manager both as its enclosing instance and as its
			// wrapped object. The starting interface type is read here so that the first
			// CharacteristicUpdate has a value to compare with.
			mNetworkEventListenerList = new List<NetworkEventListener>();

			// Set a ShareObject object visible by an external object
			mNetworkShareObject = new NetworkShareObject(this, NETWORK_SHARE_OBJECT, this);
			
			// Get the current network type
			currentNetworkInterfaceType = NetworkInterface.NetworkInterfaceType;
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#onStart(java.lang.Object)
		 */
		public override void onStart(Object a_BundleParams)
		{
			if (BAppConfig.DEBUG)
			{
				Log.v("PHONEBACKUP_SRV", TAG + "onStart");
			}

			mbStarted = true;
			// Each call adds the handler again, so two onStart calls without an onDestroy between
			// them make every notice reach the listeners twice.
			DeviceNetworkInformation.NetworkAvailabilityChanged += NetworkAvailabilityChanged;
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#onDestroy()
		 */
		public override void onDestroy()
		{
			if (BAppConfig.DEBUG)
			{
				Log.v("PHONEBACKUP_SRV", TAG + "onDestroy");
			}

			// Only unsubscribes and clears the started flag. Registered listeners stay in the list
			// and hear notices again if onStart runs later.
			DeviceNetworkInformation.NetworkAvailabilityChanged -= NetworkAvailabilityChanged;
			mbStarted = false;
		}
		
		
		/// <summary>
		/// Dispatches one notice by its type. Connect and disconnect notices reach every listener,
		/// while CharacteristicUpdate reaches them only when the interface type moves to another
		/// group. Listeners must not register or unregister inside a callback, because changing a
		/// List during foreach makes the enumeration throw InvalidOperationException.
		/// </summary>
		public void NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
		{
			NetworkNotificationType eventType = e.NotificationType;
			switch(eventType)
			{
				case NetworkNotificationType.InterfaceConnected:
					// Intent Network changed
					if (BAppConfig.DEBUG)
					{
						Log.w("PHONEBACKUP_SRV", TAG + "onReceive oNetworkInfo Connected()");
					}

					// Listeners run in registration order, and before the stored type is refreshed
					// below, so during their callbacks it still holds the earlier type.
					if (mNetworkEventListenerList != null)
					{
						foreach (NetworkEventListener lListener in mNetworkEventListenerList)
						{
							lListener.networkConnected();
						}
					}
					
					// retrieve the current network type
					currentNetworkInterfaceType = NetworkInterface.NetworkInterfaceType;

				break;

				case NetworkNotificationType.InterfaceDisconnected:

					if (BAppConfig.DEBUG)
					{
						Log.w("PHONEBACKUP_SRV", TAG + "onReceive oNetworkInfo NOT Connected()");
					}

					if (mNetworkEventListenerList != null)
					{
						foreach (NetworkEventListener lListener in mNetworkEventListenerList)
						{
							lListener.networkDisConnected();
						}
					}
					
					// retrieve the current network type
					currentNetworkInterfaceType = NetworkInterface.NetworkInterfaceType;

				break;

				case NetworkNotificationType.CharacteristicUpdate:
					if (BAppConfig.DEBUG)
					{
						Log.i("PHONEBACKUP_SRV", TAG + "onReceive update CurrentNetworkType " + e.NetworkInterface.InterfaceType);
					}
					// Example: a stored Wireless80211 and a new Ethernet count as the same group,
					// so no networkSwitch is sent. A stored Wireless80211 and a new
					// MobileBroadbandGsm differ, so every listener gets networkSwitch.
					if(!this.isSameNetworkType(currentNetworkInterfaceType, e.NetworkInterface.InterfaceType))
					{
						if (mNetworkEventListenerList != null)
						{
							foreach (NetworkEventListener lListener in mNetworkEventListenerList)
							{
								lListener.networkSwitch();
							}
						}
					}
					// The type is stored whether or not listeners were told, so the next update
					// compares against it.
					currentNetworkInterfaceType = e.NetworkInterface.InterfaceType; 
				break;
				
			}
			
		}
		
		/// <summary>
		/// Two types count as the same when they are equal or form one of two pairs, in either
		/// order: Ethernet with Wireless80211, or MobileBroadbandGsm with MobileBroadbandCdma. A
		/// type outside these four matches only itself.
		/// </summary>
		public bool isSameNetworkType(NetworkInterfaceType a_Type1, NetworkInterfaceType a_Type2)
		{
			bool lResult = false;
			if(a_Type1 == a_Type2)
			{
				lResult = true;
			}
			else
			{
				switch (a_Type1) {
					case NetworkInterfaceType.Ethernet :
						lResult = (a_Type2 == NetworkInterfaceType.Wireless80211);
					break;
					case NetworkInterfaceType.Wireless80211 :
						lResult = (a_Type2 == NetworkInterfaceType.Ethernet);
					break;
					case NetworkInterfaceType.MobileBroadbandGsm :
						lResult = (a_Type2 == NetworkInterfaceType.MobileBroadbandCdma);
					break;
					case NetworkInterfaceType.MobileBroadbandCdma :
						lResult = (a_Type2 == NetworkInterfaceType.MobileBroadbandGsm);
					break;
				}
			}
			return lResult;
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#getDatabaseComponent()
		 */
		public List<IDatabaseComponent> getDatabaseComponents()
		{
			// no native component in this manager
			return null;
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BAbstractServiceComponent#onUpgrade(int, int)
		 */
		public override void onUpgrade(int a_OldVersion, int a_NewVersion)
		{
			// no native component in this manager
			// nothing to do
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.BServiceComponent#onBind(java.lang.Object)
		 */
		public override Object onBind(Object a_Intent)
		{
			// No bind object is offered, so callers get null.
			return null;
		}
		
	#endregion
		
	#region "NetworkShareObject class"
		/**
		 * Share object.
		 */
		private class NetworkShareObject : ShareObject, INetworkEventRegister
		{
			/// <summary>
			/// Passes the name and wrapped object to the base ShareObject and keeps the manager, so
			/// that register and unregister can reach its private listener list.
			/// </summary>
			public NetworkShareObject(NetworkManager enclosingInstance, String name, Object a_Object) : base(name, a_Object)
			{
				InitBlock(enclosingInstance);
			}
			
			private void  InitBlock(NetworkManager enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			private NetworkManager enclosingInstance;
			
			public NetworkManager Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			/**
			 * {@inheritDoc}
			 * @see com.tortatra.service.impl.NetworkManager$INetworkEventRegister#registerNetworkEvent(com.tortatra.service.impl.NetworkManager$NetworkEventListener)
			 */
			public virtual void  registerNetworkEvent(NetworkEventListener a_NetworkEventListener)
			{
				if (BAppConfig.DEBUG)
				{
					Log.w("PHONEBACKUP_SRV", TAG + "registerEventListener");
				}

				// The list is null only if onCreate never ran. A null listener is refused with an
				// error log rather than stored.
				if (enclosingInstance.mNetworkEventListenerList != null)
				{
					if (a_NetworkEventListener != null)
					{
						// Duplicates are not checked, so a listener added twice gets every notice
						// twice.
						enclosingInstance.mNetworkEventListenerList.Add(a_NetworkEventListener);
					}
					else
					{
						Log.e("PHONEBACKUP_SRV", TAG + "registerEventListener FAILED listener null");
					}
				}
				else
				{
					Log.e("PHONEBACKUP_SRV", TAG + "setEventListener FAILED mBatteryEventListenerList null");
				}
			}

			/**
			 * {@inheritDoc}
			 * @see com.tortatra.service.impl.NetworkManager$INetworkEventRegister#unregisterNetworkEvent(com.tortatra.service.impl.NetworkManager$NetworkEventListener)
			 */
			public virtual void  unregisterNetworkEvent(NetworkEventListener a_NetworkEventListener)
			{
				if (BAppConfig.DEBUG)
				{
					Log.w("PHONEBACKUP_SRV", TAG + "unregisterEventListener");
				}

				if (enclosingInstance.mNetworkEventListenerList != null)
				{
					if (a_NetworkEventListener != null)
					{
						// Remove drops only the first match, so a listener added twice needs two
						// unregister calls. A false result, meaning the listener was not in the
						// list, is logged.
						if (!enclosingInstance.mNetworkEventListenerList.Remove(a_NetworkEventListener))
						{
							Log.e("PHONEBACKUP_SRV", TAG + "unregisterEventListener FAILED to remove event listener");
						}
					}
					else
					{
						// A null argument clears every listener, not just one.
						enclosingInstance.mNetworkEventListenerList.Clear();
					}
				}
				else
				{
					Log.e("PHONEBACKUP_SRV", TAG + "unregisterEventListener FAILED mBatteryEventListenerList null");
				}
			}
		}
	#endregion
		
		/// <summary>
		/// NetworkAvailabilityChanged calls networkConnected or networkDisConnected on each connect
		/// or disconnect notice. It calls networkSwitch only when isSameNetworkType judges that the
		/// interface type has moved to another group.
		/// </summary>
		public interface NetworkEventListener
		{
			void networkSwitch();
			
			void networkConnected();
			
			void networkDisConnected();
		}
		/** This is an interface specific to this provider component */
		public  interface INetworkEventRegister
		{
			/**
			 * Registers the component from an event specific to this component.
			 * @param a_NetworkEventListener the network event listener to allow this listener to get network notifications
			 */
			void  registerNetworkEvent(NetworkEventListener a_NetworkEventListener);

			/**
			 * Unregisters the component from an event specific to this component.
			 * @param a_NetworkEventListener the network event listener to deny this listener to get network notifications
			 */
			void  unregisterNetworkEvent(NetworkEventListener a_NetworkEventListener);
		}
	}
	
}
