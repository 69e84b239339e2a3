/*
 * Reads an XML listing of service updates and, for each listed service that fits the current
 * device, installs a newer plugin DLL and its registry entries. ProcessServiceUpdates filters each
 * Service element by device name, screen resolution and firmware ranges, then compares its Version
 * with the version recorded in the registry. When the listed version is newer, it builds an
 * ordered list of UpdateAction objects: one file copy, two registry writes, then the element's
 * nested File, RegDWORD and RegString items. It runs them in order and, on the first failure,
 * reverts every action up to and including the failed one, then throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using RegistryUtils;
using System.Security.Cryptography;
using Microsoft.Phone.Info;

/**
 * Service updater
 * 
 * 
 * File copy, registry key set (keys and values), key deletetion (keys not values)
 * 
 * 
 * Basic algorythm:
 *  For each element in the update action list:
 *      Update();
 *      if (Update() not successful)
 *      {
 *          For each element up to and including the failed one
 *              Revert();
 *          break;
 *      }
 *  
 */
namespace MarketplaceUpdate
{
    /// <summary>
    /// Holds the public entry point and the private action types; nothing here keeps state between
    /// calls, so each ProcessServiceUpdates call starts fresh.
    /// </summary>
    public class ServiceUpdater
    {
        /// <summary>
        /// Results of a single action; only Ok counts as success, and the update loop treats
        /// InvalidHash and GeneralFailure alike.
        /// </summary>
        public enum ServiceUpdateReturnCode
        {
            Ok = 0,
            InvalidHash,
            GeneralFailure
        }

        public enum Resolutions
        {
            WVGA,
            WXGA,
            HD720p
        }

        /// <summary>
        /// Maps the host content's height and scale factor to one of the three Resolutions; only
        /// used when a Service element has a Resolution attribute.
        /// </summary>
        public static class ResolutionHelper
        {
            public static bool IsWvga
            {
                get
                {
                    // WVGA needs both an 800 pixel height and a scale factor of 100; the other two
                    // cases are told apart by scale factor alone.
                    return Application.Current.Host.Content.ActualHeight == 800 && Application.Current.Host.Content.ScaleFactor == 100;
                }
            }


            public static bool IsWxga
            {
                get { return Application.Current.Host.Content.ScaleFactor == 160; }
            }


            public static bool Is720p
            {
                get { return Application.Current.Host.Content.ScaleFactor == 150; }
            }

            /// <summary>
            /// Checks WVGA, then WXGA, then 720p, and throws for any other scale factor, so a
            /// Resolution filter on an unknown screen makes the whole run throw.
            /// </summary>
            public static Resolutions CurrentResolution
            {
                get
                {
                    if (IsWvga)
                    {
                        return Resolutions.WVGA;
                    }
                    else if (IsWxga)
                    {
                        return Resolutions.WXGA;
                    }
                    else if (Is720p)
                    {
                        return Resolutions.HD720p;
                    }

                    //should never end up here
                    throw new InvalidOperationException("Unknown resolution");
                }
            }

        }

        /// <summary>
        /// Contract for one reversible step: Update applies it and Revert undoes it, both reporting
        /// success through the return code instead of throwing.
        /// </summary>
        private abstract class UpdateAction
        {
            public abstract ServiceUpdateReturnCode Update();
            public abstract ServiceUpdateReturnCode Revert();
        }

        /// <summary>
        /// Copies a packaged resource to an OEM file after undoing a byte-wise XOR and, if a hash
        /// is given, checking its SHA1.
        /// </summary>
        private class FileCopyAction : UpdateAction
        {
            private string _srcName = "";
            private string _dstName = "";
            private string _sha1 = "";

            /// <summary>
            /// The XOR key applied to each byte of the resource; its length sets how often the key
            /// repeats.
            /// </summary>
            private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

            /// <summary>
            /// Throws on a blank source or destination and also when the destination file already
            /// exists, so the failure comes while the action list is built, before any step has
            /// run.
            /// </summary>
            public FileCopyAction(string srcName, string dstName, string sha1 = null)
            {
                if (String.IsNullOrWhiteSpace(srcName) || String.IsNullOrWhiteSpace(dstName))
                {
                    throw new Exception("Invalid parameter");
                }

                _srcName = srcName;
                _dstName = dstName;
                _sha1 = sha1;

                if (RegistryUtils.RegistryUtils.CheckIfFileExists(_dstName))
                {
                    throw new Exception("Destination file already exists");
                }
            }

            /// <summary>
            /// Reads the whole resource into memory, XOR-decodes it, verifies the hash over the
            /// decoded bytes, and only then stores it, so a hash mismatch leaves nothing written.
            /// </summary>
            private ServiceUpdateReturnCode DecryptAndCopyFile(string srcName, string dstName, string hash = null)
            {
                ServiceUpdateReturnCode returnCode = ServiceUpdateReturnCode.Ok;

                try
                {
                    StreamResourceInfo sri = Application.GetResourceStream(new Uri(srcName, UriKind.Relative));
                    using (Stream fsrc = sri.Stream)
                    {
                        // Rewinds the resource stream so that decoding always starts at the first
                        // byte.
                        fsrc.Seek(0, SeekOrigin.Begin);

                        using (MemoryStream memStreamTemp = new MemoryStream())
                        {
                            //copy file
                            byte[] buffer = new byte[4096];
                            int bytesRead = 0;
                            int encryptionKeyLen = ENCRYPTION_KEY.Length;

                            while ((bytesRead = fsrc.Read(buffer, 0, 4096)) != 0)
                            {
                                for (int i = 0; i < bytesRead; i++)
                                {
                                    // The key index comes from the position inside the current
                                    // 4096-byte chunk, not from the offset in the file, so the key
                                    // restarts at index 0 with every new chunk.
                                    buffer[i] = (byte)(buffer[i] ^ (char)ENCRYPTION_KEY[i % encryptionKeyLen]);
                                }
                                
                                memStreamTemp.Write(buffer, 0, bytesRead);
                            }

                            // A MemoryStream has nothing to flush, so this step does not change
                            // the bytes that are hashed or stored.
                            memStreamTemp.Flush();

                            //check hash if provided
                            if (!String.IsNullOrWhiteSpace(hash))
                            {
                                memStreamTemp.Seek(0, SeekOrigin.Begin);

                                SHA1 mySHA1 = new SHA1Managed();
                                byte[] sha1Hash = mySHA1.ComputeHash(memStreamTemp.ToArray());
                                // BitConverter gives dash-separated hex pairs; for hash bytes 0x0A
                                // and 0xFF it yields "0A-FF", which becomes "0AFF" here.
                                string sha1HashString = BitConverter.ToString(sha1Hash).Replace("-", "");

                                // Both sides are lowercased, so the expected hash in the XML may
                                // use either case; on a mismatch InvalidHash is returned and no
                                // file is stored.
                                if (!sha1HashString.ToLower().Equals(hash.ToLower()))
                                {
                                    return ServiceUpdateReturnCode.InvalidHash;
                                }
                            }

                            // GetBuffer returns the stream's backing array, which can be longer
                            // than the data written, so the real length is passed separately to
                            // StoreOEMFile.
                            byte[] array = memStreamTemp.GetBuffer();
                            uint ret = RegistryUtils.RegistryUtils.StoreOEMFile(dstName, array, memStreamTemp.Length);
                            // StoreOEMFile reports success as 0; any other value becomes
                            // GeneralFailure.
                            if (ret != 0)
                            {
                                returnCode = ServiceUpdateReturnCode.GeneralFailure;
                            }

                            memStreamTemp.Close();
                        }
                     
                        fsrc.Close();
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading, decoding, hashing or storing is turned into
                    // GeneralFailure, so Update never throws to the rollback loop.
                    returnCode = ServiceUpdateReturnCode.GeneralFailure;
                }

                return returnCode;
            }

            public override ServiceUpdateReturnCode Update()
            {
                return DecryptAndCopyFile(_srcName, _dstName, _sha1);
            }

            /// <summary>
            /// Deletes the destination file. The rollback loop also calls this on the step that
            /// failed, so it runs even when nothing was stored.
            /// </summary>
            public override ServiceUpdateReturnCode Revert()
            {
                if(RegistryUtils.RegistryUtils.DeleteOEMFile(_dstName) != 0)
                {
                    return ServiceUpdateReturnCode.GeneralFailure;
                }

                return ServiceUpdateReturnCode.Ok;
            }
        }

        /// <summary>
        /// Sets one registry value, either a string or a DWORD, and can restore the value that was
        /// there when the action was built, or remove it if there was none.
        /// </summary>
        private class RegistryAction : UpdateAction
        {
            private enum RegistryKeyType
            {
                Unknown = 0,
                DWORD,
                String
            }

            private string _path = "";
            private string _keyName = "";
            private object _keyValue = null;
            private RegistryKeyType _keyType = RegistryKeyType.String;

            /// <summary>
            /// Snapshot of the value before this action, taken in the constructor; Revert writes it
            /// back.
            /// </summary>
            private object _originalValue = null;
            private bool _originalValueExists = false;

            public RegistryAction(string path, string keyName, string keyValue)
            {
                _keyType = RegistryKeyType.String;
                _path = path;
                _keyName = keyName;
                _keyValue = keyValue;

                // The original value is read when the object is built, and every action is built
                // before any Update runs, so two actions on the same key both record the value
                // from before the run.
                _originalValueExists = RegistryUtils.RegistryUtils.CheckIfRegistryKeyExists(_path, _keyName);
                if (_originalValueExists)
                {
                    _originalValue = RegistryUtils.RegistryUtils.GetRegistryString(_path, _keyName); 
                }
            }

            public RegistryAction(string path, string keyName, int keyValue)
            {
                _keyType = RegistryKeyType.DWORD;
                _path = path;
                _keyName = keyName;
                _keyValue = keyValue;

                _originalValueExists = RegistryUtils.RegistryUtils.CheckIfRegistryKeyExists(_path, _keyName);
                if (_originalValueExists)
                {
                    _originalValue = RegistryUtils.RegistryUtils.GetRegistryValue(_path, _keyName);
                }
            }

            /// <summary>
            /// Writes the new value with the setter that matches the constructor used; the Unknown
            /// type always fails.
            /// </summary>
            public override ServiceUpdateReturnCode Update()
            {
                switch (_keyType)
                {
                    case RegistryKeyType.DWORD:
                        if(!RegistryUtils.RegistryUtils.SetRegistryValue(_path, _keyName, (int)_keyValue))
                        {
                            return ServiceUpdateReturnCode.GeneralFailure;
                        }
                        return ServiceUpdateReturnCode.Ok;

                    case RegistryKeyType.String:
                        if (!RegistryUtils.RegistryUtils.SetRegistryString(_path, _keyName, (string)_keyValue))
                        {
                            return ServiceUpdateReturnCode.GeneralFailure;
                        }
                        return ServiceUpdateReturnCode.Ok;
                 
                    default:
                        return ServiceUpdateReturnCode.GeneralFailure;
                }

            }

            /// <summary>
            /// Restores the snapshot if the value existed before, or deletes it if not; the type
            /// decides which setter is used for the restore.
            /// </summary>
            public override ServiceUpdateReturnCode Revert()
            {
                if (_originalValueExists)
                {
                    switch (_keyType)
                    {
                        case RegistryKeyType.DWORD:
                            if (!RegistryUtils.RegistryUtils.SetRegistryValue(_path, _keyName, (int)_originalValue))
                            {
                                return ServiceUpdateReturnCode.GeneralFailure;
                            }
                            return ServiceUpdateReturnCode.Ok;

                        case RegistryKeyType.String:
                            if (!RegistryUtils.RegistryUtils.SetRegistryString(_path, _keyName, (string)_originalValue))
                            {
                                return ServiceUpdateReturnCode.GeneralFailure;
                            }
                            return ServiceUpdateReturnCode.Ok;

                        default:
                            break;
                    }
                }
                else
                {
                    if (!RegistryUtils.RegistryUtils.DeleteRegistryKey(_path, _keyName))
                    {
                        return ServiceUpdateReturnCode.GeneralFailure;
                    }
                    return ServiceUpdateReturnCode.Ok;
                }

                // Only reached for an existing value whose type is Unknown, which neither
                // constructor produces.
                return ServiceUpdateReturnCode.GeneralFailure;
            }
        }
        
        /// constants as you might have expected
        private const string MARKETPLACE_UPDATES_FILE_NAME = "MarketplaceUpdates.xml";

        /// tags
        private const string TAG_MARKETPLACEUPDATES = "MarketplaceUpdates";
        private const string TAG_SERVICE = "Service";
        private const string TAG_FILE = "File";
        private const string TAG_REG_DWORD = "RegDWORD";
        private const string TAG_REG_STRING = "RegString";

        /// attributes
        private const string ATTRIBUTE_DSTNAME = "DstName";
        private const string ATTRIBUTE_PATH = "Path";
        private const string ATTRIBUTE_KEYNAME = "KeyName";
        private const string ATTRIBUTE_KEYVALUE = "KeyValue";

        /// attributes
        private const string ATTRIBUTE_DEVICE = "Device";
        private const string ATTRIBUTE_RESOLUTION = "Resolution";
        private const string VALUE_WXGA = "wxga";
        private const string VALUE_WVGA = "wvga";
        private const string VALUE_720p = "720p";
        private const string ATTRIBUTE_MINBSP = "MinBSP";
        private const string ATTRIBUTE_MINAK = "MinAK";
        private const string ATTRIBUTE_MAXBSP = "MaxBSP";
        private const string ATTRIBUTE_MAXAK = "MaxAK";
        private const string ATTRIBUTE_NAME = "Name";
        private const string ATTRIBUTE_GROUP = "Group";
        private const string ATTRIBUTE_VERSION = "Version";
        private const string ATTRIBUTE_DEFAULT_VERSION = "DefaultVersion";
        private const string ATTRIBUTE_SRCNAME = "SrcName";
        private const string ATTRIBUTE_SHA1 = "SHA1";

        /// <summary>
        /// Directory prefix written into the plugin's Path registry value, followed by the
        /// generated DLL name.
        /// </summary>
        private const string OEM_DIRECTORY_PATH = "\\Data\\SharedData\\OEM\\Public\\";
        /// <summary>
        /// Registry root for plugins; the group and name are appended to find one service's key.
        /// </summary>
        private const string SERVICE_HOST_PLUGINS_PATH = "Software\\OEM\\Nokia\\NokiaSvcHost\\Plugins\\";
        private const string REGISTRY_VALUE_PLUGIN_PATH = "Path";
        private const string REGISTRY_VALUE_PLUGIN_VERSION = "Version";

        /// <summary>
        /// Adds a service's extra steps to the list: first every File, then every RegDWORD, then
        /// every RegString. They are grouped by type, not kept in document order, and are found at
        /// any depth below the service element.
        /// </summary>
        private static ServiceUpdateReturnCode AddSubActions(XElement service, List<UpdateAction> updateActions)
        {
            {
                // Descendants also matches elements nested deeper than one level below the
                // service.
                IEnumerable<XElement> services = service.Descendants(TAG_FILE);
                foreach (XElement elem in services)
                {
                    string srcName = "";
                    string dstName = "";
                    string sha1 = "";

                    if (elem.Attribute(ATTRIBUTE_SRCNAME) != null)
                    {
                        srcName = elem.Attribute(ATTRIBUTE_SRCNAME).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_DSTNAME) != null)
                    {
                        dstName = elem.Attribute(ATTRIBUTE_DSTNAME).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_SHA1) != null)
                    {
                        sha1 = elem.Attribute(ATTRIBUTE_SHA1).Value.ToString();
                    }

                    // The first invalid File stops the scan with GeneralFailure; the actions
                    // already added stay in the list, but the caller throws and never runs them.
                    if (String.IsNullOrWhiteSpace(srcName) || String.IsNullOrWhiteSpace(dstName))
                    {
                        return ServiceUpdateReturnCode.GeneralFailure;
                    }

                    // A missing SHA1 attribute leaves sha1 empty, which skips the hash check; the
                    // constructor can still throw if the destination exists.
                    updateActions.Add(new FileCopyAction(srcName, dstName, sha1));
                }
            }

            {
                IEnumerable<XElement> services = service.Descendants(TAG_REG_DWORD);
                foreach (XElement elem in services)
                {
                    string path = "";
                    string keyName = "";
                    string keyValue = "";

                    //value set to 0 if not set or if not numeric
                    int value = 0;

                    if (elem.Attribute(ATTRIBUTE_PATH) != null)
                    {
                        path = elem.Attribute(ATTRIBUTE_PATH).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_KEYNAME) != null)
                    {
                        keyName = elem.Attribute(ATTRIBUTE_KEYNAME).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_KEYVALUE) != null)
                    {
                        keyValue = elem.Attribute(ATTRIBUTE_KEYVALUE).Value.ToString();
                    }

                    // KeyValue must be present and parse as an int; an empty KeyValue fails
                    // TryParse, and "42" becomes the DWORD 42.
                    if (String.IsNullOrWhiteSpace(path) || String.IsNullOrWhiteSpace(keyName) || 
                        (elem.Attribute(ATTRIBUTE_KEYVALUE) == null))
                    {
                        return ServiceUpdateReturnCode.GeneralFailure;
                    }

                    //dword needs to be a numeric value
                    if (!int.TryParse(keyValue, out value))
                    {
                        return ServiceUpdateReturnCode.GeneralFailure;
                    }

                    updateActions.Add(new RegistryAction(path, keyName, value));
                }
            }

            {
                IEnumerable<XElement> services = service.Descendants(TAG_REG_STRING);
                foreach (XElement elem in services)
                {
                    string path = "";
                    string keyName = "";
                    string keyValue = "";

                    if (elem.Attribute(ATTRIBUTE_PATH) != null)
                    {
                        path = elem.Attribute(ATTRIBUTE_PATH).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_KEYNAME) != null)
                    {
                        keyName = elem.Attribute(ATTRIBUTE_KEYNAME).Value.ToString();
                    }

                    if (elem.Attribute(ATTRIBUTE_KEYVALUE) != null)
                    {
                        keyValue = elem.Attribute(ATTRIBUTE_KEYVALUE).Value.ToString();
                    }

                    // A RegString needs a KeyValue attribute, but its value may be empty, which
                    // writes an empty string.
                    if (String.IsNullOrWhiteSpace(path) || String.IsNullOrWhiteSpace(keyName) ||
                        (elem.Attribute(ATTRIBUTE_KEYVALUE) == null))
                    {
                        return ServiceUpdateReturnCode.GeneralFailure;
                    }

                    // The string overload of the constructor is chosen here, so the value is
                    // stored as a string type.
                    updateActions.Add(new RegistryAction(path, keyName, keyValue));
                }
            }

            return ServiceUpdateReturnCode.Ok;
        }

        /// Returns true, if a reboot is required
        public static bool ProcessServiceUpdates()
        {
            // Becomes true once any service finishes every step; a failure throws instead of
            // returning, so the caller only sees true or false when all chosen services succeed.
            bool ret = false;

            XDocument xmlListing = null;
            // Any problem loading the listing, such as a missing file or malformed XML, quietly
            // returns false without updating anything.
            try
            {
                // open the file
                xmlListing = XDocument.Load(MARKETPLACE_UPDATES_FILE_NAME);
            }
            catch (Exception)
            {
                //ignore error
                return false;
            }

            // A listing whose root element has the wrong name throws rather than returning false.
            if (!xmlListing.Root.Name.ToString().Equals(TAG_MARKETPLACEUPDATES))
            {
                throw new Exception("Invalid root element name");
            }

            // Service elements are found at any depth below the root and are processed in document
            // order.
            IEnumerable<XElement> services = xmlListing.Descendants(TAG_SERVICE);
            
            foreach (XElement service in services)
            {
                string device = "";
                string resolution = "";
                string minBSP = "";
                string minAK = "";
                string maxBSP = "";
                string maxAK = "";
                
                string name = "";
                string group = "";
                string defaultVer = "";
                string version = "";
                
                string srcName = "";
                string dstName = "";
                string sha1 = "";

                if (service.Attribute(ATTRIBUTE_DEVICE) != null)
                {
                    device = service.Attribute(ATTRIBUTE_DEVICE).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_RESOLUTION) != null)
                {
                    resolution = service.Attribute(ATTRIBUTE_RESOLUTION).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_MINBSP) != null)
                {
                    minBSP = service.Attribute(ATTRIBUTE_MINBSP).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_MINAK) != null)
                {
                    minAK = service.Attribute(ATTRIBUTE_MINAK).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_MAXBSP) != null)
                {
                    maxBSP = service.Attribute(ATTRIBUTE_MAXBSP).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_MAXAK) != null)
                {
                    maxAK = service.Attribute(ATTRIBUTE_MAXAK).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_NAME) != null)
                {
                    name = service.Attribute(ATTRIBUTE_NAME).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_GROUP) != null)
                {
                    group = service.Attribute(ATTRIBUTE_GROUP).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_VERSION) != null)
                {
                    version = service.Attribute(ATTRIBUTE_VERSION).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_DEFAULT_VERSION) != null)
                {
                    defaultVer = service.Attribute(ATTRIBUTE_DEFAULT_VERSION).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_SRCNAME) != null)
                {
                    srcName = service.Attribute(ATTRIBUTE_SRCNAME).Value.ToString();
                }
                if (service.Attribute(ATTRIBUTE_SHA1) != null)
                {
                    sha1 = service.Attribute(ATTRIBUTE_SHA1).Value.ToString();
                }

                //Calculate file version
                string[] versionArr = version.Split(".".ToCharArray());
                // Version must have four dot-separated parts and is parsed before any filter runs,
                // so a bad Version throws even for a service meant for another device.
                if (versionArr.Length != 4)
                {
                    throw new Exception("Invalid Version attribute");
                }
                int versionNumber1 = int.Parse(versionArr[0]);
                int versionNumber2 = int.Parse(versionArr[1]);
                int versionNumber3 = int.Parse(versionArr[2]);
                int versionNumber4 = int.Parse(versionArr[3]);

                string[] defVersionArr = defaultVer.Split(".".ToCharArray());
                
                // Without a four-part DefaultVersion, the version assumed for an installed plugin
                // with no Version value is 1.0.0.0.
                int defaultVersionNumber1 = 1;
                int defaultVersionNumber2 = 0;
                int defaultVersionNumber3 = 0;
                int defaultVersionNumber4 = 0;

                if (defVersionArr.Length == 4)
                {
                    defaultVersionNumber1 = int.Parse(defVersionArr[0]);
                    defaultVersionNumber2 = int.Parse(defVersionArr[1]);
                    defaultVersionNumber3 = int.Parse(defVersionArr[2]);
                    defaultVersionNumber4 = int.Parse(defVersionArr[3]);
                }

                dstName = group + "_" + name + "_" + versionNumber1 + "_" + versionNumber2 + "_" + versionNumber3 + "_" +
                    versionNumber4 + ".dll";

                //set up some reference parameters... 
                string[] deviceFwArr = DeviceStatus.DeviceFirmwareVersion.Split(".".ToCharArray());
                // The firmware string must have four parts: the first two are read as the major
                // and minor BSP version, the last two as the major and minor AK version.
                if (deviceFwArr.Length != 4)
                {
                    throw new Exception("Failed to query device firmware version");
                }

                int BSPVersion = int.Parse(deviceFwArr[0]);
                int BSPMinorVersion = int.Parse(deviceFwArr[1]);
                int AKVersion = int.Parse(deviceFwArr[2]);
                int AKMinorVersion = int.Parse(deviceFwArr[3]);

                //start comparisons and see if actions need to be created
                if (!String.IsNullOrWhiteSpace(device))
                {
                    // Device is a comma-separated list of name prefixes matched without regard to
                    // case; the service is skipped unless the device name starts with one of them.
                    string[] deviceATArr = device.ToLower().Split(",".ToCharArray());
                    bool deviceMatch = false;

                    foreach (string deviceAT in deviceATArr)
                    {
                        // An empty entry, such as one left by a trailing comma, matches every
                        // device name, because any string starts with the empty string.
                        if (DeviceStatus.DeviceName.ToLower().StartsWith(deviceAT))
                        {
                            deviceMatch = true;
                            break;
                        }
                    }

                    if (!deviceMatch)
                    {
                        continue;
                    }
                }

                if (!String.IsNullOrWhiteSpace(resolution))
                {
                    // Entries are lowercased but not trimmed, so "wxga, wvga" matches " wvga" only
                    // with its leading space, which never equals "wvga".
                    string[] resolutions = resolution.ToLower().Split(",".ToCharArray());
                    bool resolutionMatch = false;

                    foreach (string res in resolutions)
                    {
                        // CurrentResolution is evaluated only in this filter, so an unknown screen
                        // throws only when a service names resolutions.
                        if ((res.Equals(VALUE_WXGA.ToLower()) && ResolutionHelper.CurrentResolution == Resolutions.WXGA) ||
                            (res.Equals(VALUE_WVGA.ToLower()) && ResolutionHelper.CurrentResolution == Resolutions.WVGA) ||
                            (res.Equals(VALUE_720p.ToLower()) && ResolutionHelper.CurrentResolution == Resolutions.HD720p))
                        {
                            resolutionMatch = true;
                            break;
                        }
                    }

                    if (!resolutionMatch)
                    {
                        continue;
                    }
                }

                // Both bounds include their end points; with MinBSP "2.5", firmware BSP 2.4 is
                // skipped, while 2.5 and 3.0 pass.
                if (!String.IsNullOrWhiteSpace(minBSP))
                {
                    string[] minBSPArr = minBSP.Split(".".ToCharArray());
                    if (minBSPArr.Length != 2)
                    {
                        throw new Exception("Invalid MinBSP parameter");
                    }
                    int minBSPNum = int.Parse(minBSPArr[0]);
                    int minBSPMinorNum = int.Parse(minBSPArr[1]);
                    if (BSPVersion < minBSPNum)
                    {
                        continue;
                    }
                    else if ((BSPVersion == minBSPNum) && (BSPMinorVersion < minBSPMinorNum))
                    {
                        continue;
                    }
                }

                // MaxBSP mirrors MinBSP; with "3.1", BSP 3.2 and 4.0 are skipped, while 3.1
                // passes.
                if (!String.IsNullOrWhiteSpace(maxBSP))
                {
                    string[] maxBSPArr = maxBSP.Split(".".ToCharArray());
                    if (maxBSPArr.Length != 2)
                    {
                        throw new Exception("Invalid MaxBSP parameter");
                    }
                    int maxBSPNum = int.Parse(maxBSPArr[0]);
                    int maxBSPMinorNum = int.Parse(maxBSPArr[1]);
                    if (BSPVersion > maxBSPNum)
                    {
                        continue;
                    }
                    else if ((BSPVersion == maxBSPNum) && (BSPMinorVersion > maxBSPMinorNum))
                    {
                        continue;
                    }
                }

                // The AK bounds compare the third and fourth firmware parts in the same way as the
                // BSP bounds.
                if (!String.IsNullOrWhiteSpace(minAK))
                {
                    string[] minAKArr = minAK.Split(".".ToCharArray());
                    if (minAKArr.Length != 2)
                    {
                        throw new Exception("Invalid MinAK parameter");
                    }
                    int minAKNum = int.Parse(minAKArr[0]);
                    int minAKMinorNum = int.Parse(minAKArr[1]);
                    if (AKVersion < minAKNum)
                    {
                        continue;
                    }
                    else if ((AKVersion == minAKNum) && (AKMinorVersion < minAKMinorNum))
                    {
                        continue;
                    }
                }

                if (!String.IsNullOrWhiteSpace(maxAK))
                {
                    string[] maxAKArr = maxAK.Split(".".ToCharArray());
                    if (maxAKArr.Length != 2)
                    {
                        throw new Exception("Invalid MaxAK parameter");
                    }
                    int maxAKNum = int.Parse(maxAKArr[0]);
                    int maxAKMinorNum = int.Parse(maxAKArr[1]);
                    if (AKVersion > maxAKNum)
                    {
                        continue;
                    }
                    else if ((AKVersion == maxAKNum) && (AKMinorVersion > maxAKMinorNum))
                    {
                        continue;
                    }
                }
                
                // Checked only after the filters, so a service skipped by a filter may leave out
                // Name, Group or SrcName without causing an error.
                if (String.IsNullOrWhiteSpace(name) || String.IsNullOrWhiteSpace(group) ||
                    String.IsNullOrWhiteSpace(srcName) || String.IsNullOrWhiteSpace(version))
                {
                    throw new Exception("Missing attribute(s)");
                }

                //Start comparing service versions
                string fullSvcHostPath = SERVICE_HOST_PLUGINS_PATH + group + "\\" + name;
                // The plugin key is the plugins root plus group and name, for example the root
                // followed by "G\N".
                string svcPath = RegistryUtils.RegistryUtils.GetRegistryString(fullSvcHostPath, 
                    REGISTRY_VALUE_PLUGIN_PATH);
                
                // Only a service already registered with a Path value is updated; a service that
                // is not installed is passed over and nothing is installed new.
                if (!String.IsNullOrWhiteSpace(svcPath))
                {
                    bool updateService = false;
                    string svcVer = RegistryUtils.RegistryUtils.GetRegistryString(fullSvcHostPath, 
                        REGISTRY_VALUE_PLUGIN_VERSION);

                    //current version parameters
                    int svcVersionNumber1 = 0;
                    int svcVersionNumber2 = 0;
                    int svcVersionNumber3 = 0;
                    int svcVersionNumber4 = 0;

                    // An installed plugin without a Version value is taken to be at
                    // DefaultVersion, or at 1.0.0.0.
                    if (string.IsNullOrWhiteSpace(svcVer))
                    {
                        //no version found, so we assume that the default version is installed
                        svcVersionNumber1 = defaultVersionNumber1;
                        svcVersionNumber2 = defaultVersionNumber2;
                        svcVersionNumber3 = defaultVersionNumber3;
                        svcVersionNumber4 = defaultVersionNumber4;
                    }
                    else
                    {
                        string[] svcVersionArr = svcVer.Split(".".ToCharArray());
                        if (svcVersionArr.Length != 4)
                        {
                            throw new Exception("Invalid current version");
                        }
                        svcVersionNumber1 = int.Parse(svcVersionArr[0]);
                        svcVersionNumber2 = int.Parse(svcVersionArr[1]);
                        svcVersionNumber3 = int.Parse(svcVersionArr[2]);
                        svcVersionNumber4 = int.Parse(svcVersionArr[3]);
                    }

                    if (versionNumber1 > svcVersionNumber1 || 
                        (versionNumber1 == svcVersionNumber1 && 
                            (versionNumber2 > svcVersionNumber2 || 
                                (versionNumber2 == svcVersionNumber2 && 
                                    (versionNumber3 > svcVersionNumber3 || 
                                        (versionNumber3 == svcVersionNumber3 && versionNumber4 > svcVersionNumber4))))))
                    {
                        //if we get here, the current version is older than the one we are trying to install
                        updateService = true;
                    }

                    // The order is fixed: copy the DLL, point Path at it, record Version, then the
                    // extra steps. Every constructor runs here, before any Update, so snapshots
                    // and existence checks reflect the state before the update.
                    if (updateService)
                    {
                        /// Create actions for updating
                        List<UpdateAction> updateActions = new List<UpdateAction>();

                        /// File copy
                        updateActions.Add(new FileCopyAction(srcName, dstName, sha1));

                        /// Plugin path
                        updateActions.Add(new RegistryAction(fullSvcHostPath,
                            REGISTRY_VALUE_PLUGIN_PATH, OEM_DIRECTORY_PATH + dstName));

                        /// Version
                        updateActions.Add(new RegistryAction(fullSvcHostPath,
                            REGISTRY_VALUE_PLUGIN_VERSION, version + ""));

                        // Invalid nested elements abort the run before any step of this service is
                        // applied.
                        if (AddSubActions(service, updateActions) != ServiceUpdateReturnCode.Ok)
                        {
                            throw new Exception("Failed to update service " + name);
                        }

                        /// do updates (one way)
                        bool hardFault = false;
                        // Runs the steps in list order and stops at the first one that does not
                        // return Ok.
                        for (int i = 0; i < updateActions.Count; i++) 
                        {
                            if (updateActions[i].Update() != ServiceUpdateReturnCode.Ok)
                            {
                                // Reverts from the first step up to the failed one, in forward
                                // order; the results of Revert are ignored.
                                for (int j = 0; j <= i; j++)
                                {
                                    updateActions[j].Revert();
                                }

                                hardFault = true;
                                break;
                            }
                        }

                        // The exception leaves ProcessServiceUpdates, so services handled earlier
                        // in this run stay updated and the true result is not returned.
                        if (hardFault)
                        {
                            throw new Exception("Failed to update service " + name);
                        }

                        //at least one service updated, a reboot is required
                        ret = true;
                    }
                }


            }

            // True means at least one service was updated; the XML comment on this method ties
            // that to a reboot being required.
            return ret;
        }
    }
}
