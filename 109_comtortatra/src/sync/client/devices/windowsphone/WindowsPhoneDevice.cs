/*
 * Describes the running Windows Phone to the sync engine through IDevice. init must run first: it
 * reads the manufacturer, model, hardware version and OS major version, normalizes them, and
 * builds the device key and platform name returned by FullModelName, DeviceKey, PlateformName and,
 * on the emulator, DeviceId. Most capability queries return fixed values and the media path
 * getters return null, so behavior changes only when a subclass overrides the virtual members.
 * getFields registers how contact field ids map to vCard property names for one database id.
 */
using System;
using System.Text;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using com.tortatra.app; //BAppConfig
using com.tortatra.basis; //Context, Log
using com.tortatra.http; //ITransportParams
using com.tortatra.service.devices; //IWindowsPhoneDevice
using com.tortatra.sync.client.engine.encoder.pim; //BFields
using com.tortatra.sync.client.engine.engineclient; //IDevice_Fields, TDeviceInfo
using com.tortatra.sync.client.engine.pim.api; //PIMList
using com.tortatra.utils; // BSyncDBLogger
using Environment = Microsoft.Devices.Environment;

namespace com.tortatra.sync.client.devices.windowsphone
{
	public class WindowsPhoneDevice : IWindowsPhoneDevice, IDevice
	{

		private const string TAG = "WindowsPhoneDevice - ";
		/// <summary>
		/// The fixed value that MaxFileSizeForResizing returns; subclasses can override the
		/// property but not this constant.
		/// </summary>
		private const int MAX_FILE_SIZE_FOR_RESIZING = 20000;

		/// <summary>
		/// The order here is the component order getFields passes to setComponents for field 106.
		/// </summary>
		private static readonly string[] NAME_COMPONENTS = new[]{"LASTNAME","FIRSTNAME","MIDDLENAME","PREFIX","SUFFIX"};
		/// <summary>
		/// The component order getFields passes to setComponents for field 100.
		/// </summary>
		private static readonly string[] ADDRESS_COMPONENTS = new[]{"POBOX","EXTENDED","STREET","CITY","STATE","POSTAL","COUNTRY"};
		private static readonly string[] X_ADDRESS_COMPONENTS = new[]{"POBOX","LABEL","STREET","TOWN","STATE","COUNTRY","ZIPCODE"};
		/// <summary>
		/// The single component getFields gives field 109.
		/// </summary>
		private static readonly string[] ORG_COMPONENTS = new[]{"NAME"};

		private Context mContext;
		private string _deviceKey;
		private string _plateformName;

		protected internal string _photoPathOnPhone;
		protected internal string _videoPathOnPhone;
		protected internal string _audioPathOnPhone;
		protected internal string _photoPathOnMemoryCard;
		protected internal string _videoPathOnMemoryCard;
		protected internal string _audioPathOnMemoryCard;

		/// <summary>
		/// In this class only setIconSize assigns any of these fields; the screen and adv sizes and
		/// the three flags stay at 0 or false unless a subclass sets them.
		/// </summary>
		protected internal int _screenWidth = 0;
		protected internal int _screenHeight = 0;
		protected internal int _iconWidth;
		protected internal int _iconHeight;
		protected internal int _advWidth;
		protected internal int _advHeight;

		protected internal bool _playerSupportJpeg;
		protected internal bool _transparentPixels;
		protected internal bool _supportSprite;

		protected internal TDeviceInfo _deviceInfo;

		public virtual bool Emulator
		{
			get
			{
				// DeviceId relies on this to choose between the device key and the hardware id.
				return Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator;
			}
		}

		public virtual string FullModelName
		{
			get
			{
				// Holds the key built by init and is null before init runs.
				return _deviceKey;
			}
		}

		public virtual string Manufacturer
		{
			get
			{
				return "Tortatra";
			}
		}

		public virtual string Model
		{
			get
			{
				return DeviceStatus.DeviceName;
			}
		}

		public virtual string OEM
		{
			get
			{
				return DeviceStatus.DeviceManufacturer;
			}
		}

		public virtual string FirmwareVersion
		{
			get
			{
				return System.Environment.OSVersion.ToString();
			}
		}

		public virtual string SoftwareVersion
		{
			get
			{
                // Loads and parses the manifest on every read, and throws if the App element or
                // its Version attribute is absent.
                return XDocument.Load("WMAppManifest.xml").Root.Element("App").Attribute("Version").Value;
			}
		}

		public virtual string HardwareVersion
		{
			get
			{
				return "";
			}
		}

		private string _deviceUniqueID;
		public virtual string DeviceId
		{
			get
			{
				// A null or empty value means not yet computed. If the lookup below fails the
				// value stays null, and on the emulator before init it becomes empty, so in both
				// cases the next read tries again.
				if (_deviceUniqueID == null || _deviceUniqueID.Length == 0)
				{
					if (this.Emulator)
					{
						// The unique id is unknown on the emulator
						StringBuilder tempStrBuf = new StringBuilder();
						// Appending a null device key adds nothing, so before init this yields an
						// empty id; after init every emulator with the same manufacturer, model
						// and product name gets the same id.
						tempStrBuf.Append(FullModelName);
						_deviceUniqueID = tempStrBuf.ToString();
					}
					else
					{
						object deviceUniqueId;
						byte[] deviceUniqueIdBytes = null;
						if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out deviceUniqueId))
						{
							deviceUniqueIdBytes = (byte[])deviceUniqueId;
							// The raw bytes are Base64 encoded, so a 20-byte value gives a
							// 28-character string; the cast throws if the stored value is not a
							// byte array.
							_deviceUniqueID = System.Convert.ToBase64String(deviceUniqueIdBytes);
						}
					}
				}
				if (BAppConfig.DEBUG)
				{
					BSyncDBLogger.debug("getDeviceId _deviceId " + _deviceUniqueID);
				}
				return _deviceUniqueID;
			}
		}

		public virtual string SoftwareManufacturer
		{
			get
			{
				return "Tortatra";
			}
		}

		public virtual string PhotoPathOnPhone
		{
			get
			{
				return null;
			}
		}

		public virtual string VideoPathOnPhone
		{
			get
			{
				return null;
			}
		}

		public virtual string AudioPathOnPhone
		{
			get
			{
				return null;
			}
		}

		public virtual string PhotoPathOnMemoryCard
		{
			get
			{
				return null;
			}
		}

		public virtual string VideoPathOnMemoryCard
		{
			get
			{
				return null;
			}
		}

		public virtual string AudioPathOnMemoryCard
		{
			get
			{
				return null;
			}
		}

		public virtual string RestorePhotoPathOnPhone
		{
			get
			{
				return null;
			}
		}

		public virtual string RestoreVideoPathOnPhone
		{
			get
			{
				return null;
			}
		}

		public virtual string RestorePhotoPathOnMemoryCard
		{
			get
			{
				return null;
			}
		}

		public virtual string RestoreVideoPathOnMemoryCard
		{
			get
			{
				return null;
			}
		}

		protected internal virtual string MemoryCardSystemProperty
		{
			get
			{
				return null;
			}
		}

		public virtual string[] PhotoFileExtensions
		{
			get
			{
				return new[]{"jpg","jpeg","gif","png"};
			}
		}

		public virtual string[] VideoFileExtensions
		{
			get
			{
				return new[]{"3gp"};
			}
		}

		public virtual string[] AudioFileExtensions
		{
			get
			{
				return new[]{"mp3","mid","midi"};
			}
		}

		public virtual string DeviceKey
		{
			get
			{
				return _deviceKey;
			}
		}

		public static string DeviceManufacturer
		{
			get
			{
				return DeviceStatus.DeviceManufacturer;
			}
		}

		public static string DeviceModel
		{
			get
			{
				return DeviceStatus.DeviceName;
			}
		}

		public virtual bool ApplicationCompliant
		{
			get
			{
				// Both checks return false in this class, so this is false unless a subclass
				// overrides either one.
				return supportsPimApi() && supportsWmaApi();
			}
		}

		public virtual int DefaultEventDatabaseType
		{
			get
			{
				return 0;
			}
		}

		public virtual int DefaultFileDatabaseType
		{
			get
			{
				return 0;
			}
		}

		public virtual int DefaultContactDatabaseType
		{
			get
			{
				return 0;
			}
		}

		public virtual int DefaultTaskDatabaseType
		{
			get
			{
				return 0;
			}
		}

		public virtual int SupportedDatabases
		{
			get
			{
				return 0;
			}
		}

		public virtual int ScreenWidth
		{
			get
			{
				return _screenWidth;
			}
		}

		public virtual int ScreenHeight
		{
			get
			{
				return _screenHeight;
			}
		}

		public virtual int IconWidth
		{
			get
			{
				return _iconWidth;
			}
		}

		public virtual int IconHeight
		{
			get
			{
				return _iconHeight;
			}
		}

		public virtual int AdvWidth
		{
			get
			{
				return _advWidth;
			}
		}

		public virtual int AdvHeight
		{
			get
			{
				return _advHeight;
			}
		}

		public virtual int MaxFileSizeForResizing
		{
			get
			{
				return MAX_FILE_SIZE_FOR_RESIZING;
			}
		}

		public virtual bool PlayerSupportJpeg
		{
			get
			{
				return _playerSupportJpeg;
			}
		}

		public virtual string PlateformName
		{
			get
			{
				return _plateformName;
			}
		}

		public virtual int FeaturePack
		{
			get
			{
				return -1;
			}
		}

		public virtual bool Roaming
		{
			get
			{
				return false;
			}
		}

		public virtual TDeviceInfo SystemInfo
		{
			get
			{
				return _deviceInfo;
			}
		}

		public virtual int Platform
		{
			get
			{
				return com.tortatra.sync.client.engine.engineclient.IDevice_Fields.PLATFORM_WINDOWS;
			}
		}

		public virtual long SyncDelayAfterSan
		{
			get
			{
				return 0;
			}
		}

		public virtual void init(Context a_Context, string a_ProductName)
		{
			mContext = a_Context;

			// Each call creates a new info object, so calling init again replaces all values
			// derived earlier.
			_deviceInfo = new TDeviceInfo();
			// filter returns null for a null input, which the checks below replace with "unknown".
			_deviceInfo.MANUFACTURER = filter(DeviceStatus.DeviceManufacturer);
			_deviceInfo.MODEL = filter(DeviceStatus.DeviceName);
			_deviceInfo.PRODUCT = filter(DeviceStatus.DeviceHardwareVersion);

			OperatingSystem osVersion = System.Environment.OSVersion;
			// Only the major number is kept; an OS version 8.0.10211 gives "8".
			_deviceInfo.VERSION_RELEASE = System.Convert.ToString(osVersion.Version.Major);

			if (_deviceInfo.MANUFACTURER == null)
			{
				_deviceInfo.MANUFACTURER = "unknown";
			}

			if (_deviceInfo.MODEL == null)
			{
				_deviceInfo.MODEL = "unknown";
			}

			// Manufacturer "ACME Inc." filters to "acme_inc_" and model "X 1" to "x_1"; with
			// product "App 2.0" the key is "acme_inc_.x_1.App 2.0". The product name is not
			// filtered and keeps its case, and a null product name yields a key ending in a dot.
			_deviceKey = _deviceInfo.MANUFACTURER.ToLower() + "." + _deviceInfo.MODEL.ToLower() + "." + a_ProductName;

			if (BAppConfig.DEBUG)
			{
				Log.d("PHONEBACKUP_SRV", TAG + "DeviceKey = " + _deviceKey);
			}

			// Version release "8" gives "WP_V8".
			StringBuilder platform = (new StringBuilder("WP_V")).Append(_deviceInfo.VERSION_RELEASE.Replace(".", ""));
			_plateformName = platform.ToString();

			if (BAppConfig.DEBUG)
			{
				Log.d("PHONEBACKUP_SRV", TAG + "PlatformName = " + _plateformName);
			}
		}


		private string filter(string a_Value)
		{
			if (a_Value == null)
			{
				return null;
			}
			// Dots, spaces and hyphens each become underscores before lowercasing, so "Model-A
			// 1.0" becomes "model_a_1_0".
			string result = a_Value.Replace('.', '_');
			result = result.Replace(' ', '_');
			result = result.Replace('-', '_');

			return result.ToLower();
		}

		public virtual bool supportContactsOnSim()
		{
			return false;
		}

		public virtual bool supportsPimApi()
		{
			return false;
		}

		public virtual bool supportsWmaApi()
		{
			return false;
		}

		public virtual bool supportsMultipleEventDatabase()
		{
			return false;
		}

		public virtual string getEventDatabaseName(int a_EventDatabaseType, string[] a_PimListNames)
		{
			// The type is ignored and the first name returned; a null or empty array throws here,
			// whereas getDefaultEventDatabaseName returns an empty string for both.
			return a_PimListNames[0];
		}

		public virtual string getDefaultEventDatabaseName(string[] a_PimListNames)
		{
			if (a_PimListNames != null && a_PimListNames.Length > 0)
			{
				return a_PimListNames[0];
			}
			return "";
		}

		public virtual string[] getSupportedEventDatabases(string[] a_PimListNames)
		{
			return a_PimListNames;
		}

		public virtual int getEventDatabaseTypeByName(string a_EventDatabaseName, string[] a_PimListNames)
		{
			return 0;
		}

		public virtual bool supportsApplicationLaunchOnPhoneStartup()
		{
			return false;
		}

		protected internal virtual string checkAndReturnValidPath(string a_FilePath)
		{
			return null;
		}

		public virtual int[] getFieldsNotUpdatable(int a_DatabaseType)
		{
			return null;
		}

		public virtual bool checkHaveOneItemBeforeUpdate(int a_DatabaseType)
		{
			return false;
		}

		/**
		 * To get the Athorization to acces secure pm, logs -> Values are :
		 * 1 : ALLOW
		 * 0 : PROMPT
		 * -1 : DENY
		 */
		public virtual bool isAuthorizedPermission(int a_CheckPermissionValue)
		{
			// Only 1 counts as authorized; 0, -1 and any other value give false.
			return a_CheckPermissionValue == 1;
		}


		/// <seealso cref= com.tortatra.sync.client.engine.engineclient.IDevice#supportsOnlyLocalTime() </seealso>
		public virtual bool supportsOnlyLocalTime()
		{
			return false;
		}

		/// <seealso cref= com.tortatra.sync.client.engine.engineclient.IDevice#supportsOnlyGmtTime() </seealso>
		public virtual bool supportsOnlyGmtTime()
		{
			return false;
		}

		/// <seealso cref= com.tortatra.sync.client.engine.engineclient.IDevice#forceGmtForBirthday() </seealso>
		public virtual bool forceGmtForBirthday()
		{
			return false;
		}

		public virtual void setIconSize(int a_Width, int a_Height)
		{
			_iconWidth = a_Width;
			_iconHeight = a_Height;
		}

		public virtual bool supportTransparentPixels()
		{
			return _transparentPixels;
		}

		public virtual bool supportSprite()
		{
			return _supportSprite;
		}

		public virtual bool supportMinimize()
		{
			return false;
		}

		public virtual bool supportsRoamingProperty()
		{
			return false;
		}

		public virtual bool supportsSnapshot()
		{
			return false;
		}

		public virtual bool supportsCamera()
		{
			return false;
		}

		public virtual bool supportsVideoPreview()
		{
			return false;
		}

		/// <seealso cref= com.tortatra.sync.client.engine.engineclient.IDevice#useMediaLocator() </seealso>
		public virtual bool useMediaLocator()
		{
			return true;
		}

		/// <summary>
		/// @since SyncEngine 4.0
		/// </summary>
		public virtual void getFields(PIMList aPimList, BFields aFields, int aDbId)
		{
			// Only database id 5 receives fields; for any other id aFields is left unchanged.
			if (aDbId == 5)
			{
				// When the list exists and lacks field 106, field 105 alone carries "N". When the
				// list supports 106, or when no list is given, 106 becomes the structured "N" and
				// 105 the formatted "FN".
				if (aPimList != null && !aPimList.isSupportedField(106))
				{
					aFields.addField(105, "N");
				}
				else
				{
					aFields.addField(106, "N");
					aFields.setComponents(106, NAME_COMPONENTS);
					aFields.addField(105, "FN");
				}

				aFields.addField(107, "X-NICKNAME");
				aFields.addField(101, "BDAY");

				aFields.addField(119, "X-ANNIVERSARY");

				aFields.addField(116, "TITLE");

				aFields.addField(109, "ORG");
				aFields.setComponents(109, ORG_COMPONENTS);

				aFields.addField(100, "ADR");
				aFields.setComponents(100, ADDRESS_COMPONENTS);
				// The same values 8, 512 and 32 are paired with HOME, WORK and X-OTHER here and
				// for EMAIL below.
				aFields.addAttributes(100, 8, "HOME");
				aFields.addAttributes(100, 512, "WORK");
				aFields.addAttributes(100, 32, "X-OTHER");

				aFields.addField(115, "TEL");
				aFields.addAttributes(115, 8, "HOME,VOICE");
				// 12 is 8 plus 4 and 516 is 512 plus 4, the pair labelled FAX; 4608 is 4096 plus
				// 512, labelled WORK,X-MAIN.
				aFields.addAttributes(115, 12, "HOME,FAX");
				aFields.addAttributes(115, 512, "WORK,VOICE");
				aFields.addAttributes(115, 516, "WORK,FAX");
				aFields.addAttributes(115, 4608, "WORK,X-MAIN");
				aFields.addAttributes(115, 16, "CELL");
				aFields.addAttributes(115, 64, "PAGER");

				aFields.addField(103, "EMAIL");
				aFields.addAttributes(103, 8, "HOME");
				aFields.addAttributes(103, 512, "WORK");
				aFields.addAttributes(103, 32, "X-OTHER");

				aFields.addField(118, "URL");
				aFields.addField(108, "NOTE");

				aFields.addField(120, "X-KIDS");

				aFields.addField(102, "CLASS");

				aFields.addField(110, "PHOTO");
				// PHOTO is declared with the single attribute value 1, labelled JPEG.
				aFields.addAttributes(110, 1, "JPEG");

				aFields.addField(114, "REV");
			}

		}

		public virtual string addUrlParameters(string aUrl, ITransportParams a_HttpParams)
		{
			// The URL is returned unchanged and the transport parameters are ignored.
			return aUrl;
		}

		public virtual bool oldEncoding()
		{
			return false;
		}

		public virtual bool forceContactAsVisible()
		{
			return false;
		}

		public virtual string filterContactNote(string a_note)
		{
			// The note is passed through without any filtering.
			return a_note;
		}

		public virtual bool reverseFormattedName()
		{
			return false;
		}


	}

}
