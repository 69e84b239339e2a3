/*
 * Keeps one lazily created client holding a device id and an operation table, both restored from
 * the phone application's transient state by Resume. DeviceId and AreOperationsAvailable only
 * reflect that data after Resume has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Telnezo.Api.Util;
using Telnezo.Api.Model;
using Newtonsoft.Json.Linq;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Collections;
using Telnezo.Api.Response;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Shell;

namespace Telnezo.Api
{
    /// <summary>
    /// An async client for the Telnezo API.
    /// </summary>
    public partial class TelnezoClient
    {
        /// <summary>
        /// State key under which Resume looks for the device id string.
        /// </summary>
        private const string DEVICEIDKEY = "TelnezoDeviceId";
        /// <summary>
        /// State key under which Resume looks for the operation table.
        /// </summary>
        private const string OPERATIONSKEY = "TelnezoOperations";
        public const int REQUESTTIMEOUT = 300000;
        private string deviceId;
        private IDictionary<string, Operation> operations;

        private ManualResetEvent manual;
        private Stream backgroundTransferStream;

        private static TelnezoClient instance;

        /// <summary>
        /// Private so that Instance is the only way to obtain a client.
        /// </summary>
        private TelnezoClient()
        {
            
        }        

        /// <summary>
        /// Gets the current singleton instance of this client.
        /// </summary>
        public static TelnezoClient Instance
        {
            get
            {
                // The client is created on the first read and reused afterwards.
                if (instance == null)
                {
                    instance = new TelnezoClient();
                }
                return instance;
            }
        }

        public bool UseBackgroundTransfer { get; set; }

        internal string DeviceId
        {
            get { return deviceId; }
        }

        /// <summary>
        /// False until Resume finds an operation table, and false again if a later Resume does not
        /// find one.
        /// </summary>
        public bool AreOperationsAvailable
        {
            get { return operations != null; }
        }

        /// <summary>
        /// Loads the cached session data.
        /// </summary>
        public void Resume()
        {
            // The "as" casts give null when the stored value has another type, so a wrong type
            // clears the field instead of throwing.
            deviceId = PhoneApplicationService.Current.State[DEVICEIDKEY] as string;
            operations = PhoneApplicationService.Current.State[OPERATIONSKEY] as IDictionary<string, Operation>;
        }     

    }
}
