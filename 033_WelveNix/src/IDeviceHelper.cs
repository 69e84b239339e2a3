/*
 * Declares the two operations callers use: building the connection toast and building the app tile
 * XML.
 */
namespace WelveNix
{

	/// <summary>
	/// Interface for WindowsRuntimeComponent.
	/// </summary>	
	public interface IDeviceHelper 
	{
		global::Windows.Data.Xml.Dom.XmlDocument ToastXml(string type, string name, string btaddress);
		string GetAppTileTemplate(int connectedCount, string devName);
	}
}
