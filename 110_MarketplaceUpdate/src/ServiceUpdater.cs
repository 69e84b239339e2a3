/*
 * Reads an XML manifest packaged with the app and, for each Service entry whose plugin is
 * registered on the device and whose device, release, resolution, OS, firmware and AK constraints
 * match, installs the manifest's version when it is newer than the registered one. Each update
 * becomes a list of UpdateAction objects (decrypted file copies into OEM storage, then registry
 * writes), built completely before any runs, executed in order, and reverted up to the failing
 * step if one fails. Flags in isolated storage settings mark a service as mid-update, so a later
 * run resumes with the stored old version and accepts files that already exist. A per-service
 * history file records the files each installed version wrote, and at the next update the files of
 * versions other than the one recorded before that update are deleted. Static fields carry the
 * target version, template values, resume flag and loaded history between these steps and are
 * overwritten by each call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Phone.Info;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using ServiceUpdaterPRT;

namespace MarketplaceUpdate
{
    public class ServiceUpdater
    {
        /// <summary>
        /// Looked up inside UPDATES_DIRECTORY of the app package by LoadManifest, the same folder
        /// the SrcName files are read from.
        /// </summary>
        private const string MARKETPLACE_UPDATES_FILE_NAME = "MarketplaceUpdates.xml";
        private const string TAG_MARKETPLACEUPDATES = "MarketplaceUpdates";
        private const string TAG_SERVICE = "Service";
        private const string TAG_FILE = "File";
        private const string TAG_REG_DWORD = "RegDWORD";
        private const string TAG_REG_STRING = "RegString";
        private const string ATTRIBUTE_DSTNAME = "DstName";
        private const string ATTRIBUTE_PATH = "Path";
        private const string ATTRIBUTE_KEYNAME = "KeyName";
        private const string ATTRIBUTE_KEYVALUE = "KeyValue";
        private const string ATTRIBUTE_DEVICE = "Device";
        private const string ATTRIBUTE_RESOLUTION = "Resolution";
        private const string ATTRIBUTE_MINBSP = "MinBSP";
        private const string ATTRIBUTE_MINAK = "MinAK";
        private const string ATTRIBUTE_MAXBSP = "MaxBSP";
        private const string ATTRIBUTE_MAXAK = "MaxAK";
        private const string ATTRIBUTE_MINOS = "MinOS";
        private const string ATTRIBUTE_MAXOS = "MaxOS";
        private const string ATTRIBUTE_NAME = "Name";
        private const string ATTRIBUTE_GROUP = "Group";
        private const string ATTRIBUTE_VERSION = "Version";
        private const string ATTRIBUTE_DEFAULT_VERSION = "DefaultVersion";
        private const string ATTRIBUTE_SRCNAME = "SrcName";
        private const string ATTRIBUTE_SHA1 = "SHA1";
        private const string ATTRIBUTE_RELEASE_NAME = "Release";
        /// <summary>
        /// These four values serve twice: lower-cased to match a manifest Resolution list,
        /// upper-cased to fill the {RESOLUTION} template, so the manifest must use them in both
        /// places.
        /// </summary>
        private const string VALUE_WXGA = "wxga";
        private const string VALUE_WVGA = "wvga";
        private const string VALUE_720P = "720p";
        private const string VALUE_FULLHD = "fhd";
        /// <summary>
        /// Only the registry Path value gets this prefix; the file operations receive the bare DLL
        /// name, as built in newDllName.
        /// </summary>
        private const string OEM_DIRECTORY_PATH = "\\Data\\SharedData\\OEM\\Public\\";
        /// <summary>
        /// Each plugin has its own key below this one, SERVICE_HOST_PLUGINS_PATH + group + "\\" +
        /// name, whose Path and Version values are read to find and compare the installed service.
        /// </summary>
        private const string SERVICE_HOST_PLUGINS_PATH = "Software\\OEM\\Nokia\\NokiaSvcHost\\Plugins\\";
        private const string REGISTRY_KEY_VARIANT = "Software\\OEM\\Nokia\\Variant";
        private const string REGISTRY_VALUE_SOFTWARE_ID = "swid";
        private const string REGISTRY_VALUE_PLUGIN_PATH = "Path";
        private const string REGISTRY_VALUE_PLUGIN_VERSION = "Version";
        /// <summary>
        /// Both setting suffixes are appended to the service name, so "S" uses the keys
        /// "S_SU_Processing" and "S_SU_OldVersion"; they exist only while that service's update is
        /// running.
        /// </summary>
        private const string SETTING_PROCESSING = "_SU_Processing";
        private const string SETTING_OLD_VERSION = "_SU_OldVersion";
        private const string TEMPLATE_RESOLUTION = "{RESOLUTION}";
        private const string TEMPLATE_VERSION = "{VERSION}";
        private const string UPDATES_DIRECTORY = "Updates";
        /// <summary>
        /// Error codes returned by the ServiceUpdaterUtils helpers; each one is tolerated at
        /// exactly one place: missing history file, existing subdirectory, and non-empty directory
        /// during cleanup.
        /// </summary>
        private const uint ERROR_FILE_NOT_FOUND = 2;
        private const uint ERROR_ALREADY_EXISTS = 183;
        private const uint ERROR_DIR_NOT_EMPTY = 145;
        /// <summary>
        /// The {0} placeholder receives group + "_" + name, so group "G" and service "S" give
        /// "ServiceUpdaterHistory_G_S.xml".
        /// </summary>
        private const string SERVICE_UPDATER_HISTORY_FILE = "ServiceUpdaterHistory_{0}.xml";

        /// <summary>
        /// Manifest version of the service being processed, used for {VERSION} in ProcessTemplates;
        /// it is set before that service's actions are built, because the actions expand templates
        /// in their constructors.
        /// </summary>
        private static string _newVersion = "";
        /// <summary>
        /// Maps "name_version" to the destination file names that version wrote. It is loaded,
        /// trimmed, extended and saved for one service at a time during an update and is null until
        /// the first load.
        /// </summary>
        private static XMLDictionary<string, List<string>> _cleanupHistory = null;
        /// <summary>
        /// True while the service being processed continues an interrupted update, whose files may
        /// already exist.
        /// </summary>
        private static bool _resumingUpdate = false;
        /// <summary>
        /// The caller's template values for the run, read by ProcessTemplates: {KEY} becomes the value.
        /// </summary>
        private static Dictionary<string, string> _constraints = null;

        /// <summary>
        /// Thrown for malformed manifests, unreadable settings or registry values, and failed
        /// updates; the parameterless ProcessServiceUpdates turns it, like every other exception,
        /// into a false result.
        /// </summary>
        public class ServiceUpdaterException : Exception
        {
            public ServiceUpdaterException()
            {
            }

            public ServiceUpdaterException(string message) : base(message)
            {
            }

            public ServiceUpdaterException(string message, Exception inner) : base(message, inner)
            {
            }
        }
        
        /// <summary>
        /// Maps the panel's physical pixel size to a Resolutions value; ProcessTemplates and the
        /// Resolution filter both depend on it.
        /// </summary>
        public static class ResolutionHelper
        {
            public static Resolutions CurrentResolution
            {
                get
                {
                    // The platform returns this property as an object holding a Size, which the
                    // next line unboxes before it is compared with the known panel sizes.
                    object physicalScreenResolution = DeviceExtendedProperties.GetValue("PhysicalScreenResolution");

                    Size resolution = (Size)physicalScreenResolution;

                    if (resolution.Equals(new Size(480, 800)))
                    {
                        return Resolutions.WVGA;
                    }
                    else if (resolution.Equals(new Size(480, 854)))
                    {
                        return Resolutions.WVGA854;
                    }
                    else if (resolution.Equals(new Size(768, 1280)))
                    {
                        return Resolutions.WXGA;
                    }
                    else if (resolution.Equals(new Size(720, 1280)))
                    {
                        return Resolutions.HD720p;
                    }
                    else if (resolution.Equals(new Size(1080, 1920)))
                    {
                        return Resolutions.FullHD;
                    }

                    // Any size not listed throws. The manifest Resolution filter catches this and
                    // skips the service, but ProcessTemplates does not, so building a file or
                    // string action fails on such a panel.
                    throw new InvalidOperationException("Unknown resolution");
                }
            }

            /// <summary>
            /// Scale relative to a 480-pixel-wide panel: 768/480 = 1.6 for WXGA, 720/480 = 1.5 for
            /// 720p, 1080/480 = 2.25 for full HD; both WVGA sizes give 1.0.
            /// </summary>
            public static double UIScale
            {
                get
                {
                    switch (CurrentResolution) 
                    {
                        case Resolutions.WVGA:
                        {
                            return 1.0;
                        }
                        case Resolutions.WVGA854:
                        {
                            return 1.0;
                        }
                        case Resolutions.WXGA:
                        {
                            return 1.6;
                        }
                        case Resolutions.FullHD:
                        {
                            return 2.25;
                        }
                        case Resolutions.HD720p:
                        {
                            return 1.5;
                        }
                        default:
                        {
                            throw new InvalidOperationException("Unknown resolution");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A service of the manifest that applies to this device, at the manifest's version.
        /// </summary>
        public class ServiceUpdate
        {
            /// <summary>
            /// Filled from the manifest's Version attribute, which by then equals the version read
            /// from the registry or from settings.
            /// </summary>
            public Version ServiceVersion { get; set; }
        }

        public enum Resolutions
        {
            WVGA,
            WVGA854,
            WXGA,
            FullHD,
            HD720p
        }

        /// <summary>
        /// InvalidHash comes only from CheckSHA1Hash; every other failure in the actions is
        /// reported as GeneralFailure.
        /// </summary>
        public enum ServiceUpdateReturnCode
        {
            Ok, 
            InvalidHash, 
            GeneralFailure
        }

        /// <summary>
        /// Update applies one change and Revert undoes it. The runner also calls Revert on the
        /// action whose Update failed, so Revert must cope with a change that was applied only
        /// partly or not at all.
        /// </summary>
        private abstract class UpdateAction
        {
            public abstract ServiceUpdateReturnCode Update();
            public abstract ServiceUpdateReturnCode Revert();
        }

        /// <summary>
        /// Copies one file from the app package into OEM storage, undoing the XOR on the way and
        /// optionally checking its SHA-1.
        /// </summary>
        private class FileCopyAction : UpdateAction
        {
            /// <summary>
            /// Each byte of the file is XORed with the low byte of one character of this string,
            /// chosen by position; the same operation applied twice gives back the input.
            /// </summary>
            const string ENCRYPTION_KEY = "756483652181716263531325142351243612834658237459324695236475243";

            public string SourceName { get; set; }
            public string DestinationName { get; set; }
            public string SHA1 { get; set; }

            /// <summary>
            /// All validation happens here, so a bad entry aborts the service during list building,
            /// before StoreProcessingFlags or any Update has run.
            /// </summary>
            public FileCopyAction(string srcName, string dstName, string sha1 = null)
            {
                if (string.IsNullOrWhiteSpace(srcName) || string.IsNullOrWhiteSpace(dstName))
                {
                    LogError("FileCopyAction: Invalid parameter");
                    throw new ServiceUpdaterException("Invalid parameter");
                }

                SourceName = srcName;
                // Templates are expanded once, at construction, with the _newVersion, _constraints
                // and panel resolution in effect at that moment.
                DestinationName = ProcessTemplates(dstName);
                SHA1 = sha1;

                // Unless an interrupted update is being continued, the destination must not exist
                // yet, so no file is overwritten. Because all actions are built before any runs,
                // this rejects the whole service before anything changes.
                if (!_resumingUpdate && ServiceUpdaterUtils.CheckIfFileExists(DestinationName))
                {
                    LogError("FileCopyAction: Destination file already exists: " + DestinationName);
                    throw new ServiceUpdaterException("Destination file already exists");
                }
            }

            /// <summary>
            /// Loads the stored file back from OEM storage, so the hash covers the bytes that were
            /// actually written. A hash that is missing or not exactly 40 characters (20 bytes in
            /// hex) counts as GeneralFailure, not InvalidHash.
            /// </summary>
            private ServiceUpdateReturnCode CheckSHA1Hash(string filename, string hash)
            {
                if (string.IsNullOrEmpty(hash) || hash.Length != 40)
                {
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                byte[] buffer;

                uint error = ServiceUpdaterUtils.LoadOEMFile(filename, out buffer);

                if (error == 0)
                {
                    SHA1 sha1 = new SHA1Managed();
                    byte[] sha1Hash = sha1.ComputeHash(buffer);
                    // BitConverter gives pairs separated by dashes, such as "0A-1B-...", so
                    // removing the dashes leaves the 40 upper-case hex digits compared below.
                    string sha1HashStr = BitConverter.ToString(sha1Hash).Replace("-", "");

                    // Both sides are lower-cased, so a manifest may give the hash in either case.
                    if (sha1HashStr.ToLower().Equals(hash.ToLower()))
                    {
                        return ServiceUpdateReturnCode.Ok;
                    }

                    LogError("FileCopyAction: CheckSHA1Hash: Invalid checksum");
                    return ServiceUpdateReturnCode.InvalidHash;
                }

                LogError("FileCopyAction: CheckSHA1Hash: Failed to load file, err = " + error);
                return ServiceUpdateReturnCode.GeneralFailure;
            }

            /// <summary>
            /// Reads the packaged resource, XORs it into a MemoryStream, creates the destination's
            /// directory if needed, stores the result and, when a hash is given, verifies the
            /// stored copy.
            /// </summary>
            private ServiceUpdateReturnCode DecryptAndCopyFile(string srcName, string dstName, string hash = null)
            {
                ServiceUpdateReturnCode returnCode = ServiceUpdateReturnCode.Ok;

                try
                {
                    StreamResourceInfo srcFileStreamInfo = Application.GetResourceStream(new Uri(srcName, UriKind.Relative));

                    using (Stream srcFileStream = srcFileStreamInfo.Stream)
                    {
                        // Makes sure reading starts at the first byte, since the key position
                        // depends on the offset within each chunk that is read.
                        srcFileStream.Seek(0, SeekOrigin.Begin);

                        using (MemoryStream destFileStream = new MemoryStream())
                        {
                            byte[] buffer = new byte[4096];
                            int bytesRead = 0;
                            int keyLength = ENCRYPTION_KEY.Length;

                            // The key index is i % keyLength within the current buffer, so it
                            // starts again at key position 0 with every Read call.
                            while ((bytesRead = srcFileStream.Read(buffer, 0, 4096)) != 0)
                            {
                                for (int i = 0; i < bytesRead; i++)
                                {
                                    buffer[i] ^= (byte)ENCRYPTION_KEY[i % keyLength];
                                }

                                destFileStream.Write(buffer, 0, bytesRead);
                            }

                            destFileStream.Flush();

                            uint error = 0;

                            // The directory part runs up to and including the last backslash, so
                            // "img\\a.png" (pos 3) gives "img\\". A name without a backslash, or
                            // one that starts with it (pos 0), skips directory creation.
                            int pos = dstName.LastIndexOf('\\');

                            if (pos > 0)
                            {
                                string dirName = dstName.Substring(0, pos + 1);

                                error = ServiceUpdaterUtils.CreateOEMSubdirectory(dirName);

                                // A directory left by an earlier file or version returns
                                // ERROR_ALREADY_EXISTS, which counts as success.
                                if (error != 0 && error != ERROR_ALREADY_EXISTS)
                                {
                                    LogError("FileCopyAction: DecryptAndCopyFile: Failed to create subdirectory, err = " + error);
                                    returnCode = ServiceUpdateReturnCode.GeneralFailure;
                                }
                            }

                            if (returnCode == ServiceUpdateReturnCode.Ok)
                            {
                                // GetBuffer can return more bytes than were written, so the stream
                                // Length limits what is stored.
                                error = ServiceUpdaterUtils.StoreOEMFile(dstName, destFileStream.GetBuffer(), destFileStream.Length);

                                if (error != 0)
                                {
                                    LogError("FileCopyAction: DecryptAndCopyFile: Failed to save file, err = " + error);
                                    returnCode = ServiceUpdateReturnCode.GeneralFailure;
                                }
                                else if (!string.IsNullOrEmpty(hash))
                                {
                                    // Runs after storing, so a bad hash leaves the file in place;
                                    // the runner's revert loop includes this action and deletes
                                    // it.
                                    returnCode = CheckSHA1Hash(dstName, hash);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogError("FileCopyAction: DecryptAndCopyFile: Exception thrown: " + e.Message);
                    // Any exception, such as a missing package resource or a storage error,
                    // becomes GeneralFailure, so Update never throws to the runner.
                    returnCode = ServiceUpdateReturnCode.GeneralFailure;
                }

                return returnCode;
            }

            public override ServiceUpdateReturnCode Update()
            {
                LogInfo("FileCopyAction: Update: " + DestinationName);
                return DecryptAndCopyFile(SourceName, DestinationName, SHA1);
            }

            /// <summary>
            /// Deletes the destination. The constructor has made sure it did not exist before the
            /// update unless a resumed run is in progress, so deleting it restores the previous
            /// state.
            /// </summary>
            public override ServiceUpdateReturnCode Revert()
            {
                LogInfo("FileCopyAction: Revert: " + DestinationName);
                uint error = ServiceUpdaterUtils.DeleteOEMFile(DestinationName);

                if (error == 0)
                {
                    return ServiceUpdateReturnCode.Ok;
                }

                LogError("FileCopyAction: Revert: Failed to delete file");
                return ServiceUpdateReturnCode.GeneralFailure;
            }
        }

        /// <summary>
        /// Sets one registry value and remembers what was there before, so Revert can restore that
        /// value or delete the one it created.
        /// </summary>
        private class RegistryAction : UpdateAction
        {
            enum RegistryKeyType
            {
                Unknown,
                DWORD,
                String
            }

            /// <summary>
            /// Holds a boxed int for DWORD or a string for String, matching _keyType; Update
            /// unboxes it with the cast that fits.
            /// </summary>
            private object _keyValue;
            
            private RegistryKeyType _keyType;
            /// <summary>
            /// The original value and whether it existed are captured in the constructor, before
            /// any action of the update runs, so Revert restores the state from before the whole
            /// update.
            /// </summary>
            private object _originalValue;
            private bool _originalValueExists;
            private string _path = "";
            private string _keyName = "";

            /// <summary>
            /// String values go through ProcessTemplates, so "{VERSION}" or a caller constraint can
            /// appear in a manifest RegString value.
            /// </summary>
            public RegistryAction(string path, string keyName, string keyValue)
            {
                _keyType = RegistryKeyType.String;
                _path = path;
                _keyName = keyName;
                _keyValue = ProcessTemplates(keyValue);

                // Decides what Revert does: restore the saved value if the key existed, delete the
                // value if it did not.
                _originalValueExists = ServiceUpdaterUtils.CheckIfRegistryKeyExists(_path, _keyName);

                if (_originalValueExists)
                {
                    bool completed;

                    _originalValue = ServiceUpdaterUtils.GetRegistryString(_path, _keyName, out completed);

                    if (!completed)
                    {
                        LogError("RegistryAction: Failed to read original registry key value: " + path + "\\" + keyName);
                        // A value that exists but cannot be read aborts the service while actions
                        // are being built, before anything has been changed.
                        throw new ServiceUpdaterException("Failed to read original registry key value");
                    }
                }
            }

            /// <summary>
            /// DWORD values are stored as given; no templates apply to them.
            /// </summary>
            public RegistryAction(string path, string keyName, int keyValue)
            {
                _keyType = RegistryKeyType.DWORD;
                _path = path;
                _keyName = keyName;
                _keyValue = keyValue;

                _originalValueExists = ServiceUpdaterUtils.CheckIfRegistryKeyExists(_path, _keyName);

                if (_originalValueExists)
                {
                    bool completed;

                    _originalValue = ServiceUpdaterUtils.GetRegistryValue(_path, _keyName, out completed);

                    if (!completed)
                    {
                        LogError("RegistryAction: Failed to read original registry key value: " + path + "\\" + keyName);
                        throw new ServiceUpdaterException("Failed to read original registry key value");
                    }
                }
            }

            /// <summary>
            /// Returns Ok only when the helper reports success; _keyType is always DWORD or String
            /// here, since each constructor sets one of them.
            /// </summary>
            public override ServiceUpdateReturnCode Update()
            {
                bool completed = false;

                switch (_keyType)
                {
                    case RegistryKeyType.DWORD:
                    {
                        LogInfo("RegistryAction: Update (DWORD): " + _path + "\\" + _keyName + " = " + (int)_keyValue);
                        completed = ServiceUpdaterUtils.SetRegistryValue(_path, _keyName, (int)_keyValue);
                        break;
                    }
                    case RegistryKeyType.String:
                    {
                        LogInfo("RegistryAction: Update (String): " + _path + "\\" + _keyName + " = " + (string)_keyValue);
                        completed = ServiceUpdaterUtils.SetRegistryString(_path, _keyName, (string)_keyValue);
                        break;
                    }
                }

                if (completed)
                {
                    return ServiceUpdateReturnCode.Ok;
                }

                LogError("RegistryAction: Update: Failed to update registry");

                return ServiceUpdateReturnCode.GeneralFailure;
            }

            /// <summary>
            /// Ok unless the restore or delete itself fails. The runner does not act on this
            /// result; each failure is logged here.
            /// </summary>
            public override ServiceUpdateReturnCode Revert()
            {
                ServiceUpdateReturnCode returnCode = ServiceUpdateReturnCode.Ok;

                if (_originalValueExists)
                {
                    bool completed = false;

                    switch (_keyType)
                    {
                        case RegistryKeyType.DWORD:
                        {
                            LogInfo("RegistryAction: Revert (DWORD): " + _path + "\\" + _keyName + " = " + (int)_originalValue);
                            completed = ServiceUpdaterUtils.SetRegistryValue(_path, _keyName, (int)_originalValue);
                            break;
                        }
                        case RegistryKeyType.String:
                        {
                            LogInfo("RegistryAction: Revert (String): " + _path + "\\" + _keyName + " = " + (string)_originalValue);
                            completed = ServiceUpdaterUtils.SetRegistryString(_path, _keyName, (string)_originalValue);
                            break;
                        }
                    }

                    if (!completed)
                    {
                        LogError("RegistryAction: Revert: Failed to update registry");
                        returnCode = ServiceUpdateReturnCode.GeneralFailure;
                    }
                }
                else                
                {
                    LogInfo("RegistryAction: Revert (delete): " + _path + "\\" + _keyName);

                    if (!ServiceUpdaterUtils.DeleteRegistryKey(_path, _keyName))
                    {
                        LogError("RegistryAction: Revert: Failed to delete registry value");
                        returnCode = ServiceUpdateReturnCode.GeneralFailure;
                    }
                }

                return returnCode;
            }
        }

        /// <summary>
        /// Turns the File, RegDWORD and RegString children of one Service element into actions
        /// appended to updateActions, in that order by kind. GeneralFailure means a missing or
        /// invalid attribute; a constructor may also throw.
        /// </summary>
        private static ServiceUpdateReturnCode AddSubActions(XElement service, List<UpdateAction> updateActions)
        {
            string srcName, dstName, registryPath, registryKeyName, registryKeyValue, sha1;

            // Descendants also finds nested elements, so File entries at any depth under the
            // Service are included.
            foreach (XElement file in service.Descendants(TAG_FILE))
            {
                srcName = "";
                dstName = "";
                sha1 = "";

                if (file.Attribute(ATTRIBUTE_SRCNAME) != null)
                {
                    // SrcName is relative to the package's Updates folder, like the manifest
                    // itself.
                    srcName = UPDATES_DIRECTORY + "\\" + file.Attribute(ATTRIBUTE_SRCNAME).Value;
                }

                if (file.Attribute(ATTRIBUTE_DSTNAME) != null)
                {
                    dstName = file.Attribute(ATTRIBUTE_DSTNAME).Value;
                }

                if (file.Attribute(ATTRIBUTE_SHA1) != null)
                {
                    sha1 = file.Attribute(ATTRIBUTE_SHA1).Value;
                }

                if (string.IsNullOrWhiteSpace(srcName) || string.IsNullOrWhiteSpace(dstName))
                {
                    // Actions added before this point stay in the list, but the caller throws on
                    // GeneralFailure without running any of them.
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                updateActions.Add(new FileCopyAction(srcName, dstName, sha1));
            }

            foreach (XElement regDWORD in service.Descendants(TAG_REG_DWORD))
            {
                int keyValue = 0;

                registryPath = "";
                registryKeyName = "";
                registryKeyValue = "";

                if (regDWORD.Attribute(ATTRIBUTE_PATH) != null)
                {
                    registryPath = regDWORD.Attribute(ATTRIBUTE_PATH).Value;
                }

                if (regDWORD.Attribute(ATTRIBUTE_KEYNAME) != null)
                {
                    registryKeyName = regDWORD.Attribute(ATTRIBUTE_KEYNAME).Value;
                }

                if (regDWORD.Attribute(ATTRIBUTE_KEYVALUE) != null)
                {
                    registryKeyValue = regDWORD.Attribute(ATTRIBUTE_KEYVALUE).Value;
                }

                // KeyValue must be present; for a DWORD an empty value then fails the parse below.
                if (string.IsNullOrWhiteSpace(registryPath) || string.IsNullOrWhiteSpace(registryKeyName) || regDWORD.Attribute(ATTRIBUTE_KEYVALUE) == null)
                {
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                // int.TryParse accepts decimal only, with an optional sign, so "42" and "-1" pass
                // but "0x2A" fails.
                if (!int.TryParse(registryKeyValue, out keyValue))
                {
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                updateActions.Add(new RegistryAction(registryPath, registryKeyName, keyValue));
            }

            foreach (XElement regString in service.Descendants(TAG_REG_STRING))
            {
                registryPath = "";
                registryKeyName = "";
                registryKeyValue = "";

                if (regString.Attribute(ATTRIBUTE_PATH) != null)
                {
                    registryPath = regString.Attribute(ATTRIBUTE_PATH).Value;
                }

                if (regString.Attribute(ATTRIBUTE_KEYNAME) != null)
                {
                    registryKeyName = regString.Attribute(ATTRIBUTE_KEYNAME).Value;
                }

                if (regString.Attribute(ATTRIBUTE_KEYVALUE) != null)
                {
                    registryKeyValue = regString.Attribute(ATTRIBUTE_KEYVALUE).Value;
                }

                // Unlike Path and KeyName, an empty KeyValue is allowed, which writes an empty
                // string.
                if (string.IsNullOrWhiteSpace(registryPath) || string.IsNullOrWhiteSpace(registryKeyName) || regString.Attribute(ATTRIBUTE_KEYVALUE) == null)
                {
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                updateActions.Add(new RegistryAction(registryPath, registryKeyName, registryKeyValue));
            }

            return ServiceUpdateReturnCode.Ok;
        }

        private static string ProcessTemplates(string input)
        {
            string res = "";

            // CurrentResolution throws on an unknown panel size, and the exception passes out of
            // this method.
            switch (ResolutionHelper.CurrentResolution)
            {
                case Resolutions.WVGA:
                {
                    res = VALUE_WVGA.ToUpper();
                    break;
                }
                case Resolutions.WVGA854:
                {
                    res = VALUE_WVGA.ToUpper();
                    break;
                }
                case Resolutions.WXGA:
                {
                    res = VALUE_WXGA.ToUpper();
                    break;
                }
                case Resolutions.FullHD:
                {
                    res = VALUE_FULLHD.ToUpper();
                    break;
                }
                case Resolutions.HD720p:
                {
                    res = VALUE_720P.ToUpper();
                    break;
                }
            }

            // The built-in placeholders are replaced first, so a constraint whose key is
            // RESOLUTION or VERSION finds nothing left to replace; constraints are then applied in
            // the dictionary's enumeration order.
            string output = input.Replace(TEMPLATE_RESOLUTION, res);
            output = output.Replace(TEMPLATE_VERSION, _newVersion);

            if (_constraints != null)
            {
                foreach (KeyValuePair<string, string> constraint in _constraints)
                {
                    output = output.Replace("{" + constraint.Key + "}", constraint.Value);
                }
            }

            return output;
        }

        private static bool ParseVersion(string version, out int version1, out int version2, out int version3, out int version4)
        {
            version1 = 1;
            version2 = 0;
            version3 = 0;
            version4 = 0;

            if (string.IsNullOrWhiteSpace(version))
            {
                return false;
            }

            string[] versionNumbers = version.Split(".".ToCharArray());

            if (versionNumbers.Length != 4)
            {
                throw new ServiceUpdaterException("Invalid version");
            }

            version1 = Int32.Parse(versionNumbers[0]);
            version2 = Int32.Parse(versionNumbers[1]);
            version3 = Int32.Parse(versionNumbers[2]);
            version4 = Int32.Parse(versionNumbers[3]);

            return true;
        }

        /// <summary>
        /// Called after an update finishes, whether it succeeded or failed, so the next run treats
        /// the service as a fresh update.
        /// </summary>
        private static void RemoveProcessingFlags(string serviceName)
        {
            try
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(serviceName + SETTING_PROCESSING);
                IsolatedStorageSettings.ApplicationSettings.Remove(serviceName + SETTING_OLD_VERSION);
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            catch (Exception ex)
            {
                throw new ServiceUpdaterException("Failed to save settings", ex);
            }
        }

        /// <summary>
        /// Remove comes before each Add because Add throws when the key already exists. Save
        /// persists at once, so the flags survive if the process stops between the update steps
        /// that follow.
        /// </summary>
        private static void StoreProcessingFlags(string serviceName, string version)
        {
            try
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(serviceName + SETTING_PROCESSING);
                IsolatedStorageSettings.ApplicationSettings.Add(serviceName + SETTING_PROCESSING, true);

                IsolatedStorageSettings.ApplicationSettings.Remove(serviceName + SETTING_OLD_VERSION);
                IsolatedStorageSettings.ApplicationSettings.Add(serviceName + SETTING_OLD_VERSION, version);

                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            catch (Exception ex)
            {
                throw new ServiceUpdaterException("Failed to save settings", ex);
            }
        }

        private static void PerformCleanup(string serviceName, string currentVersion)
        {
            string cleanupItem = serviceName + "_" + currentVersion;

            List<string> removedItems = new List<string>();

            foreach (KeyValuePair<string, List<string>> entry in _cleanupHistory)
            {
                // The key prefix is the service name plus "_", and the entry for the version being
                // kept is skipped by an exact match.
                if (entry.Key.StartsWith(serviceName + "_") && !entry.Key.Equals(cleanupItem))
                {
                    foreach (string filename in entry.Value)
                    {
                        LogInfo("PerformCleanup: Delete file: " + filename);

                        if (ServiceUpdaterUtils.DeleteOEMFile(filename) != 0)
                        {
                            LogError("PerformCleanup: Failed to delete file: " + filename);
                        }
                        else
                        {
                            int pos = filename.LastIndexOf('\\');

                            if (pos > 0)
                            {
                                string dirName = filename.Substring(0, pos + 1);

                                // Tries to remove the file's directory after each deletion; while
                                // other files remain it returns ERROR_DIR_NOT_EMPTY, which is
                                // expected.
                                uint result = ServiceUpdaterUtils.RemoveOEMSubdirectory(dirName);

                                if (result != 0 && result != ERROR_DIR_NOT_EMPTY)
                                {
                                    LogError("PerformCleanup: Failed to remove the directory for file: " + filename);
                                }
                            }
                        }
                    }

                    // The entry is dropped from the history even when some of its deletions
                    // failed; those failures are only logged.
                    removedItems.Add(entry.Key);
                }
            }

            // Removal happens after the loop, because a dictionary cannot be changed while it is
            // being enumerated.
            foreach (string item in removedItems)
            {
                _cleanupHistory.Remove(item);
            }
        }

        /// <summary>
        /// Always leaves _cleanupHistory non-null: a missing file quietly gives an empty history,
        /// while other load errors or a deserialization failure are logged and also give an empty
        /// history.
        /// </summary>
        private static void LoadCleanupHistory(string filename)
        {
            _cleanupHistory = new XMLDictionary<string, List<string>>();

            try
            {
                byte[] fileBytes;

                uint result = ServiceUpdaterUtils.LoadOEMFile(filename, out fileBytes);

                if (result == 0)
                {
                    using (MemoryStream stream = new MemoryStream(fileBytes))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(XMLDictionary<string, List<string>>));
                        _cleanupHistory = (XMLDictionary<string, List<string>>)xml.Deserialize(stream);
                    }
                }
                else if (result != ERROR_FILE_NOT_FOUND)
                {
                    EtwLogging.Instance().LogError("LoadCleanupItems: Failed to load cleanup history file, err = " + result);
                }
            }
            catch (Exception)
            {
                EtwLogging.Instance().LogError("LoadCleanupItems: Failed to load cleanup history file");
                _cleanupHistory = new XMLDictionary<string, List<string>>();
            }
        }

        /// <summary>
        /// Writes the whole history back over the file. Failures are logged and never thrown, so
        /// they do not change the result of an update.
        /// </summary>
        private static void SaveCleanupHistory(string filename)
        {
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(XMLDictionary<string, List<string>>));

                using (MemoryStream stream = new MemoryStream())
                {
                    xml.Serialize(stream, _cleanupHistory);

                    // Only the first Length bytes of the buffer are stored, leaving out the unused
                    // capacity of the MemoryStream.
                    uint result = ServiceUpdaterUtils.StoreOEMFile(filename, stream.GetBuffer(), stream.Length);

                    if (result != 0)
                    {
                        EtwLogging.Instance().LogError("SaveCleanupHistory: Failed to save cleanup history file, err = " + result);
                    }
                }
            }
            catch (Exception)
            {
                EtwLogging.Instance().LogError("SaveCleanupHistory: Failed to save cleanup history file");
            }
        }

        /// <summary>
        /// Records the destination of every FileCopyAction of a successful update, including the
        /// main DLL, under "name_version", replacing any earlier entry for the same version.
        /// </summary>
        private static void AddCleanupItems(string serviceName, string version, IEnumerable<UpdateAction> actions)
        {
            string cleanupItem = serviceName + "_" + version;

            List<string> items = new List<string>();

            foreach (UpdateAction action in actions)
            {
                if (action is FileCopyAction)
                {
                    items.Add((action as FileCopyAction).DestinationName);
                }
            }

            if (_cleanupHistory.ContainsKey(cleanupItem))
            {
                _cleanupHistory.Remove(cleanupItem);
            }

            _cleanupHistory.Add(cleanupItem, items);
        }

        /// <summary>
        /// Uses the package manifest without constraints and reports every exception, including a
        /// rejected manifest or a failed update, as false.
        /// </summary>
        public static bool ProcessServiceUpdates()
        {
            try
            {
                // The cast selects the Dictionary overload; a bare null would match both the
                // Dictionary and the XDocument overloads.
                return ProcessServiceUpdates((Dictionary<string, string>)null);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The package's manifest, processed with the caller's template values: each constraint's {KEY}
        /// in destination names and string values becomes its value (e.g. HIDENSITY gives "_hi" on a
        /// high-density panel). A package without the manifest has no updates; any other failure
        /// throws, as the XDocument form does.
        /// </summary>
        public static bool ProcessServiceUpdates(Dictionary<string, string> constraints)
        {
            XDocument manifest = LoadManifest();

            return manifest != null && ProcessServiceUpdates(manifest, constraints);
        }

        /// <summary>
        /// The services of the package's manifest that apply to this device (present on it and
        /// matching its device, release, resolution, OS, firmware and AK) and registered at the
        /// manifest's version: installed, though an older version may run until a restart.
        /// </summary>
        public static List<ServiceUpdate> GetAvailableServiceUpdates(Dictionary<string, string> constraints)
        {
            // Stays empty when the package has no manifest; otherwise the list passed in switches
            // ProcessServiceUpdates into its listing mode.
            List<ServiceUpdate> available = new List<ServiceUpdate>();
            XDocument manifest = LoadManifest();

            if (manifest != null)
            {
                ProcessServiceUpdates(manifest, constraints, available);
            }

            return available;
        }

        /// <summary>
        /// Read from the app's package, as the files it lists are.
        /// </summary>
        private static XDocument LoadManifest()
        {
            // Application.GetResourceStream returns null for a resource that is not in the
            // package, which is the only case reported as null here.
            StreamResourceInfo manifest = Application.GetResourceStream(new Uri(UPDATES_DIRECTORY + "\\" + MARKETPLACE_UPDATES_FILE_NAME, UriKind.Relative));

            if (manifest == null)
            {
                return null;
            }

            using (Stream stream = manifest.Stream)
            {
                // XDocument.Load reads the whole document before the using block disposes the
                // stream.
                return XDocument.Load(stream);
            }
        }

        public static bool ProcessServiceUpdates(XDocument confXml, Dictionary<string, string> constraints = null)
        {
            // A null list selects the mode that performs updates.
            return ProcessServiceUpdates(confXml, constraints, null);
        }

        /// <summary>
        /// Walks the Service entries in document order. A mismatch skips an entry, and a malformed
        /// entry throws. Returns true if at least one service was updated. With a list given, the
        /// matching services registered at their manifest version are added to it and nothing is updated.
        /// </summary>
        private static bool ProcessServiceUpdates(XDocument confXml, Dictionary<string, string> constraints, List<ServiceUpdate> available)
        {
            LogInfo("ProcessServiceUpdates: enter");

            // Stored in a static field so the action constructors, through ProcessTemplates, see
            // the same constraints for the whole run.
            _constraints = constraints;

            bool anyUpdated = false;

            // A wrong root element rejects the whole manifest before any service is looked at.
            if (!confXml.Root.Name.ToString().Equals(TAG_MARKETPLACEUPDATES))
            {
                LogError("ProcessServiceUpdates: Invalid root element name");
                throw new ServiceUpdaterException("Invalid root element name");
            }

            // Descendants finds Service elements at any depth, processed in document order.
            IEnumerable<XElement> services = confXml.Descendants(TAG_SERVICE);

            foreach (XElement service in services)
            {
                string device = "";
                string releaseName = "";
                string resolution = "";
                string name = "";
                string group = "";
                string version = "";
                string defaultVersion = "";
                string srcName = "";
                string sha1 = "";

                string minOS = "";
                string maxOS = "";

                string minBsp = "";
                string maxBsp = "";

                string minAk = "";
                string maxAk = "";

                if (service.Attribute(ATTRIBUTE_DEVICE) != null)
                {
                    device = service.Attribute(ATTRIBUTE_DEVICE).Value;
                }

                if (service.Attribute(ATTRIBUTE_RESOLUTION) != null)
                {
                    resolution = service.Attribute(ATTRIBUTE_RESOLUTION).Value;
                }

                if (service.Attribute(ATTRIBUTE_MINBSP) != null)
                {
                    minBsp = service.Attribute(ATTRIBUTE_MINBSP).Value;
                }

                if (service.Attribute(ATTRIBUTE_MINAK) != null)
                {
                    minAk = service.Attribute(ATTRIBUTE_MINAK).Value;
                }

                if (service.Attribute(ATTRIBUTE_MINOS) != null)
                {
                    minOS = service.Attribute(ATTRIBUTE_MINOS).Value;
                }

                if (service.Attribute(ATTRIBUTE_MAXBSP) != null)
                {
                    maxBsp = service.Attribute(ATTRIBUTE_MAXBSP).Value;
                }

                if (service.Attribute(ATTRIBUTE_MAXAK) != null)
                {
                    maxAk = service.Attribute(ATTRIBUTE_MAXAK).Value;
                }

                if (service.Attribute(ATTRIBUTE_MAXOS) != null)
                {
                    maxOS = service.Attribute(ATTRIBUTE_MAXOS).Value;
                }
                
                if (service.Attribute(ATTRIBUTE_NAME) != null)
                {
                    name = service.Attribute(ATTRIBUTE_NAME).Value;
                }

                if (service.Attribute(ATTRIBUTE_GROUP) != null)
                {
                    group = service.Attribute(ATTRIBUTE_GROUP).Value;
                }

                if (service.Attribute(ATTRIBUTE_VERSION) != null)
                {
                    version = service.Attribute(ATTRIBUTE_VERSION).Value;
                }

                if (service.Attribute(ATTRIBUTE_DEFAULT_VERSION) != null)
                {
                    defaultVersion = service.Attribute(ATTRIBUTE_DEFAULT_VERSION).Value;
                }

                if (service.Attribute(ATTRIBUTE_SRCNAME) != null)
                {
                    srcName = service.Attribute(ATTRIBUTE_SRCNAME).Value;
                }

                if (service.Attribute(ATTRIBUTE_SHA1) != null)
                {
                    sha1 = service.Attribute(ATTRIBUTE_SHA1).Value;
                }

                if (service.Attribute(ATTRIBUTE_RELEASE_NAME) != null)
                {
                    releaseName = service.Attribute(ATTRIBUTE_RELEASE_NAME).Value;
                }

                // These four attributes are required. A missing one throws for the whole run, even
                // when services earlier in the document were already updated.
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(group) || string.IsNullOrWhiteSpace(srcName) || string.IsNullOrWhiteSpace(version))
                {
                    LogError("ProcessServiceUpdates: Missing attribute(s)");
                    throw new ServiceUpdaterException("Missing attribute(s)");
                }

                LogInfo("ProcessServiceUpdates: Service entry, group = " + group + ", name = " + name + ", version = " + version);

                // For group "G" and name "S" this is the Plugins key with "G\\S" appended; the
                // service counts as present only if that key has a non-empty Path value.
                string pluginPathKeyName = SERVICE_HOST_PLUGINS_PATH + group + "\\" + name;
                string pluginPath = ServiceUpdaterUtils.GetRegistryString(pluginPathKeyName, REGISTRY_VALUE_PLUGIN_PATH);

                if (string.IsNullOrWhiteSpace(pluginPath))
                {
                    LogInfo("ProcessServiceUpdates: Service not present in device, skipping");
                    continue;
                }

                string registryPluginVersion = ServiceUpdaterUtils.GetRegistryString(pluginPathKeyName, REGISTRY_VALUE_PLUGIN_VERSION);

                int oldVersion1 = 0, oldVersion2 = 0, oldVersion3 = 0, oldVersion4 = 0;

                // Reset for each service, so only a service with leftover flags creates its file
                // actions in resume mode.
                _resumingUpdate = false;

                //Check if previous update process failed (just after updating DLL file)
                if (IsolatedStorageSettings.ApplicationSettings.Contains(name + SETTING_PROCESSING) && IsolatedStorageSettings.ApplicationSettings.Contains(name + SETTING_OLD_VERSION))
                {
                    // Both flags are left only by a run that stopped between StoreProcessingFlags
                    // and RemoveProcessingFlags.
                    LogInfo("ProcessServiceUpdates: Continuing failed service update");
                    _resumingUpdate = true;

                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(name + SETTING_OLD_VERSION, out registryPluginVersion))
                    {
                        if (string.IsNullOrWhiteSpace(registryPluginVersion))
                        {
                            LogError("ProcessServiceUpdates: Invalid value read from settings");
                            throw new ServiceUpdaterException("Invalid value read from settings");
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Failed to read settings");
                        throw new ServiceUpdaterException("Failed to read settings");
                    }
                }

                int newVersion1, newVersion2, newVersion3, newVersion4;

                // Version is non-empty at this point, so this either fills the four numbers or
                // throws for a malformed value.
                ParseVersion(version, out newVersion1, out newVersion2, out newVersion3, out newVersion4);
                // Set before any actions are built, because their constructors expand {VERSION}
                // from this field.
                _newVersion = version;

                int defaultVersion1, defaultVersion2, defaultVersion3, defaultVersion4;

                ParseVersion(defaultVersion, out defaultVersion1, out defaultVersion2, out defaultVersion3, out defaultVersion4);

                // A missing registry Version, with no resumed run, falls back to DefaultVersion.
                if (!ParseVersion(registryPluginVersion, out oldVersion1, out oldVersion2, out oldVersion3, out oldVersion4))
                {
                    oldVersion1 = defaultVersion1;
                    oldVersion2 = defaultVersion2;
                    oldVersion3 = defaultVersion3;
                    oldVersion4 = defaultVersion4;
                }

                LogInfo("ProcessServiceUpdates: Current version = " + oldVersion1 + "." + oldVersion2 + "." + oldVersion3 + "." + oldVersion4);

                string newDllName = group + "_" + name + "_" + version + ".dll";
                
                //Check that device/resolution/OS/AK/release name match
                int BspVer1, BspVer2, BspVer3, BspVer4;

                // Only the first two fields of the firmware version are used, by the MinBSP and
                // MaxBSP checks.
                ParseVersion(DeviceStatus.DeviceFirmwareVersion, out BspVer1, out BspVer2, out BspVer3, out BspVer4);

                int osMajorVersion = Environment.OSVersion.Version.Major;
                int osMinorVersion = Environment.OSVersion.Version.Minor;

                if (!string.IsNullOrWhiteSpace(device))
                {
                    // Device is a semicolon list of name prefixes compared without case, so
                    // "abc;xyz" matches a device named "ABC-1".
                    string[] devices = device.ToLower().Split(";".ToCharArray());

                    bool deviceFound = false;

                    foreach (string d in devices)
                    {
                        if (DeviceStatus.DeviceName.ToLower().StartsWith(d))
                        {
                            deviceFound = true;
                            break;
                        }
                    }

                    if (!deviceFound)
                    {
                        LogInfo("ProcessServiceUpdates: Device doesn't match. Required = " + device.ToLower() + ", device = " + DeviceStatus.DeviceName.ToLower());
                        continue;
                    }
                }

                if (!string.IsNullOrWhiteSpace(releaseName))
                {
                    // A Release filter needs the software id from the registry; if it cannot be
                    // read, the run throws instead of skipping the service.
                    string releaseString = ServiceUpdaterUtils.GetRegistryString(REGISTRY_KEY_VARIANT, REGISTRY_VALUE_SOFTWARE_ID);

                    if (string.IsNullOrWhiteSpace(releaseString))
                    {
                        LogError("ProcessServiceUpdates: Failed to read release name");
                        throw new ServiceUpdaterException("Failed to read release name");
                    }

                    // Release names must match the software id exactly, ignoring case, unlike the
                    // device names, which match by prefix.
                    string[] releases = releaseName.ToLower().Split(";".ToCharArray());

                    bool releaseFound = false;

                    foreach (string rel in releases)
                    {
                        if (releaseString.ToLower().Equals(rel))
                        {
                            releaseFound = true;
                            break;
                        }
                    }

                    if (!releaseFound)
                    {
                        LogInfo("ProcessServiceUpdates: Release name doesn't match. Required = " + releaseName.ToLower() + ", release = " + releaseString.ToLower());
                        continue;
                    }
                }

                if (!string.IsNullOrWhiteSpace(resolution))
                {
                    try
                    {
                        string res = "";

                        // WVGA854 maps to "wvga" as well, so a manifest cannot tell the two WVGA
                        // panel heights apart.
                        switch (ResolutionHelper.CurrentResolution)
                        {
                            case Resolutions.WXGA:
                                res = VALUE_WXGA.ToLower();
                                break;
                            case Resolutions.WVGA:
                                res = VALUE_WVGA.ToLower();
                                break;
                            case Resolutions.WVGA854:
                                res = VALUE_WVGA.ToLower();
                                break;
                            case Resolutions.FullHD:
                                res = VALUE_FULLHD.ToLower();
                                break;
                            case Resolutions.HD720p:
                                res = VALUE_720P.ToLower();
                                break;
                        }

                        string[] resolutions = resolution.ToLower().Split(";".ToCharArray());

                        bool resolutionFound = false;

                        foreach (string r in resolutions)
                        {
                            if (r.Equals(res))
                            {
                                resolutionFound = true;
                                break;
                            }
                        }

                        if (!resolutionFound)
                        {
                            LogInfo("ProcessServiceUpdates: Resolution doesn't match. Required = " + resolution.ToLower() + ", resolution = " + res);
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        // An unknown panel size skips the service instead of failing the run.
                        LogError("ProcessServiceUpdates: Unsupported current resolution");
                        continue;
                    }
                }

                // MinOS and MaxOS are "major.minor" and inclusive. MinOS "8.10" skips a device on
                // 8.0, and a device on 8.10 passes; any other format throws.
                if (!string.IsNullOrWhiteSpace(minOS))
                {
                    string[] tmp = minOS.Split(".".ToCharArray());

                    if (tmp.Length == 2)
                    {
                        int requestedMajorVersion = Int32.Parse(tmp[0]);
                        int requestedMinorVersion = Int32.Parse(tmp[1]);

                        if (osMajorVersion < requestedMajorVersion || (osMajorVersion == requestedMajorVersion && osMinorVersion < requestedMinorVersion))
                        {
                            LogInfo("ProcessServiceUpdates: Min OS doesn't match. Minimum = " + requestedMajorVersion + "." + requestedMinorVersion + ", current = " + osMajorVersion + "." + osMinorVersion);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid MinOS parameter");
                        throw new ServiceUpdaterException("Invalid MinOS parameter");
                    }
                }

                if (!string.IsNullOrWhiteSpace(maxOS))
                {
                    string[] tmp = maxOS.Split(".".ToCharArray());

                    if (tmp.Length == 2)
                    {
                        int requestedMajorVersion = Int32.Parse(tmp[0]);
                        int requestedMinorVersion = Int32.Parse(tmp[1]);

                        if (osMajorVersion > requestedMajorVersion || (osMajorVersion == requestedMajorVersion && osMinorVersion > requestedMinorVersion))
                        {
                            LogInfo("ProcessServiceUpdates: Max OS doesn't match. Maximum = " + requestedMajorVersion + "." + requestedMinorVersion + ", current = " + osMajorVersion + "." + osMinorVersion);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid MaxOS parameter");
                        throw new ServiceUpdaterException("Invalid MaxOS parameter");
                    }
                }

                // The BSP bounds use the same inclusive "major.minor" rule as the OS bounds,
                // applied to the first two firmware fields.
                if (!string.IsNullOrWhiteSpace(minBsp))
                {
                    string[] tmp = minBsp.Split(".".ToCharArray());

                    if (tmp.Length == 2)
                    {
                        int requestedMajorVersion = Int32.Parse(tmp[0]);
                        int requestedMinorVersion = Int32.Parse(tmp[1]);

                        if (BspVer1 < requestedMajorVersion || (BspVer1 == requestedMajorVersion && BspVer2 < requestedMinorVersion))
                        {
                            LogInfo("ProcessServiceUpdates: Min BSP doesn't match. Minimum = " + requestedMajorVersion + "." + requestedMinorVersion + ", current = " + BspVer1 + "." + BspVer2);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid MinBSP parameter");
                        throw new ServiceUpdaterException("Invalid MinBSP parameter");
                    }
                }

                if (!string.IsNullOrWhiteSpace(maxBsp))
                {
                    string[] tmp = maxBsp.Split(".".ToCharArray());

                    if (tmp.Length == 2)
                    {
                        int requestedMajorVersion = Int32.Parse(tmp[0]);
                        int requestedMinorVersion = Int32.Parse(tmp[1]);

                        if (BspVer1 > requestedMajorVersion || (BspVer1 == requestedMajorVersion && BspVer2 > requestedMinorVersion))
                        {
                            LogInfo("ProcessServiceUpdates: Max BSP doesn't match. Maximum = " + requestedMajorVersion + "." + requestedMinorVersion + ", current = " + BspVer1 + "." + BspVer2);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid MaxBSP parameter");
                        throw new ServiceUpdaterException("Invalid MaxBSP parameter");
                    }
                }

                // MinAK and MaxAK are single integers, compared inclusively with the OS build
                // number.
                if (!string.IsNullOrWhiteSpace(minAk))
                {
                    int requestedVersion = 0;

                    if (Int32.TryParse(minAk, out requestedVersion))
                    {
                        int osBuild = Environment.OSVersion.Version.Build;

                        if (osBuild < requestedVersion)
                        {
                            LogInfo("ProcessServiceUpdates: Min AK doesn't match. Minimum = " + requestedVersion + ", current = " + osBuild);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid minimum AK version");
                        throw new ServiceUpdaterException("Invalid minimum AK version");
                    }
                }

                if (!string.IsNullOrWhiteSpace(maxAk))
                {
                    int requestedVersion = 0;

                    if (Int32.TryParse(maxAk, out requestedVersion))
                    {
                        int osBuild = Environment.OSVersion.Version.Build;

                        if (osBuild > requestedVersion)
                        {
                            LogInfo("ProcessServiceUpdates: Max AK doesn't match. Maximum = " + requestedVersion + ", current = " + osBuild);
                            continue;
                        }
                    }
                    else
                    {
                        LogError("ProcessServiceUpdates: Invalid maximum AK version");
                        throw new ServiceUpdaterException("Invalid maximum AK version");
                    }
                }

                // Listing mode reports only services whose registered (or stored) version equals
                // the manifest's, and it never reaches the update code.
                if (available != null)
                {
                    if (newVersion1 == oldVersion1 && newVersion2 == oldVersion2 && newVersion3 == oldVersion3 && newVersion4 == oldVersion4)
                    {
                        available.Add(new ServiceUpdate { ServiceVersion = new Version(newVersion1, newVersion2, newVersion3, newVersion4) });
                    }
                    continue;
                }

                //Start the update
                if (newVersion1 > oldVersion1 || (newVersion1 == oldVersion1 && (newVersion2 > oldVersion2 || (newVersion2 == oldVersion2 && (newVersion3 > oldVersion3 || (newVersion3 == oldVersion3 && newVersion4 > oldVersion4))))))
                {
                    List<UpdateAction> updateActions = new List<UpdateAction>();

                    // Every constructor runs here and may throw, before the processing flags are
                    // stored or anything is changed.
                    if (AddSubActions(service, updateActions) != ServiceUpdateReturnCode.Ok)
                    {
                        LogError("ProcessServiceUpdates: Failed to update service");
                        throw new ServiceUpdaterException("Failed to update service " + name);
                    }

                    // The main DLL and its Path and Version values come last, so the registry
                    // points to the new version only after all other files and values are in
                    // place.
                    updateActions.Add(new FileCopyAction(UPDATES_DIRECTORY + "\\" + srcName, newDllName, sha1));
                    updateActions.Add(new RegistryAction(pluginPathKeyName, REGISTRY_VALUE_PLUGIN_PATH, OEM_DIRECTORY_PATH + newDllName));
                    updateActions.Add(new RegistryAction(pluginPathKeyName, REGISTRY_VALUE_PLUGIN_VERSION, version));

                    //Mark service update as on processing state
                    StoreProcessingFlags(name, oldVersion1.ToString() + "." + oldVersion2.ToString() + "." + oldVersion3.ToString() + "." + oldVersion4.ToString());

                    // From here the processing flags are saved, so if the process stops now the
                    // next run resumes this service.
                    bool updateFailed = false;

                    for (int i = 0; i < updateActions.Count; i++)
                    {
                        if (updateActions[i].Update() != ServiceUpdateReturnCode.Ok)
                        {
                            // Reverts every action up to and including the failing one, in the
                            // order they were applied; revert results are only logged.
                            for (int j = 0; j <= i; j++)
                            {
                                updateActions[j].Revert();
                            }
                            updateFailed = true;
                            break;
                        }
                    }

                    // The history file name uses group and name, while its entries use the service
                    // name only.
                    string historyFilename = string.Format(SERVICE_UPDATER_HISTORY_FILE, group + "_" + name);

                    LoadCleanupHistory(historyFilename);
                    // Cleanup runs even after a failed update; it keeps the files of the version
                    // recorded before this update and deletes those of all other versions.
                    PerformCleanup(name, registryPluginVersion);

                    if (!updateFailed)
                    {
                        // Only a successful update records its files, since a failed one has
                        // already deleted them in its reverts.
                        AddCleanupItems(name, version, updateActions);
                    }

                    SaveCleanupHistory(historyFilename);

                    // Cleared after a failure too, so the next run does not treat the reverted
                    // service as an interrupted one.
                    RemoveProcessingFlags(name);

                    if (updateFailed)
                    {
                        LogError("ProcessServiceUpdates: Failed to update service");
                        // The exception comes only after history and flags are saved, and it ends
                        // the run, so later services in the manifest are not processed.
                        throw new ServiceUpdaterException("Failed to update service " + name);
                    }

                    anyUpdated = true;
                }
            }

            LogInfo("ProcessServiceUpdates: Services updated: " + anyUpdated);

            // True if at least one service was updated; skipped or already current services leave
            // it false.
            return anyUpdated;
        }

        /// <summary>
        /// These wrappers send messages to the shared EtwLogging instance at the matching level.
        /// </summary>
        internal static void LogInfo(string message)
        {
            EtwLogging.Instance().LogInfo(message);
        }

        internal static void LogWarning(string message)
        {
            EtwLogging.Instance().LogWarning(message);
        }

        internal static void LogError(string message)
        {
            EtwLogging.Instance().LogError(message);
        }
    }
}
