/*
 * Loads fifteen server URL values from the service's configuration parameters when the service is
 * created and copies them into the debug settings store. onCreate reads each parameter into a
 * private field and then calls checkServerInfo, which writes a field to DebugSettingsManager only
 * where that setting is null or empty. It does this only if the shared-data database already
 * exists. The intent, bind and lifecycle hooks other than onCreate and onStart do nothing beyond
 * returning default values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using com.tortatra.service;
using com.tortatra.basis;
using com.quavizo.MelvoBex;
using com.quavizo.MelvoBex.ViewModel;


namespace com.quavizo
{
	public class DebugconfigManager : BAbstractServiceComponent, IIntentReceiver, IIntentResponder
	{
        /// <summary>
        /// Parameter keys for the sync URLs, one per environment; onCreate reads each into the
        /// matching mSync field.
        /// </summary>
        public const string PARAMETER_IOT_URL = "sync_url_iot";
        public const string PARAMETER_QA_URL = "sync_url_qa";
		public const string PARAMETER_PROD_URL = "sync_url_prod";
        public const string PARAMETER_PREPROD_URL = "sync_url_preprod";
        public const string PARAMETER_TEMP_URL = "sync_url_manual";

        /// <summary>
        /// Keys for the wifi variants of the sync URLs, read into the mSync...wifi fields.
        /// </summary>
        public const string PARAMETER_IOT_URL_WIFI = "sync_url_iot_wifi";
        public const string PARAMETER_QA_URL_WIFI = "sync_url_qa_wifi";
        public const string PARAMETER_PROD_URL_WIFI = "sync_url_prod_wifi";
        public const string PARAMETER_PREPROD_URL_WIFI = "sync_url_preprod_wifi";
        public const string PARAMETER_TEMP_URL_WIFI = "sync_url_manual_wifi";

        /// <summary>
        /// Keys for the SOAP URLs; the "manual" key feeds mSoapTempUrl, which is later written
        /// through updateManualSoapUrl.
        /// </summary>
        public const string PARAMETER_IOT_URL_SOAP = "soap_url_iot";
        public const string PARAMETER_QA_URL_SOAP = "soap_url_qa";
        public const string PARAMETER_PROD_URL_SOAP = "soap_url_prod";
        public const string PARAMETER_PREPROD_URL_SOAP = "soap_url_preprod";
        public const string PARAMETER_TEMP_URL_SOAP = "soap_url_manual";

        /// <summary>
        /// Set once in onCreate by casting serviceManager.getContext(); nothing else in this class
        /// reads it.
        /// </summary>
        protected internal Context mContext;

        /// <summary>
        /// Whatever getString returns for each key, including null for an absent one, is stored
        /// here unchanged and may later be copied into the settings store.
        /// </summary>
        private string mSyncIotUrl;
        private string mSyncQaUrl;
        private string mSyncProdUrl;
        private string mSyncPreprodUrl;
        private string mSyncTempUrl;

        private string mSyncIotUrlwifi;
        private string mSyncQaUrlwifi;
        private string mSyncProdUrlwifi;
        private string mSyncPreprodUrlwifi;
        private string mSyncTempUrlwifi;

        private string mSoapIotUrl;
        private string mSoapQaUrl;
        private string mSoapProdUrl;
        private string mSoapPreprodUrl;
        private string mSoapTempUrl;

        /// <summary>
        /// The fields must be filled before checkServerInfo runs, because that method copies them
        /// into the settings store; reordering would seed the settings with nulls.
        /// </summary>
        public override void onCreate(IServiceManager serviceManager, ServiceParserConfig.TServiceParameters a_ConfigParams, Dictionary<string, ShareObject> a_ShareObjects)
		{
			mContext = (Context)serviceManager.getContext();


            mSyncIotUrl = a_ConfigParams.getString(PARAMETER_IOT_URL);
            mSyncPreprodUrl = a_ConfigParams.getString(PARAMETER_PREPROD_URL);
            mSyncProdUrl = a_ConfigParams.getString(PARAMETER_PROD_URL);
            mSyncQaUrl = a_ConfigParams.getString(PARAMETER_QA_URL);
            mSyncTempUrl = a_ConfigParams.getString(PARAMETER_TEMP_URL);

            mSyncIotUrlwifi = a_ConfigParams.getString(PARAMETER_IOT_URL_WIFI);
            mSyncPreprodUrlwifi = a_ConfigParams.getString(PARAMETER_PREPROD_URL_WIFI);
            mSyncProdUrlwifi = a_ConfigParams.getString(PARAMETER_PROD_URL_WIFI);
            mSyncQaUrlwifi = a_ConfigParams.getString(PARAMETER_QA_URL_WIFI);
            mSyncTempUrlwifi = a_ConfigParams.getString(PARAMETER_TEMP_URL_WIFI);

            mSoapIotUrl = a_ConfigParams.getString(PARAMETER_IOT_URL_SOAP);
            mSoapPreprodUrl = a_ConfigParams.getString(PARAMETER_PREPROD_URL_SOAP);
            mSoapProdUrl = a_ConfigParams.getString(PARAMETER_PROD_URL_SOAP);
            mSoapQaUrl = a_ConfigParams.getString(PARAMETER_QA_URL_SOAP);
            mSoapTempUrl = a_ConfigParams.getString(PARAMETER_TEMP_URL_SOAP);

            // Runs last, after every field has been read.
            checkServerInfo();
		}

		public override void onDestroy()
		{
		}

		public override void onStart(object a_BundleParams)
		{
			// Only defers to the base component; this class adds no start-up work.
			base.onStart(a_BundleParams);

		}

		public override void onUpgrade(int a_OldVersion, int a_NewVersion)
		{
		}

		/// <summary>
		/// Returning null means no binding object is offered to callers.
		/// </summary>
		public override object onBind(object a_Intent)
		{
			return null;
		}

		public void onReceiveIntent(Intent a_Intent)
		{
		}

		/// <summary>
		/// Returns 0 and leaves a_OutIntent untouched.
		/// </summary>
		public int onRespondIntent(Intent a_InIntent, Intent a_OutIntent)
		{
			return 0;
		}

        /// <summary>
        /// Seeds each stored debug setting from configuration only when the stored value is
        /// missing. For example, if getQaUrl() returns "" and the config holds a QA URL, that URL
        /// is written; if getQaUrl() already returns a non-empty string, the config value is
        /// ignored, so values changed at runtime survive restarts.
        /// </summary>
        protected internal virtual bool checkServerInfo()
        {
            // The settings are only seeded when the database at this isolated-storage path already
            // exists; if it does not, nothing is written and the method still returns true.
            SharedDataViewModel model = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf");

            if (model.SDContext.DatabaseExists())
            {
                // Each getter is called once or twice per check, once for the null test and again
                // for the length test when the value is non-null.
                if (DebugSettingsManager.getIotUrl() == null || DebugSettingsManager.getIotUrl().Length == 0)
                { DebugSettingsManager.updateIotUrl(mSyncIotUrl); }

                if (DebugSettingsManager.getIotUrlWifi() == null || DebugSettingsManager.getIotUrlWifi().Length == 0)
                { DebugSettingsManager.updateIotUrlWifi(mSyncIotUrlwifi); }

                if (DebugSettingsManager.getIOTSoapUrl() == null || DebugSettingsManager.getIOTSoapUrl().Length == 0)
                { DebugSettingsManager.updateIOTSoapUrl(mSoapIotUrl); }

                if (DebugSettingsManager.getPreProdUrl() == null || DebugSettingsManager.getPreProdUrl().Length == 0)
                { DebugSettingsManager.updatePreProdUrl(mSyncPreprodUrl); }

                if (DebugSettingsManager.getPreProdUrlWifi() == null || DebugSettingsManager.getPreProdUrlWifi().Length == 0)
                { DebugSettingsManager.updatePreProdUrlWifi(mSyncPreprodUrlwifi); }

                if (DebugSettingsManager.getPreProdSoapUrl() == null || DebugSettingsManager.getPreProdSoapUrl().Length == 0)
                { DebugSettingsManager.updatePreProdSoapUrl(mSoapPreprodUrl); }

                if (DebugSettingsManager.getProdUrl() == null || DebugSettingsManager.getProdUrl().Length == 0)
                { DebugSettingsManager.updateProdUrl(mSyncProdUrl); }

                if (DebugSettingsManager.getProdUrlWifi() == null || DebugSettingsManager.getProdUrlWifi().Length == 0)
                { DebugSettingsManager.updateProdUrlWifi(mSyncProdUrlwifi); }

                if (DebugSettingsManager.getProdSoapUrl() == null || DebugSettingsManager.getProdSoapUrl().Length == 0)
                { DebugSettingsManager.updateProdSoapUrl(mSoapProdUrl); }

                if (DebugSettingsManager.getQaUrl() == null || DebugSettingsManager.getQaUrl().Length == 0)
                { DebugSettingsManager.updateQaUrl(mSyncQaUrl); }

                if (DebugSettingsManager.getQaUrlWifi() == null || DebugSettingsManager.getQaUrlWifi().Length == 0)
                { DebugSettingsManager.updateQaUrlWifi(mSyncQaUrlwifi); }

                if (DebugSettingsManager.getQASoapUrl() == null || DebugSettingsManager.getQASoapUrl().Length == 0)
                { DebugSettingsManager.updateQASoapUrl(mSoapQaUrl); }

                // The temp and manual names refer to the same fifth URL set: the sync_url_manual
                // keys feed the Temp settings, and soap_url_manual feeds the ManualSoap setting.
                if (DebugSettingsManager.getTempUrl() == null || DebugSettingsManager.getTempUrl().Length == 0)
                { DebugSettingsManager.updateTempUrl(mSyncTempUrl); }


                if (DebugSettingsManager.getTempUrlWifi() == null || DebugSettingsManager.getTempUrlWifi().Length == 0)
                { DebugSettingsManager.updateTempUrlWifi(mSyncTempUrlwifi); }

                if (DebugSettingsManager.getManualSoapUrl() == null || DebugSettingsManager.getManualSoapUrl().Length == 0)
                { DebugSettingsManager.updateManualSoapUrl(mSoapTempUrl); }

            }

            // The result is always true, whether or not the database existed or anything was
            // written.
            return true;
        }
	}
}
