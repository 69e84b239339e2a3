/*
 * Wraps a native cellular object made at construction and exposes its subscriber and device
 * identifiers (configuration, MCC, MNC, IMSI, subscriber numbers, IMEI, MEID) as strings. It also
 * passes the native object's change notices on as managed events. Every method first checks the
 * native reference, so once Terminate has dropped it each getter returns null and Initialize and
 * RegisterEvent do nothing. Subscribers hear notices only after RegisterEvent has attached
 * forwarding handlers to the native object.
 */
using System;
using NativeCellular;
using Windows.Foundation;

namespace com.tortatra.service.impl
{
	/**
	 * Cellular Manager component
	 */
	public class CellularManager : ICellularmanager
	{
	#region "Fields"
		
		/// <summary>
		/// The native object that every call goes to. The constructor sets it and Terminate clears
		/// it, and nothing assigns it again, so after Terminate it stays null for the life of the
		/// instance.
		/// </summary>
		private Cellcore myNative;
		
	#endregion
		
	#region "Event"
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#onConfigurationChange(com.tortatra.service.IConfigurationChangedListener)
		 */
		public event ConfigurationChangedEventHandler ConfigurationChanged;
		
		private void OnConfigurationChanged(object s, object ea)
		{
			ConfigurationChanged();
		}

		/**
		 * {@inheritDoc}
		 */
		public event ImsiChangedEventHandler ImsiChanged;
		private void oImsiChanged(object s, object ea)
		{
			ImsiChanged();
		}
		
		/**
		 * {@inheritDoc}
		 */
		public event SubscriberNumbersChangedEventHandler SubscriberNumberChanged;
		private void oSubscriberNumberChanged(object s, object ea)
		{
			SubscriberNumberChanged();
		}

		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#onImeiChanged(com.tortatra.service.IImeiChangedListener)
		 */
		public event ImeiChangedEventHandler ImeiChanged;
		private void oImeiChanged(object s, object ea)
		{
			ImeiChanged();
		}
		
	#endregion
		
		#region "constructor"
		public CellularManager()
		{
			// This is the only place the native reference is assigned. If the factory yields null,
			// the instance behaves as if it were already terminated.
			myNative = Cellcore.Factory();
		}

		#endregion
		
		#region "Public Method "
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#initialize()
		 */
		public void Initialize()
		{
			// Does nothing once Terminate has run, so a terminated instance cannot be started
			// again; a new CellularManager is needed.
			if (myNative != null)
	        {
	            myNative.Initialize();
	        }
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#terminate()
		 */
		public void Terminate()
		{
			if (myNative != null)
            {
                // Shutdown runs before the reference is cleared, so the native object is told to
                // stop. Clearing it makes a second Terminate call do nothing.
                myNative.Shutdown();
                myNative = null;
            }
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#registerEvent()
		 */
		public void RegisterEvent()
		{
			// Every call adds another set of lambdas, so calling this twice makes each native
			// notification raise the managed event twice. Each lambda raises its event only when
			// the event has a subscriber.
			if (myNative != null)
	        {
	            myNative.ConfigurationChanged += (s, ea) =>
                {
                    ConfigurationChanged?.Invoke();
                };
                myNative.ImsiChanged += (s, ea) =>
                {
                    ImsiChanged?.Invoke();
                };
                myNative.SubscriberNumbersChanged += (s, ea) =>
                {
                    SubscriberNumberChanged?.Invoke();
                };
                // It is the native InfoCompleted notice, not a separate IMEI notice, that raises
                // ImeiChanged.
                myNative.InfoCompleted += (s, ea) =>
                {
                    ImeiChanged?.Invoke();
                };
	        }
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getConfiguration()
		 */
		public String GetConfiguration()
		{
			if (myNative != null)
            {
                // The native string is returned as given. When the native object is gone, null is
                // returned here, as in every getter below.
                return myNative.GetConfigurationAsString();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getMCC()
		 */
		public String GetMCC()
		{
			if (myNative != null)
            {
                return myNative.GetMCC();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getMNC()
		 */
		public String GetMNC()
		{
			if (myNative != null)
            {
                return myNative.GetMNC();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getIMSI()
		 */
		public String GetIMSI()
		{
			if (myNative != null)
            {
                return myNative.GetIMSI();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getSubscriberNumber()
		 */
		public String GetSubscriberNumber()
		{
			if (myNative != null)
            {
                return myNative.GetSubscriberNumbers();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getIMEI()
		 */
		public String GetIMEI()
		{
			if (myNative != null)
            {
                return myNative.GetIMEI();
            }
            return null;
		}
		
		/**
		 * {@inheritDoc}
		 * @see com.tortatra.service.ICellularmanager#getMEID()
		 */
		public String GetMEID()
		{
			if (myNative != null)
            {
                return myNative.GetMEID();
            }
            return null;
		}
		#endregion
	}
}
