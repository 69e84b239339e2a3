/*
 * Decides whether apps that come with a firmware update must be installed in this session and, if
 * so, gathers the provisioning files and app GUIDs that the install step needs. StartWork asks
 * ShouldStartWork, which passes on a label ID or firmware change or when
 * CallFromOnRestartAfterUpdate is set; otherwise it sends the work-done message at once.
 * ProcessMvPackagePaths then merges registry GUIDs into the built-in list, refreshes a provxml
 * folder under the OEM public share, stores the found paths in PackagePaths and calls DoStartWork.
 * DoFinalCleanupIfAny later deletes both provxml folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nokia.DeviceToolkit.WinPRT;

namespace Nokia.SilentInstaller.Agent
{
	/// <summary>
	/// install manager for apps which will be installed after firmware update.
	/// </summary>
	public class FwUpdateInstallManagerASW : FwUpdateInstallManager
	{
		#region Declarations

        private const string OEMRoot = @"C:\Data\SharedData\Oem\Public\";
        /// <summary>
        /// The constructor fills this with four fixed GUIDs and ProcessMvPackagePaths adds the
        /// registry entries; LoadPreloadedApps passes the list on as the GUIDs to install.
        /// </summary>
        private readonly List<string> _supportedguids;

        /// <summary>
        /// Holds the comma-joined full paths of the copied provxml files; it stays null unless at
        /// least one file was found, because an empty result never overwrites it.
        /// </summary>
        private string PackagePaths{ get; set; }
		#endregion

		#region Methods
        public FwUpdateInstallManagerASW(InstallDataProvider provider) : base(provider)
        {
            _supportedguids = new List<string>
                {
                    "{bfd2d954-12da-415c-ad99-69a20f101e04}",
                    "{b0940143-e67e-4f74-8f68-16b7ad872dd2}",
                    "{ce3895c7-01d0-4daf-a4c3-25c10463942d}",
                    "{49fe2d37-e6e7-427a-8552-35a874fe6fc8}"
                };
        }
		/// <summary>
		/// Checks if work should be started in this session.
		/// </summary>
		/// <returns>True if this manager instance has to do work in this session.</returns>
		public override bool ShouldStartWork()
		{
		    // The checks short-circuit left to right, so the firmware check is skipped once the
		    // label ID check reports a change.
		    if (CheckLabelIdVersion(false) || CheckFirmwareVersion(false) || CallFromOnRestartAfterUpdate)
		    {
		        RunningAfterOTAUpdate = true;
		        InstacyvoTro.LogResult(
		           "FwUpdateInstallManagerASW ->CheckFirmwareVersion() detected new firmware, so need to check new applications are delivered via OTA",
		           LogType.Info);

		        return true;
		    }
		    InstacyvoTro.LogResult("FwUpdateInstallManagerASW->CheckFirmwareVersion() detected nothing new",
		                           LogType.Info);
		    return false;							
		}


		/// <summary>
		/// Starts work for this install manager instance.
		/// </summary>
		/// <param name="state">Initial state for this install manager.</param>
		public override void StartWork(out InstallManagerState state)
		{
			state = InstallManagerState.READY;

			// With nothing to do, the manager still reports completion so its caller isn't left
			// waiting; state is READY in both cases.
			if (!ShouldStartWork())
			{
				SendWorkDoneMessage();
				return;
			}
			ProcessMvPackagePaths();
		}

		
        protected override uint LoadPreloadedApps(InstallDataProvider dataProvider, List<PreloadApplicationInfo> preloadApplicationInfos)
        {
            // ProcessMvPackagePaths must have run first, because PackagePaths and the extra GUIDs
            // are only set there.
            return InstacyvoTro.LoadPreloadedAppsForInstallAfterFwUpdate(InstallDataProvider, preloadApplicationInfos, PackagePaths, _supportedguids);
        }

        protected override void ProcessMvPackagePaths()
        {
            // The value is a comma-separated GUID list; if it is missing or empty, only the
            // built-in GUIDs are used.
            string guidStr = SiRuntime.GetRegSZValueL(InstallDataProvider.SIAgentRoot,InstallDataProvider.ApplicationGuids);
            if(! string.IsNullOrEmpty(guidStr))
            {
                string[] guids = guidStr.Split(',');
                string guid;
                // Each non-empty entry is trimmed and given any missing braces, so " abc" becomes
                // "{abc}" and "{abc}" is kept as is; entries already in the list are added again.
                foreach (
                    var wellFormedGuid in
                        guids.Where(entry => !string.IsNullOrEmpty(entry)).Select(entry => entry.Trim()))
                {
                    guid = wellFormedGuid;
                    if (!guid.StartsWith("{"))
                    {
                        guid = wellFormedGuid.Insert(0,"{");
                    }
                    if (!guid.EndsWith("}"))
                    {
                        guid += "}";
                    }
                    _supportedguids.Add(guid);
                }
            }
            // OEMRoot ends in a backslash, so the subfolder name is appended directly.
            string dstPath = OEMRoot + InstallDataProvider.CopyProvxmlFilesSubDirName;

            bool callToolkit = false;
            {
                try
                {
                    // The old copy is removed first so the listing below sees only files from this
                    // run; a failed delete is only logged.
                    if (Directory.Exists(dstPath))
                    {
                        Directory.Delete(dstPath, true);
                    }
                }
                catch (Exception ex)
                {
                    InstacyvoTro.LogResult(ex.ToString(), LogType.Info);
                }

                // If the folder survived the delete, the copy is skipped and callToolkit stays
                // false, which leaves PackagePaths unchanged.
                if (Directory.Exists(dstPath))
                {
                    InstacyvoTro.LogResult(string.Format("{0} exists, some thing went wrong before", dstPath),LogType.Info);
                }
                else
                {
                    InstacyvoTro.LogResult(string.Format("{0} not exists, try copy OEM provxml files", dstPath),
                                           LogType.Info);

                    try
                    {
                        var client = new DeviceToolkitClient();
                        client.CopyProvxmlFiles(InstallDataProvider.CopyProvxmlFilesSubDirName);
                        // Set only when CopyProvxmlFiles returns without throwing.
                        callToolkit = true;
                    }
                    catch (Exception ex)
                    {
                        InstacyvoTro.LogResult("DeviceToolkitClient#CopyProvxmlFiles throws exception " + ex, LogType.Info);
                    }
                }
                if (callToolkit)
                {
                    string provPaths = string.Empty;
                    try
                    {
                        // For two files a.provxml and b.provxml this builds
                        // "dst\a.provxml,dst\b.provxml"; count only keeps the comma off the first
                        // entry.
                        var files = Directory.GetFiles(dstPath, "*.provxml");
                        int count = 0;
                        foreach (string provFile in files)
                        {
                            if (count != 0)
                            {
                                provPaths += ",";
                            }
                            provPaths += provFile;
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        InstacyvoTro.LogResult(ex.ToString(), LogType.Info);
                    }

                    if (!string.IsNullOrEmpty(provPaths))
                    {
                        PackagePaths = provPaths;
                    }
                }
            }
            // Work continues whether or not the copy succeeded, so installation may go on with
            // PackagePaths unset.
            DoStartWork();
        }

        protected override void DoFinalCleanupIfAny()
        {
            base.DoFinalCleanupIfAny();

            // After the base cleanup, both the default provxml location and the copied OEM folder
            // are removed; each failure is only logged, so the second delete still runs.
            string dstpath = InstallDataProvider.DefaultProvXMlLocation;
            DeleteDir(dstpath);
            dstpath = OEMRoot + InstallDataProvider.CopyProvxmlFilesSubDirName;
            DeleteDir(dstpath);
        }

        private static void DeleteDir(string dstPath)
        {
            try
            {
                if (Directory.Exists(dstPath))
                {
                    Directory.Delete(dstPath, true);
                }
            }
            catch (Exception ex)
            {
                InstacyvoTro.LogResult("DoFinalCleanupIfAny-> " + ex, LogType.Info);
            }
        }
		#endregion
	}
}
