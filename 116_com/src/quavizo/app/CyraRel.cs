using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using com.tortatra.app;
using com.tortatra.basis;
using com.quavizo.MelvoBex;

namespace com.quavizo.app
{
	/// <summary>
	/// Holds app-wide settings as static fields, so values read at startup replace these defaults
	/// for every reader in the process.
	/// </summary>
	public class CyraRel : AppConfig
	{
		private const string TAG = "CyraRel - ";


        public static Boolean SHOW_SECONDARYTILE = false;
		public static int MAX_SOAP_RETRIES = 3;
        /// <summary>
        /// 30 * 24 = 720 hours, which is thirty days between no-sync reminders.
        /// </summary>
        public static int NO_SYNC_REPAT_HOUR = 30 * 24;
        public static int NO_SYNC_REPAT_HOUR_OFFSET = 24;
        public static int NO_SYNC_REPAT_HOUR_DEBUG = 2;
        public static int NO_SYNC_REPAT_HOUR_OFFSET_DEBUG = 1;


        public CyraRel()
            : base()
		{
		}

		/// <summary>
		/// Called for every parameter when loading config. <br>
		/// You can override this method to alter or check specific parameters.
		/// </summary>
		/// <param name="a_Name"> Parameter name. </param>
		/// <param name="a_Value"> Parameter value. <br>
		/// You can modify it to change the parameter's value. </param>
		public override void parameter(string a_Name, string a_Value)
		{
			if (BAppConfig.DEBUG)
			{
				Log.d("PHONEBACKUP_SRV", TAG + a_Name + "=" + a_Value);
			}
			// Only this name is matched without regard to case; every other parameter name below
			// must match exactly. Convert.ToBoolean accepts "true" or "false" in any case and
			// throws on other text.
			if (a_Name.ToUpper().Equals("EnableSecondaryTile".ToUpper()) )                       
				SHOW_SECONDARYTILE        = System.Convert.ToBoolean(a_Value);

            else if (a_Name.Equals("NoSyncRepeatHours"))
            {
                // int.Parse throws on empty or non-numeric text, so a bad value stops the rest of
                // this parameter from being handled.
                CyraRel.NO_SYNC_REPAT_HOUR = int.Parse(a_Value);
                // The stored value is overwritten unless it equals the debug hour count, and a
                // stored zero is always overwritten. The debug count used here is whatever has
                // been loaded so far, so it depends on parameter order.
                if (IxtaDorerancesManager.getNoSyncRepeatDays() != CyraRel.NO_SYNC_REPAT_HOUR_DEBUG || IxtaDorerancesManager.getNoSyncRepeatDays() == 0) //Dont Update if User already set this value.
                { IxtaDorerancesManager.updateNoSyncRepeatDays(int.Parse(a_Value)); }
            }
            else if (a_Name.Equals("NoSyncRepeatHoursOffset"))
            {
                CyraRel.NO_SYNC_REPAT_HOUR_OFFSET = int.Parse(a_Value);
                // Same rule as for the repeat hours, compared against the offset's debug value.
                if (IxtaDorerancesManager.getNoSyncRepeatHoursOffset() != CyraRel.NO_SYNC_REPAT_HOUR_OFFSET_DEBUG || IxtaDorerancesManager.getNoSyncRepeatHoursOffset() == 0) //Dont Update if User already set this value.
                { IxtaDorerancesManager.updateNoSyncRepeatHoursOffset(int.Parse(a_Value)); }
            }
            else if (a_Name.Equals("NoSyncRepeatHoursDebug"))
            { CyraRel.NO_SYNC_REPAT_HOUR_DEBUG = int.Parse(a_Value); }
            else if (a_Name.Equals("NoSyncRepeatHoursOffsetDebug"))
            { CyraRel.NO_SYNC_REPAT_HOUR_OFFSET_DEBUG = int.Parse(a_Value); }
            else if (a_Name.Equals("MaxSoapRetries"))
            { CyraRel.MAX_SOAP_RETRIES = int.Parse(a_Value); }
		}
	}
}
