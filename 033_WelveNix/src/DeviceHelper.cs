/*
 * Builds notification payloads for accessory devices in the WPNotification tile schema: a toast
 * XML document announcing a connection, an iconic tile XML string for one device described by a
 * string property dictionary, and a flip tile XML string for the app itself. For a device tile,
 * SetTileProperties parses the dictionary into the tileproperties field, filling defaults for
 * missing or unparseable values and deriving a navigation URL. The image, title and color helpers
 * then read a copy of that struct. Tiles start from fixed XML templates whose elements are
 * overwritten through SetTileItemValue and SetTileItemProperty, then saved and given a bare XML
 * declaration. Localized text comes through an IStringResources, and Factory and DeviceHelper are
 * public entry points that construct a TileDeviceHelper and expose only the IDeviceHelper members.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Windows.ApplicationModel.Resources.Core;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Windows.Foundation.Metadata;
using Windows.Storage;
using System.Collections.Generic;

namespace WelveNix
{
	/// <summary>
	/// Internal factory behind Factory; each call builds a new TileDeviceHelper wired to
	/// StringResourceLoader, so helper state is not shared between callers.
	/// </summary>
	internal sealed class DeviceHelperFactoryImpl
	{   
		public IDeviceHelper GetDeviceHelper()
		{			
			return new TileDeviceHelper(new StringResourceLoader()); 
		}		
	}

	/// <summary>
	/// Public entry point whose helpers always read text from the app resource file; it creates a
	/// fresh DeviceHelperFactoryImpl, and thus a fresh helper, on every call.
	/// </summary>
	public sealed class Factory
	{
		public IDeviceHelper GetDeviceHelper()
		{
			return new DeviceHelperFactoryImpl().GetDeviceHelper();
		}
	}

    /// <summary>
    /// The numeric values match the integers read from the "ProductColor" property, which
    /// SetTileProperties casts straight to this enum.
    /// </summary>
    enum DeviceColor
    {
        DEVICE_COLOR_WHITE = 0,
        DEVICE_COLOR_RED = 1,
        DEVICE_COLOR_GREEN = 2,
        DEVICE_COLOR_BLUE = 3
    }

    /// <summary>
    /// Per-device state parsed from the property dictionary by SetTileProperties; integers default
    /// to 0 and most strings to empty when a key is missing or blank.
    /// </summary>
    struct TileProps
    {
        public int BatteryLevel;
        public int TalkTime;
        public int PlayBackTime;
        public string DeviceType;
        public string BtAddress;
        /// <summary>
        /// True only when the "IsProtocolConnected" property equals 1; it decides the non-generic
        /// icons and whether the battery count is shown.
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Read from the "IsConnected" key, unlike the field above; it drives the generic icons and
        /// the IsMyrsky icons.
        /// </summary>
        public bool IsDeviceConnected; // Is Device connected at all to the phone
        public string DeviceName;
        /// <summary>
        /// Used as the tile Id; it stays null when SetTileUrl matches no device type and no Guid is
        /// present.
        /// </summary>
        public string TileUrl;
        /// <summary>
        /// Any non-zero value counts as charging in the image helpers and suppresses the battery
        /// count.
        /// </summary>
        public int IsCharging;
        public DeviceColor ProductColor;
        public string Guid;
        public string Nickname;
        public string Type;
    }

    /// <summary>
    /// Keeps the last parsed device in tileproperties, so that field must be filled before the
    /// image and title helpers run; GetDeviceTileTemplate does this itself.
    /// </summary>
    internal sealed class TileDeviceHelper : IDeviceHelper
    {	
		public TileDeviceHelper(IStringResources stringResource)
		{
			this.stringResource = stringResource;
		}
       	
        /// <summary>
        /// Generates toast xml.
        /// </summary>
        /// <param name="type">Device type</param>
        /// <param name="name">Device name</param>
        /// <param name="btaddress">Device BtAddress</param>
        public XmlDocument ToastXml(string type, string name, string btaddress)
        {
            // The localized text is formatted with the device name; a missing resource gives empty
            // toast text.
            string toastMessage = GetToastMessage(name);

            // The ToastText01 template has a single text element, which receives the message.
            XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText01);

            XmlNodeList toastTextElements = toastXml.GetElementsByTagName("text");
            toastTextElements[0].AppendChild(toastXml.CreateTextNode(toastMessage));

            // The launch attribute packs a percent-encoded URI, with %3A%2F%2F for "://" and %3F
            // for "?", and colons in btaddress become %3A; type "t" with address "1:2" ends in
            // "%2F%2Ft%3F1%3A2". A null btaddress throws here.
            IXmlNode toastNode = toastXml.GetElementsByTagName("toast")[0];
            ((XmlElement)toastNode).SetAttribute("launch", "/Protocol?encodedLaunchUri=nokia-accessories-first-connect%3A%2F%2F" + type + "%3F" + btaddress.Replace(":", "%3A"));

            return toastXml;
        }

        /// <summary>
        /// Generates tile xml.
        /// </summary>
        public string GetDeviceTileTemplate(string btaddress, IDictionary<string, string> properties)
        {
            // Rebuilds the tileproperties field and its TileUrl, then copies the struct into a
            // local so every helper below reads one snapshot.
            SetTileProperties(btaddress, properties);
            TileProps tileProps = this.tileproperties;
            
            // The brace markers are never passed to string.Format; they are only initial text that
            // the Set calls below overwrite, and an element that is not set keeps its marker.
            string tileTempl = string.Empty +
            "<?xml version=\"1.0\"?>" +
            "<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">" +
            "    <wp:Tile Id=\"{0}\" Template=\"IconicTile\">" +
            "      <wp:SmallIconImage >{1}</wp:SmallIconImage >" +
            "      <wp:IconImage >{2}</wp:IconImage >" +
            "      <wp:Title>{7}</wp:Title>" +
            "      <wp:Count>0</wp:Count>" +
            "      <wp:BackgroundColor >{8}</wp:BackgroundColor>" +
            "    </wp:Tile>" +
            "</wp:Notification>";            
            
            // The wp prefix maps to the WPNotification namespace, which is why the setters look
            // elements up as "{WPNotification}" plus the local name.
            XDocument doc = XDocument.Parse(tileTempl);    
            
            // A null TileUrl makes SetTileItemProperty return early, leaving the template's Id
            // value.
            SetTileItemProperty(ref doc, "Tile", "Id", tileProps.TileUrl);

            SetTileItemValue(ref doc, "SmallIconImage", GetSmallBackgroundImage(tileProps), null);
            SetTileItemValue(ref doc, "IconImage", GetBackgroundImage(tileProps), null);
            SetTileItemValue(ref doc, "Title", GetTileTitle(tileProps), null);
            SetTileItemValue(ref doc, "BackgroundColor", MapProductColor(tileProps), null);
            
            // For example, BatteryLevel 80 with ChargingStatus 0 on a protocol-connected device
            // gives Count 80; while charging or disconnected the template's 0 remains.
            if (tileProps.IsConnected && tileProps.IsCharging == 0)
            {
                SetTileItemValue(ref doc, "Count", tileProps.BatteryLevel.ToString(), null);
            }

            // StringWriter would report UTF-16; this subclass makes the saved declaration read
            // encoding="utf-8", which the Replace below strips so the output starts with the same
            // bare declaration as the template.
            Utf8StringWriter outstr = new Utf8StringWriter();
            doc.Save(outstr);
            string muotoiltu_xml = outstr.ToString();
            muotoiltu_xml = muotoiltu_xml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<?xml version=\"1.0\"?>");
            
            return muotoiltu_xml;

        }       

        /// <summary>
        /// Return AppTileTemplate
        /// </summary>
        public string GetAppTileTemplate(int connectedCount, string devName)
        {
            // Same approach as the device tile, but a flip tile with front and back faces, whose
            // brace markers are all overwritten below.
            string tileTempl = string.Empty +            
            "<?xml version=\"1.0\"?>" +
            "<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">" +
            "    <wp:Tile Id=\"{0}\" Template=\"FlipTile\">" +
            "      <wp:SmallBackgroundImage>{1}</wp:SmallBackgroundImage>" +
            "      <wp:BackgroundImage>{2}</wp:BackgroundImage>" +
            "      <wp:WideBackgroundImage>{2}</wp:WideBackgroundImage>" +
            "      <wp:Title>{7}</wp:Title>" +
            "      <wp:BackTitle>{7}</wp:BackTitle>" +
            "      <wp:BackContent>{3}</wp:BackContent>" +
            "      <wp:WideBackContent>{3}</wp:WideBackContent>" +
            "    </wp:Tile>" +
            "</wp:Notification>";

            string backContent = GetBackContent(connectedCount, devName);
            // Back content is empty only when connectedCount is 0 or less.
            bool hasContent = (backContent.Length > 0) ? true : false;

            XDocument doc = XDocument.Parse(tileTempl);

            SetTileItemProperty(ref doc, "Tile", "Id", "/Pages/MainPage.xaml");
            SetTileItemValue(ref doc, "SmallBackgroundImage", "/Images/Tiles/Accessories2_icon_159.png", null);
            SetTileItemValue(ref doc, "BackgroundImage", "/Images/Tiles/Accessories2_icon_336.png", null);
            SetTileItemValue(ref doc, "WideBackgroundImage", "/Images/Tiles/Accessories2_icon_691_336.png", null);
            SetTileItemValue(ref doc, "Title", stringResource.Text("NLNokiaDeviceHubTileText"), null);
            // With no back content the back elements get Action="Clear"; passing null instead
            // removes the Action attribute, because SetAttributeValue deletes an attribute when
            // given null.
            SetTileItemValue(ref doc, "BackTitle", stringResource.Text("NLNokiaDeviceHubTileText"), hasContent ? null : "Clear"); 
            SetTileItemValue(ref doc, "BackContent", backContent, hasContent ? null : "Clear");
            SetTileItemValue(ref doc, "WideBackContent", backContent, hasContent ? null : "Clear");

            Utf8StringWriter outstr = new Utf8StringWriter();
            doc.Save(outstr);
            string muotoiltu_xml = outstr.ToString();
            muotoiltu_xml = muotoiltu_xml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<?xml version=\"1.0\"?>");
            
            return muotoiltu_xml;
        }
		
		
        /// <summary>
        /// Returns 0 for a missing, blank, non-numeric or out-of-range value, such as "abc" or
        /// "3000000000", because the conversion exception is swallowed, so callers never see an
        /// exception from it.
        /// </summary>
        int GetIntPropertyValue(IDictionary<string, string> dictionary, string key)
        {
            try
            {
                string value = GetStringPropertyValue(dictionary, key);
                if (!string.IsNullOrWhiteSpace(value))
                {   
                     return System.Convert.ToInt32(value);
                }
            }
            catch
            {

            }
            return 0;
        }
        /// <summary>
        /// Never returns null: a missing key, a blank value, or an exception such as one from a
        /// null dictionary all give string.Empty.
        /// </summary>
        string GetStringPropertyValue(IDictionary<string, string> dictionary, string key)
        {
            string value = string.Empty;
            try
            {
                if (dictionary.TryGetValue(key, out value))
                {
                    if (!string.IsNullOrWhiteSpace(value))
                        return value;
                }

            }
            catch
            {
               
            }

            return string.Empty;
        }

        /// <summary>
        /// Fills tileproperties one key at a time and then computes TileUrl; it must run before any
        /// helper that reads tileproperties.
        /// </summary>
        void SetTileProperties(string btaddress, IDictionary<string, string> properties)
        {
            IDictionary<string, string> dictionary = properties;
            // Starting from a new struct clears every value left from the previous device,
            // including TileUrl.
            tileproperties = new TileProps();
            
            tileproperties.BtAddress = btaddress;
            try
            {
                tileproperties.IsCharging = GetIntPropertyValue(dictionary, "ChargingStatus");
            }
            catch
            {
                tileproperties.IsCharging = 0;
            }

            try
            {
                // Note the key mapping: "IsProtocolConnected" feeds IsConnected, while
                // "IsConnected" feeds IsDeviceConnected below.
                tileproperties.IsConnected = (GetIntPropertyValue(dictionary, "IsProtocolConnected") == 1);
            }
            catch
            {
                tileproperties.IsConnected = false;
            }

            try
            {
                tileproperties.IsDeviceConnected = (GetIntPropertyValue(dictionary, "IsConnected") == 1);
            }
            catch
            {
                tileproperties.IsDeviceConnected = false;
            }

            try
            {
                // A missing key gives an empty DeviceType, which IsUnknown treats the same as
                // "UnknownDevice".
                tileproperties.DeviceType = GetStringPropertyValue(dictionary, "DeviceType");
            }
            catch
            {
                tileproperties.DeviceType = "UnknownDevice";
            }

            try
            {
                tileproperties.BatteryLevel = GetIntPropertyValue(dictionary, "BatteryLevel");
            }
            catch
            {
                tileproperties.BatteryLevel = 0;
            }

            try
            {
                tileproperties.PlayBackTime = GetIntPropertyValue(dictionary, "PlayBackTime");
            }
            catch
            {
                tileproperties.PlayBackTime = 0;
            }

            try
            {
                tileproperties.TalkTime = GetIntPropertyValue(dictionary, "TalkTime");
            }
            catch
            {
                tileproperties.TalkTime = 0;
            }

            try
            {
                tileproperties.DeviceName = GetStringPropertyValue(dictionary, "NickName");
            }
            catch
            {
                tileproperties.DeviceName = string.Empty;
            }

            try
            {
				// The display name falls back from NickName to DeviceName to BluetoothName, taking
				// the first non-blank one; if all three are blank it stays empty.
				if (tileproperties.DeviceName == null || tileproperties.DeviceName.Length == 0)
				{
					tileproperties.DeviceName = GetStringPropertyValue(dictionary, "DeviceName");
					try
					{
						if (tileproperties.DeviceName == null || tileproperties.DeviceName.Length == 0)
						{
							tileproperties.DeviceName = GetStringPropertyValue(dictionary,  "BluetoothName"); 
						}
					}
					catch
					{
						tileproperties.DeviceName = string.Empty;
					}
				}
            }
            catch
            {
                tileproperties.DeviceName = string.Empty;
            }

            try
            {
                // The integer is cast without a range check, so a value such as 7 becomes an
                // undefined DeviceColor, which MapProductColor renders as transparent.
                tileproperties.ProductColor = (DeviceColor)GetIntPropertyValue(dictionary, "ProductColor");
            }
            catch
            {
                tileproperties.ProductColor = DeviceColor.DEVICE_COLOR_WHITE;
            }

            try
            {
                tileproperties.Guid = GetStringPropertyValue(dictionary, "Guid");
            }
            catch
            {
                tileproperties.Guid = string.Empty;
            }

            try
            {
                // Uses the same "NickName" key as the first DeviceName attempt, but is kept
                // separately for GetTileTitle's unknown-device case.
                tileproperties.Nickname = GetStringPropertyValue(dictionary, "NickName");
            }
            catch
            {
                tileproperties.Nickname = string.Empty;
            }

            try
            {
                tileproperties.Type = GetStringPropertyValue(dictionary, "Type");
            }
            catch
            {
                tileproperties.Type = string.Empty;
            }

            // Runs last because it needs DeviceType, BtAddress and Guid to be set already.
            SetTileUrl();
        }				
        
        /// <summary>
        /// Returns toast message
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string GetToastMessage(string name)
        {
            string toastMessage = stringResource.Text("NLNokiaDeviceHubConnectedToastText");
            // The resource text is a format string with {0} for the name; this call is not
            // guarded, so a malformed format string throws to the caller.
            toastMessage = string.Format(toastMessage, name);
            return toastMessage;
        }

        /// <summary>
        /// Sets the text and the Action attribute of the first element with the given local name.
        /// If no such element exists, First throws, and the catch leaves the document unchanged;
        /// the same happens for a null value, which SetValue rejects.
        /// </summary>
        void SetTileItemValue(ref XDocument doc, string tileItem, string tileItemvalue, string actionProp)
        {
            try
            {
                string item = "{" + "WPNotification" + "}" + tileItem;
                
                // Force "UTF-8" encoding to avoid wrong file Unicode encoding detection
                if (tileItemvalue != null && tileItemvalue.StartsWith("@"))
                    tileItemvalue = System.Convert.ToChar(0xFEFF) + tileItemvalue;
                
                var ElItems = doc.Descendants(item);
                if (ElItems == null)
                    return;

                XElement ElItem = ElItems.First();
                if (ElItem == null)
                    return;

                ElItem.SetValue(tileItemvalue);
                ElItem.SetAttributeValue("Action", actionProp);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets one attribute on the first matching element; a null value returns at once, and a
        /// missing element ends in the swallowed exception, so the template value stays.
        /// </summary>
        void SetTileItemProperty(ref XDocument doc, string tileItem, string propname, string propvalue)
        {
            if (propvalue == null)
                return;
            try
            {
                string item = "{" + "WPNotification" + "}" + tileItem;

                // Force "UTF-8" encoding to avoid wrong file Unicode encoding detection
                if (propvalue.StartsWith("@"))
                    propvalue = System.Convert.ToChar(0xFEFF) + propvalue;

                var ElItems = doc.Descendants(item);
                if (ElItems == null)
                    return;

                XElement Element = ElItems.First();
                if (Element == null)
                    return;

                Element.SetAttributeValue(propname, propvalue);

            }
            catch (Exception)
            {
            }
        }			

        /// <summary>
        /// The first matching device type in this fixed order picks the settings page, with the
        /// Bluetooth address as the query. An unmatched type falls back to the details page when a
        /// Guid exists, so Guid "g" gives "/Views/DeviceDetailsPage.xaml?guid=g"; otherwise TileUrl
        /// stays null.
        /// </summary>
        void SetTileUrl()
        {
            string tileUrl = "address=" + tileproperties.BtAddress;

            if (IsKuikka(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/KuikkaSettingsView.xaml?" + tileUrl;
            }
            else if (IsPeltori(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/PeltoriSettingsView.xaml?" + tileUrl;
            }
            else if (IsHendrix(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/HendrixSettingsView.xaml?" + tileUrl;
            }
            else if (IsMarley(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/MarleySettingsView.xaml?" + tileUrl;
            }
            else if (IsGuru(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/GuruSettingsView.xaml?" + tileUrl;
            }
            else if (IsAmanda(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/AmandaSettingsView.xaml?" + tileUrl;
            }
            else if (IsAngel(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/AngelSettingsView.xaml?" + tileUrl;
            }
            else if (IsMyrsky(tileproperties))
            {
                tileproperties.TileUrl = "/Pages/MyrskySettingsView.xaml?" + tileUrl;
            }
            else if (tileproperties.Guid != null && tileproperties.Guid.Length > 0)
            {
                tileproperties.TileUrl = "/Views/DeviceDetailsPage.xaml?guid=" + tileproperties.Guid;
            }
        }

        /// <summary>
        /// Overrides only the reported encoding, which XDocument.Save writes into the XML
        /// declaration.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }

        /// <summary>
        /// Each type check is an exact, case-sensitive comparison of DeviceType.
        /// </summary>
        bool IsKuikka(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Kuikka");
        }

        bool IsPeltori(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Peltori");
        }

        bool IsMarley(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Marley");
        }

        bool IsHendrix(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Hendrix");
        }

        bool IsGuru(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Guru");
        }

        bool IsAmanda(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Amanda");
        }
		
        bool IsAngel(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Angel");
        }

        bool IsMyrsky(TileProps tileProps)
        {
            return (tileProps.DeviceType == "Myrsky");
        }
        
        /// <summary>
        /// Devices for which this holds get generic icons built from the Type property instead of
        /// per-type images.
        /// </summary>
        bool IsUnknown(TileProps tileProps)
        {
            return (tileProps.DeviceType == null || tileProps.DeviceType.Length == 0 || tileProps.DeviceType == "UnknownDevice");
        }

        /// <summary>
        /// Size comes before type in the name, so type "Speaker" at "Small" gives
        /// "/Assets/Tiles/IconicTileSmall_Speaker.png"; an empty Type gives "IconicTileSmall_.png".
        /// </summary>
        string GetGenericConnectedIcon(string type, string size)
        {
            return string.Format("/Assets/Tiles/IconicTile{0}_{1}.png", size, type);
        }

        string GetGenericDisconnectedIcon(string type, string size)
        {
            return string.Format("/Assets/Tiles/IconicTile{0}_{1}_not_connect.png", size, type);
        }

        /// <summary>
        /// Branch order decides the icon. Unknown types use generic icons keyed on
        /// IsDeviceConnected, IsMarley types key on IsConnected and IsMyrsky types on
        /// IsDeviceConnected, and neither of those two has a charging image. The six remaining
        /// known types choose a not-connected, charging or normal image, in that priority. A type
        /// matching no branch returns null.
        /// </summary>
        string GetSmallBackgroundImage(TileProps tileProps)
        {
            string retVal = null;

            if (IsUnknown(tileProps))
            {
                if (tileProps.IsDeviceConnected)
                    retVal = GetGenericConnectedIcon(tileProps.Type, "Small");
                else
                    retVal = GetGenericDisconnectedIcon(tileProps.Type, "Small");
            }
            else if (IsMarley(tileProps))
            {
                if (!tileProps.IsConnected)
                {
                    retVal = "/Images/Tiles/jbl_powerup_not_connect_small_hd.png";
                }
                else
                {
                    retVal = "/Images/Tiles/jbl_powerup_small_hd.png";
                }
            }
            else if (IsMyrsky(tileProps))
            {
                if (!tileProps.IsDeviceConnected)
                {
                    retVal = "/Assets/Tiles/IconicTileSmall_Myrsky_not_connect.png";
                }
                else
                {
                    retVal = "/Assets/Tiles/IconicTileSmall_Myrsky.png";
                }
            }
            else if (!tileProps.IsConnected)
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_not_connect_small_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_not_connect_small_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_not_connect_small_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_not_connect_small_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_not_connect_small_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_not_connect_small_hd.png";
                }
            }
            else if (tileProps.IsCharging != 0)
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_charging_small_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_charging_small_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_charging_small_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_charging_small_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_charging_small_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_charging_small_hd.png";
                }
            }
            else 
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_small_low_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_small_low_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_small_low_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_small_low_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_small_low_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_small_low_hd.png";
                }
            }					
            
            return retVal;
        }

        /// <summary>
        /// Same selection rules as GetSmallBackgroundImage with medium-size images, so a new device
        /// type needs a branch in both.
        /// </summary>
        string GetBackgroundImage(TileProps tileProps)
        {
            string retVal = null;

            if (IsUnknown(tileProps))
            {
                if (tileProps.IsDeviceConnected)
                    retVal = GetGenericConnectedIcon(tileProps.Type, "Medium");
                else
                    retVal = GetGenericDisconnectedIcon(tileProps.Type, "Medium");
            }
            else if (IsMarley(tileProps))
            {
                if (!tileProps.IsConnected)
                {
                    retVal = "/Images/Tiles/jbl_powerup_not_connect_medium_hd.png";
                }
                else
                {
                    retVal = "/Images/Tiles/jbl_powerup_medium_hd.png";
                }
            }
            else if (IsMyrsky(tileProps))
            {
                if (!tileProps.IsDeviceConnected)
                {
                    retVal = "/Assets/Tiles/IconicTileMedium_Myrsky_not_connect.png";
                }
                else
                {
                    retVal = "/Assets/Tiles/IconicTileMedium_Myrsky.png";
                }
            }
            else if (!tileProps.IsConnected)
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_not_connect_medium_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_not_connect_medium_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_not_connect_medium_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_not_connect_medium_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_not_connect_medium_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_not_connect_medium_hd.png";
                }
            }
            else if (tileProps.IsCharging != 0)
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_charging_medium_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_charging_medium_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_charging_medium_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_charging_medium_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_charging_medium_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_charging_medium_hd.png";
                }
            }
            else 
            {
                if (IsKuikka(tileProps))
                {
                    retVal = "/Images/Tiles/reaction_medium_low_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    retVal = "/Images/Tiles/puritypro_medium_low_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    retVal = "/Images/Tiles/jbl_playup_medium_low_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    retVal = "/Images/Tiles/guru_medium_low_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    retVal = "/Images/Tiles/amanda_medium_low_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    retVal = "/Images/Tiles/angel_medium_low_hd.png";
                }
            }

            return retVal;
        }

        /// <summary>
        /// Known types always get DeviceName, which has already fallen back through NickName,
        /// DeviceName and BluetoothName; only unknown types prefer the separate Nickname.
        /// </summary>
        string GetTileTitle(TileProps tileProps)
        {
            // If the device name does not support the new BT_ACC2 naming convention, then the Nickname property is used.
            if (IsUnknown(tileProps) && !string.IsNullOrEmpty(tileProps.Nickname))
                return tileProps.Nickname;
            else
                return tileProps.DeviceName;
        }

        /// <summary>
        /// Colors are alpha-first hex strings; ProductColor 3 gives "#FF0000FF", while white and
        /// any unlisted value fall to the fully transparent default.
        /// </summary>
        string MapProductColor(TileProps tileProps)
        {
            string retVal = "#00000000";
            switch (tileProps.ProductColor)
            {
                case DeviceColor.DEVICE_COLOR_RED:
                    retVal = "#FFFF0000";
                    break;

                case DeviceColor.DEVICE_COLOR_GREEN:
                    retVal = "#FF00FF00";
                    break;

                case DeviceColor.DEVICE_COLOR_BLUE:
                    retVal = "#FF0000FF";
                    break;

                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// A count of 1 formats devName into the single-device text, a count above 1 formats the
        /// number (3 gives "3") into the multi-device text, and 0 or less returns empty, which
        /// GetAppTileTemplate turns into Clear actions.
        /// </summary>
        string GetBackContent(int connectedCount, string devName)
        {
            string retVal = string.Empty;

            if (connectedCount == 1)
            {
                string connectedStatusText = stringResource.Text("NLNokiaDeviceHubConnectedStatusTileText");
                retVal = string.Format(connectedStatusText, devName);
            }
            else if (connectedCount > 1)
            {
                string connectedStatusText = stringResource.Text("NLNokiaDeviceHubDevicesConnectedTileText");
                retVal = string.Format(connectedStatusText, connectedCount.ToString());
            }

            return retVal;
        }

		/// <summary>
		/// Supplies localized text for the toast and the app tile; set once in the constructor.
		/// </summary>
		IStringResources stringResource;
        /// <summary>
        /// Written by SetTileProperties and SetTileUrl and read through GetDeviceTileTemplate's
        /// copy; each device tile call overwrites it.
        /// </summary>
        TileProps tileproperties;
    }

    /// <summary>
    /// Public wrapper that lets the caller supply the string source, whereas Factory always uses
    /// StringResourceLoader; both interface calls are forwarded unchanged.
    /// </summary>
    public sealed class DeviceHelper : IDeviceHelper
    {
        public DeviceHelper(IStringResources stringResource)
        {
            this.helper = new TileDeviceHelper(stringResource);
        }

        public XmlDocument ToastXml(string type, string name, string btaddress)
        {
            return helper.ToastXml(type, name, btaddress);
        }

        public string GetAppTileTemplate(int connectedCount, string devName)
        {
            return helper.GetAppTileTemplate(connectedCount, devName);
        }

        TileDeviceHelper helper;
    }
   
}
