/*
 * Describes the supported devices and decides whether the running device is one of them.
 * DeviceListParserConfig reads devices_list.xml into Device records. Entries that name no class
 * get the default class and assembly from the <devices> element. getDeviceAuthorized compares the
 * platform's model and manufacturer with each record in file order and returns the first match.
 * DeviceComplianceParserConfig checks width and height against a list of resolutions and answers
 * true when that list is empty.
 */
using com.tortatra.basis;
using com.tortatra.app;
using System.IO;
using System;
using System.Collections;
using com.tortatra.utils;
using System.Collections.Generic;
using System.Xml;
using com.tortatra.sync.client.devices.windowsphone;
using Windows.Phone.System.Analytics;

namespace com.tortatra.service.devices
{
    /// <summary>
    /// Plain holder for one device entry. The list loader fills it through the setters, and
    /// getDeviceAuthorized reads the model and manufacturer back.
    /// </summary>
    public class Device
    {
        private const String TAG = "Device - ";

        private String mDeviceManufacturer;

        private String mDeviceModel;

        private String mDeviceClass;

        private String mDeviceAssembly;

        /// <summary>
        /// Set from the entry's embedded attribute: true unless that attribute says "false" in any
        /// case, and false when the attribute is absent.
        /// </summary>
        private bool mbEmbedded;

        public virtual System.String DeviceModel
        {
            get
            {
                return mDeviceModel;
            }

            set
            {
                mDeviceModel = value;
            }

        }

        public virtual System.String DeviceManufacturer
        {
            get
            {
                return mDeviceManufacturer;
            }

            set
            {
                mDeviceManufacturer = value;
            }

        }

        public virtual System.String DeviceClass
        {
            get
            {
                return mDeviceClass;
            }

            set
            {
                mDeviceClass = value;
            }

        }

        public virtual System.String DeviceAssembly
        {
            get
            {
                return mDeviceAssembly;
            }

            set
            {
                mDeviceAssembly = value;
            }

        }

        public virtual bool Embedded
        {
            get
            {
                return mbEmbedded;
            }

            set
            {
                mbEmbedded = value;
            }

        }

        /// <summary>
        /// Starts model, class and assembly as empty strings and embedded as false. An entry with
        /// no attributes therefore counts as having no class, and as a wildcard model in
        /// getDeviceAuthorized.
        /// </summary>
        public Device()
        {
            DeviceModel = "";
            DeviceModel = "";
            mDeviceClass = "";
            mDeviceAssembly = "";
            mbEmbedded = false;
        }

        /// <summary>
        /// Sets only manufacturer and model; class and assembly remain null and embedded stays
        /// false.
        /// </summary>
        public Device(String a_DeviceManufacturer, String a_DeviceModel)
        {
            DeviceManufacturer = a_DeviceManufacturer;
            DeviceModel = a_DeviceModel;
        }
    }

    public class DeviceComplianceParserConfig
    {
        /// <summary>
        /// One width-and-height pair that is accepted as compliant.
        /// </summary>
        public class TResolutionClass
        {
            public int _width;

            public int _height;

        }

        private const String TAG = "ComplianceParserConfig - ";

        private const String XML_FILE = "device_compliance.xml";

        protected internal const int TAG_UNKNOWN = 0;

        protected internal const int TAG_RESOLUTION = 1;

        protected internal int _currentTag;

        protected internal TResolutionClass _currentComponent;

        protected internal List<TResolutionClass> _resolutions;

        public virtual IList Resolutions
        {

            get { return _resolutions; }

        }



        /// <summary>
        /// The context is not kept. The list starts empty, so isCompliant returns true until
        /// entries are added to _resolutions.
        /// </summary>
        public DeviceComplianceParserConfig(Context a_context)
        {
            _resolutions = new List<TResolutionClass>();
        }

        public virtual bool isCompliant(Context a_context)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "isCompliant");
            }

            bool bIsCompliant = false;

            // A null or empty list counts as compliant. Otherwise compliance needs some entry
            // whose width and height both equal the values compared below.
            if (_resolutions != null && _resolutions.Count > 0)
            {

                int width = 0;
                int height = 0;

                if (BAppConfig.DEBUG)
                {
                    Log.d(Context.LOG_TAG, TAG + "isCompliant: " + "device resolution is " + width + "x" + height);
                }

                // The loop stops at the first entry that matches exactly; the order of the entries
                // changes nothing but when it stops.
                foreach (TResolutionClass res in _resolutions)
                {
                    if (res._width == width && res._height == height)
                    {
                        bIsCompliant = true;
                        break;
                    }
                }
            }
            else
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d(Context.LOG_TAG, TAG + "isCompliant: " + "defaulting to TRUE.");
                }
                bIsCompliant = true;
            }

            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "isCompliant: " + "result = " + bIsCompliant);
            }

            return bIsCompliant;
        }
    }

    public class DeviceListParserConfig
    {
        private const String TAG = "DeviceListParserConfig - ";

        private const String DEFAULT_XML_DEVICES_LIST = "devices_list.xml";

        /// <summary>
        /// Filled with Device objects in file order, one as each &lt;/device&gt; end tag is read.
        /// </summary>
        protected internal IList _devicesList;

        protected internal Device _currentDevice;

        /// <summary>
        /// Defaults taken from the &lt;devices&gt; element's attributes and applied to later
        /// entries that name no class.
        /// </summary>
        protected internal string _defaultDeviceClass;

        protected internal string _defaultDeviceAssembly;

        public virtual IList DevicesList
        {

            get { return _devicesList; }

        }



        public DeviceListParserConfig()
        {
            _devicesList = new List<Device>();
        }

        /// <summary>
        /// Uses the bundled list name; the context is not read while parsing.
        /// </summary>
        public virtual void loadAndParse(Context a_Context)
        {
            loadAndParse(a_Context, DEFAULT_XML_DEVICES_LIST);
        }

        public virtual void loadAndParse(Context a_Context, String a_XmlRessourceName)
        {
            // A null or empty name is logged when DEBUG is set, and nothing is loaded, so
            // DevicesList stays empty.
            if (TextUtils.isEmpty(a_XmlRessourceName))
            {
                if (BAppConfig.DEBUG)
                {
                    Log.e(Context.LOG_TAG, TAG + "loadAndParse " + "a_XmlRessourceName EMPTY");
                }
                return;
            }

            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(a_XmlRessourceName))
            {
                // Only XmlException is caught. Malformed XML stops the reading, and entries
                // completed before the error stay in the list.
                try
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element: /* Start Tag */
                                // String.Compare here is case-sensitive, so tag and attribute
                                // names must be lowercase as written.
                                if (String.Compare(reader.Name, "devices") == 0)
                                {
                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);

                                        if (String.Compare(reader.Name, "deviceclass") == 0)
                                        {
                                            _defaultDeviceClass = reader.Value;
                                        }
                                        else if (String.Compare(reader.Name, "deviceassembly") == 0)
                                        {
                                            _defaultDeviceAssembly = reader.Value;
                                        }
                                    }

                                }
                                else if (String.Compare(reader.Name, "device") == 0)
                                {
                                    // Each <device> start replaces the record in progress; that
                                    // record reaches the list only at its end tag.
                                    _currentDevice = new Device();

                                    for (int i = 0; i < reader.AttributeCount; i++)
                                    {
                                        reader.MoveToAttribute(i);

                                        if (String.Compare(reader.Name, "model") == 0)
                                        {
                                            _currentDevice.DeviceModel = reader.Value;
                                        }
                                        else if (String.Compare(reader.Name, "manufacturer") == 0)
                                        {
                                            _currentDevice.DeviceManufacturer = reader.Value;
                                        }
                                        else if (String.Compare(reader.Name, "deviceclass") == 0)
                                        {
                                            _currentDevice.DeviceClass = reader.Value;
                                        }
                                        else if (String.Compare(reader.Name, "deviceassembly") == 0)
                                        {
                                            _currentDevice.DeviceAssembly = reader.Value;
                                        }
                                        else if (String.Compare(reader.Name, "embedded") == 0)
                                        {
                                            String value = reader.Value;
                                            // Any value other than "false" in any case, including
                                            // an empty one, marks the device as embedded.
                                            if (value != null && "false".ToUpper().Equals(value.ToUpper()))
                                                _currentDevice.Embedded = false;
                                            else
                                                _currentDevice.Embedded = true;
                                        }
                                    }


                                    // The default class and assembly are copied together, so the
                                    // default assembly replaces any assembly the entry set, even
                                    // when that default is null. Example: <devices
                                    // deviceclass="X"> containing <device model="M"
                                    // deviceassembly="A"> yields class X with the assembly taken
                                    // from <devices>.
                                    if (TextUtils.isEmpty(_currentDevice.DeviceClass))
                                    {
                                        if (!TextUtils.isEmpty(_defaultDeviceClass))
                                        {
                                            _currentDevice.DeviceClass = _defaultDeviceClass;
                                            _currentDevice.DeviceAssembly = _defaultDeviceAssembly;
                                        }
                                        else if (BAppConfig.DEBUG)
                                        {
                                            Log.e(Context.LOG_TAG, TAG + "loadAndParse "
                                    + "no device class for this item getDeviceModel " + _currentDevice.DeviceModel
                                                    + " getDeviceManufacturer " + _currentDevice.DeviceManufacturer);
                                        }
                                    }
                                }
                                break;
                            case System.Xml.XmlNodeType.EndElement: /* End Tag */
                                // A device is added when its end tag is read. The reader raises no
                                // EndElement for a self-closing <device/>, so only entries with an
                                // explicit </device> are listed.
                                if (String.Compare(reader.Name, "device") == 0)
                                {
                                    _devicesList.Add(_currentDevice);
                                    _currentDevice = null;
                                }
                                break;
                            case System.Xml.XmlNodeType.Attribute: /* Attribute */
                                break;
                            case System.Xml.XmlNodeType.Text: /* Text */
                                break;
                            case System.Xml.XmlNodeType.Document: /* Document */
                                break;
                        }
                    }
                }
                catch (System.Xml.XmlException e)
                {
                    Log.e(Context.LOG_TAG_SRV, TAG + e.Message);
                }
            }
        }

        /// <summary>
        /// Loads the default device list again on every call and returns the first entry that
        /// matches the running device, or null. The argument is cast to Context, so an object of
        /// another type throws InvalidCastException.
        /// </summary>
        public static Device getDeviceAuthorized(Object a_Context)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized ");
            }

            bool equals = false;
            String model, manufacturer;
            DeviceListParserConfig devices = new DeviceListParserConfig();
            devices.loadAndParse((Context)a_Context);


            int deviceListSize = devices.DevicesList.Count;
            if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized " + "device list size " + deviceListSize);
            }
            if (deviceListSize > 0)
            {
                String name = WindowsPhoneDevice.DeviceModel;
                String brand = WindowsPhoneDevice.DeviceManufacturer;

                if (BAppConfig.DEBUG)
                {
                    Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                            + " current device model name : " + name + " manufacturer " + brand);
                }

                // Matching goes ahead unless both platform values are empty. With only the brand
                // empty, for example, an entry still matches when its manufacturer is empty or
                // "*".
                if (!TextUtils.isEmpty(name) || !TextUtils.isEmpty(brand))
                {
                    for (int i = 0; i < deviceListSize; i++)
                    {
                        Device currentDevice = (Device)devices.DevicesList[i];
                        // Reset for each entry, so a model match from one entry never carries into
                        // the next.
                        equals = false;
                        if (currentDevice != null)
                        {
                            model = currentDevice.DeviceModel;
                            manufacturer = currentDevice.DeviceManufacturer;
                            if (BAppConfig.DEBUG)
                            {
                                Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                                        + " device model name : " + model + " manufacturer " + manufacturer);
                            }

                            // Model test: an empty or "*" model matches anything. Otherwise
                            // String.Compare must find the two names equal, and that comparison is
                            // case-sensitive and culture-aware.
                            if (TextUtils.isEmpty(model) || model.Equals("*"))
                            {
                                equals = true;
                            }
                            else if (String.Compare(name, model) == 0)
                            {
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                                           + " device found : ");
                                }
                                equals = true;
                            }

                            // The manufacturer test follows the same rules and is combined with
                            // the model test, so both must pass. Example: running model M1 by
                            // maker B matches {model "*", manufacturer "B"} and {model "M1",
                            // manufacturer ""}, but not {model "M1", manufacturer "C"}, for which
                            // the loop moves on.
                            if (TextUtils.isEmpty(manufacturer) || manufacturer.Equals("*"))
                            {
                                if (equals)
                                {
                                    if (BAppConfig.DEBUG)
                                    {
                                        Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                                               + " device found : ");
                                    }
                                    // The first entry that passes wins, so a broad wildcard entry
                                    // placed early hides more specific entries after it.
                                    return currentDevice;
                                }
                                else
                                {
                                    if (BAppConfig.DEBUG)
                                    {
                                        Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                                               + " device not found");
                                    }
                                }
                            }
                            else if (equals && String.Compare(brand, manufacturer) == 0)
                            {
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized "
                                           + " device found : ");
                                }

                                return currentDevice;
                            }
                        }
                    }
                }
                else if (BAppConfig.DEBUG)
                {
                    Log.e(Context.LOG_TAG, TAG + "getDeviceAuthorized " + " AndroidDeviceFactory.createDevice FAILED");
                }
            }
            else if (BAppConfig.DEBUG)
            {
                Log.d(Context.LOG_TAG, TAG + "getDeviceAuthorized " + "no device defined ");
            }
            // Reached when the list is empty, when both platform values are empty, or when no
            // entry passes both tests.
            return null;
        }
    }
}
