using System.Threading;
using com.tortatra.app; //BAppConfig
using com.tortatra.basis; //Context, Log
using com.tortatra.service.devices; //Device, IWindowsPhoneDevice
using com.tortatra.sync.client.devices.windowsphone;
using com.tortatra.sync.client.engine.engineclient; //IDevice
using com.tortatra.utils; //ClassInstanciation

namespace com.tortatra.sync.client.devices
{
	/// <summary>
	/// Builds and caches the single IDevice used by the engine, either a configured class or
	/// WindowsPhoneDevice.
	/// </summary>
	public class DeviceFactory
	{

		/// <summary>
		/// TAG for logging </summary>
		private const string TAG = "DeviceFactory - ";

		/// <summary>
		/// The instance of IDevice we want </summary>
		private static IDevice _device = null;

		/// <summary>
		/// SyncEngine context </summary>
		private static Context _context = null;

		/// <summary>
		/// The product name with version </summary>
		private static string _productName = null;

		/// <summary>
		/// Return the instance of <seealso cref="IDevice"/> to use. 
		/// Warning, the product name and Sync Engine context have been cleared. </summary>
		/// <returns> The device instance to use </returns>
		public static IDevice Instance
		{
			get
			{
				// Lazy creation; setContext must be called before the first read so init receives
				// the context and product name.
				if (_device == null)
				{
					if (BAppConfig.DEBUG)
					{
						Log.d("PHONEBACKUP_SRV", TAG + "getInstance createInstance");
					}
					_device = createInstance();
					// Cleared after creation because they are only needed for init; a later
					// setContext has no effect on the cached device.
					_context = null;
					_productName = null;
				}
				return _device;
			}
		}

		/// <summary>
		/// Initialize some parameters </summary>
		/// <param name="a_Context"> The SyncEngine context
		/// @since SyncEngine 4.1. Before change the "Object" type to your platform context type. </param>
		/// <param name="a_ProductName"> The name and version of our software </param>
		/// <seealso cref=    "Context" />
		public static void setContext(object a_Context, string a_ProductName)
		{
			_context = (Context)a_Context;
			_productName = a_ProductName;
		}

		/// <summary>
		/// A null entry from the device list leaves both names empty, which selects the default
		/// WindowsPhoneDevice.
		/// </summary>
		private static IDevice createInstance()
		{
			Device device = DeviceListParserConfig.getDeviceAuthorized(_context);

			string deviceClass = "";
			string deviceAssembly = "";
			if (device != null)
			{
				deviceClass = device.DeviceClass;
				deviceAssembly = device.DeviceAssembly;
			}

			return createInstance(deviceClass, deviceAssembly);
		}



		private static IDevice createInstance(string a_ClassName, string a_AssemblyName)
		{
			// Guards against replacing a device that already exists.
			if (DeviceFactory._device == null)
			{
				try
				{
					if (TextUtils.isEmpty(a_ClassName) == false)
					{
						// The device class override the defaut device
						if (BAppConfig.DEBUG)
						{
							Log.d("PHONEBACKUP_SRV", TAG + "createInstance using class: " + a_ClassName);
						}
						DeviceFactory._device = (IDevice)ClassInstanciation.instanciateClass(a_ClassName, a_AssemblyName, SynchronizationContext.Current);
						DeviceFactory._device.init(_context, _productName);
					}
					else
					{
						DeviceFactory._device = new WindowsPhoneDevice();
						DeviceFactory._device.init(_context, _productName);
					}
				}
				catch (System.UnauthorizedAccessException e)
				{
					Log.e("PHONEBACKUP_SRV", TAG + "IllegalAccessException : " + e.ToString());
					DeviceFactory._device = null;
				}
				catch (System.Exception e)
				{
					Log.e("PHONEBACKUP_SRV", TAG + "InstantiationException : " + e.ToString());
					DeviceFactory._device = null;
				}
			}

			return DeviceFactory._device;
		}
	}
}
