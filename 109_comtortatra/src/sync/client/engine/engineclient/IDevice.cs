using com.tortatra.basis;
using com.tortatra.http;
using com.tortatra.sync.client.engine.encoder;
using com.tortatra.sync.client.engine.encoder.pim;
using com.tortatra.sync.client.engine.pim.api;

namespace com.tortatra.sync.client.engine.engineclient
{
	/**
	 *<p><b><font face="Verdana" color="#7F9FCF">
	 *<u> IDevice </u></font></b></p> <p>
	 * 
	 * Interface used by all devices.<br/>
	 * Each device has its own specificity.<br/>
	 * For <b>OOP</b> principe these specificities have been gathered into a new <b>package</b> in the common package.</p>
	 */
	public interface IDevice
	{
		// ****************** DEVICE CAPABILITY ****************** \\

		bool Emulator { get; }

		/// <summary>
		/// Capability flags for date handling on this device. When the device handles only one time
		/// zone, values in the other form must be converted before they are stored.
		/// </summary>
		bool supportsOnlyLocalTime();

		bool supportsOnlyGmtTime();

		bool forceGmtForBirthday();

		string FullModelName { get; }

		string DeviceKey { get; }

		string Manufacturer { get; }

		string SoftwareManufacturer { get; }

		string SoftwareVersion { get; }

		string OEM { get; }

		string HardwareVersion { get; }

		string FirmwareVersion { get; }

		/// <summary>
		/// The platform as an int code whose values are set by the implementation.
		/// </summary>
		int Platform { get; }

		string Model { get; }

		TDeviceInfo SystemInfo { get; }

		string DeviceId { get; }

		/// <summary>
		/// Fills a_Fields with the fields this device supports for the given PIM list and database
		/// id.
		/// </summary>
		void getFields(PIMList a_PimList, BFields a_Fields, int a_DbId);

		/// <summary>
		/// Must be called before the identity properties are read, because they may depend on the
		/// context and product name given here.
		/// </summary>
		void init(Context a_Context, string a_ProductName);

		/// <summary>
		/// Returns the URL with parameters for this device added; the original string is not
		/// changed, since strings are immutable.
		/// </summary>
		string addUrlParameters(string a_Url, ITransportParams a_HttpParams);

		bool oldEncoding();

		bool forceContactAsVisible();

		string filterContactNote(string a_note);

		string PlateformName { get; }

		/// <summary>
		/// How long to wait before syncing after a SAN, in units set by the implementation.
		/// </summary>
		long SyncDelayAfterSan { get; }
	}
}
