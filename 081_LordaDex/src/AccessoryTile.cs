/*
 * Builds the XML payload for an iconic tile that stands for one accessory and wraps it as tile
 * data. GetTileTemplate parses a fixed template and first calls GetTileUrl, which writes the
 * navigation target into tileProps.TileUrl; only then does it copy that URL into the tile Id. Icon
 * paths, title and background color come from mapping methods that branch on DeviceType, the
 * connection flags and IsCharging. The Set helpers match those in AccessoriesAppTile and swallow
 * every exception, so an unmatched or null value leaves the template's placeholder text in place.
 * Utf8StringWriter makes serialization emit a UTF-8 declaration, which is then trimmed.
 */
using Microsoft.Phone.Shell;
using NokiaFrameworkOBAWinPRT;
using LordaDex.Resources;
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Text;
using Windows.System;
using System.Net.NetworkInformation;


namespace LordaDex
{
    class AccessoryTile
    {
        /// <summary>
        /// Sets text and Action on the first matching WPNotification element and puts U+FEFF before
        /// values that begin with '@'. A null value, such as an image path that no branch assigned,
        /// makes SetValue throw, and the catch keeps the placeholder token.
        /// </summary>
        private void SetTileItemValue(ref XDocument doc, string tileItem, string tileItemvalue, string actionProp)
        {
            try
            {
                String searchString = "{WPNotification}" + tileItem;  
                if (tileItemvalue != null)
                  if (tileItemvalue.StartsWith("@"))
                    tileItemvalue = Convert.ToChar(0xFEFF) + tileItemvalue;
                var queryItems = doc.Descendants(searchString);
                if (queryItems == null)
                    return;
                var queryItem1 = queryItems.First();
                if (queryItem1 == null)
                    return;
                queryItem1.SetValue(tileItemvalue);
                queryItem1.SetAttributeValue("Action", actionProp);
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Sets one attribute on the first matching element. When GetTileUrl left TileUrl null,
        /// StartsWith throws and the Id keeps its "{0}" text.
        /// </summary>
        private void SetTileItemProperty(ref XDocument doc, string tileItem, string propname, string propvalue)
        {
            try
            {
                String searchString = "{WPNotification}" + tileItem;
                if( propvalue.StartsWith("@"))
                    propvalue = Convert.ToChar(0xFEFF) + propvalue;
                var queryItems = doc.Descendants(searchString);
                if (queryItems == null) 
                    return;
                var queryItem1 = queryItems.First();
                if (queryItem1 == null)
                    return;

                queryItem1.SetAttributeValue(propname, propvalue);
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Checks the known DeviceType names in a fixed order and builds the matching settings page
        /// with BtAddress as the query. For example, DeviceType "Guru" with BtAddress "A1" gives
        /// "/Pages/GuruSettingsView.xaml?address=A1". Any other type goes to the details page keyed
        /// by Guid; with no Guid, TileUrl stays null.
        /// </summary>
        private void GetTileUrl(TileProps tileProps)
        {

            String parameters = "address=" + tileProps.BtAddress;
            // Reset first, so a URL from an earlier call on the same object does not survive when
            // no branch matches.
            tileProps.TileUrl = null;
            if (IsKuikka(tileProps))
            {
                tileProps.TileUrl = "/Pages/KuikkaSettingsView.xaml?" + parameters;
            }
            else if (IsPeltori(tileProps))
            {
                tileProps.TileUrl = "/Pages/PeltoriSettingsView.xaml?" + parameters;
            }
            else if (IsHendrix(tileProps))
            {
                tileProps.TileUrl = "/Pages/HendrixSettingsView.xaml?" + parameters;
            }
            else if( IsMarley(tileProps))
            {
                tileProps.TileUrl = "/Pages/MarleySettingsView.xaml?" + parameters;
            }
            else if (IsGuru(tileProps))
            {
                tileProps.TileUrl = "/Pages/GuruSettingsView.xaml?" + parameters;
            }
            else if (IsAmanda(tileProps))
            {
                tileProps.TileUrl = "/Pages/AmandaSettingsView.xaml?" + parameters;
            }
            else if (IsAngel(tileProps))
            {
                tileProps.TileUrl = "/Pages/AngelSettingsView.xaml?" + parameters;
            }
            else if( !string.IsNullOrEmpty(tileProps.Guid) )
            {
                tileProps.TileUrl = "/Views/DeviceDetailsPage.xaml?guid=" + tileProps.Guid;
            }
        }

        /// <summary>
        /// Each Is* check is an exact, case-sensitive comparison on DeviceType; a null DeviceType
        /// matches none of the named types.
        /// </summary>
        private bool IsKuikka(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Kuikka")
                return true;
            else
                return false;
        }

        private bool IsPeltori(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Peltori")
                return true;
            else
                return false;
        }

        private bool IsMarley(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Marley")
                return true;
            else
                return false;
        }

        private bool IsHendrix(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Hendrix")
                return true;
            else
                return false;
        }

        private bool IsGuru(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Guru")
                return true;
            else
                return false;
        }

        private bool IsAmanda(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Amanda")
                return true;
            else
                return false;
        }

        private bool IsAngel(TileProps tileProps)
        {
            if (tileProps.DeviceType == "Angel")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Null, empty or the literal "UnknownDevice" count as unknown. Such devices get generic
        /// icons built from Type instead of per-model images.
        /// </summary>
        private bool IsUnknown(TileProps tileProps)
        {
            return (String.IsNullOrEmpty(tileProps.DeviceType) || (tileProps.DeviceType == "UnknownDevice"));
        }

        /// <summary>
        /// Example: type "X" with size "Small" gives "/Assets/Tiles/IconicTileSmall_X.png". The
        /// disconnected variant below adds "_not_connect" before the extension.
        /// </summary>
        private string GetGenericConnectedIcon(String type, String size)
        {
            return String.Format("/Assets/Tiles/IconicTile{0}_{1}.png", size, type);
        }

        private string GetGenericDisconnectedIcon(String type, String size)
        {
            return String.Format("/Assets/Tiles/IconicTile{0}_{1}_not_connect.png", size, type);
        }

        /// <summary>
        /// Branch order matters. Unknown devices are decided by IsDeviceConnected, and Marley by
        /// IsConnected alone with no charging variant. The remaining types go by IsConnected, then
        /// IsCharging. A DeviceType that is neither unknown nor one of the listed names passes
        /// through every inner if and returns null.
        /// </summary>
        private string GetSmallBackgroundImage(TileProps tileProps)
        {
            string url = null;

            if (IsUnknown(tileProps))
            {
                if (tileProps.IsDeviceConnected)
                {
                    url = GetGenericConnectedIcon(tileProps.Type, "Small");
                }
                else
                {
                    url = GetGenericDisconnectedIcon(tileProps.Type, "Small");
                }
            }
            else if (IsMarley(tileProps))
            {
                if (tileProps.IsConnected == false)
                {
                    url = "/Images/Tiles/jbl_powerup_not_connect_small_hd.png";
                }
                else
                {
                    url = "/Images/Tiles/jbl_powerup_small_hd.png";
                }
            }
            else if (!tileProps.IsConnected)
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_not_connect_small_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_not_connect_small_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_not_connect_small_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_not_connect_small_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_not_connect_small_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_not_connect_small_hd.png";
                }

            }
            else if (tileProps.IsCharging == 0)
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_small_low_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_small_low_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_small_low_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_small_low_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_small_low_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_small_low_hd.png";
                }
            }
            else
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_charging_small_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_charging_small_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_charging_small_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_charging_small_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_charging_small_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_charging_small_hd.png";
                }
            }
            return url;
        }

        /// <summary>
        /// Same decision tree as GetSmallBackgroundImage but with Medium artwork. GetTileTemplate
        /// feeds one into SmallIconImage and the other into IconImage, so a new device type needs
        /// entries in both.
        /// </summary>
        private string GetBackgroundImage(TileProps tileProps)
        {
            string url = null;
            if (IsUnknown(tileProps))
            {
                // Unknown devices read IsDeviceConnected, not IsConnected, so these tiles can show
                // a connection state different from the one other methods see.
                if (tileProps.IsDeviceConnected)
                {
                    url = GetGenericConnectedIcon(tileProps.Type, "Medium");
                }
                else
                {
                    url = GetGenericDisconnectedIcon(tileProps.Type, "Medium");
                }
            }
            else if (IsMarley(tileProps))
            {
                if (tileProps.IsConnected == false)
                {
                    url = "/Images/Tiles/jbl_powerup_not_connect_medium_hd.png";
                }
                else
                {
                    url = "/Images/Tiles/jbl_powerup_medium_hd.png";
                }
            }
            else if (!tileProps.IsConnected)
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_not_connect_medium_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_not_connect_medium_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_not_connect_medium_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_not_connect_medium_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_not_connect_medium_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_not_connect_medium_hd.png";
                }
            }
            else if (tileProps.IsCharging == 0)
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_medium_low_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_medium_low_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_medium_low_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_medium_low_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_medium_low_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_medium_low_hd.png";
                }
            }
            else
            {
                if (IsKuikka(tileProps))
                {
                    url = "/Images/Tiles/reaction_charging_medium_hd.png";
                }
                else if (IsPeltori(tileProps))
                {
                    url = "/Images/Tiles/puritypro_charging_medium_hd.png";
                }
                else if (IsHendrix(tileProps))
                {
                    url = "/Images/Tiles/jbl_playup_charging_medium_hd.png";
                }
                else if (IsGuru(tileProps))
                {
                    url = "/Images/Tiles/guru_charging_medium_hd.png";
                }
                else if (IsAmanda(tileProps))
                {
                    url = "/Images/Tiles/amanda_charging_medium_hd.png";
                }
                else if (IsAngel(tileProps))
                {
                    url = "/Images/Tiles/angel_charging_medium_hd.png";
                }
            }
            return url;
        }

        /// <summary>
        /// Uses the same unknown test as IsUnknown: such devices show Nickname, and every other
        /// type shows DeviceName.
        /// </summary>
        private string GetTileTitle(TileProps tileProps)
        {
            if (string.IsNullOrEmpty(tileProps.DeviceType) || (tileProps.DeviceType == "UnknownDevice"))
            {
                return tileProps.Nickname;
            }
            return tileProps.DeviceName;
        }
        private string GetBackTitle(TileProps tileProps)
        {
            return tileProps.DeviceName;
        }

        /// <summary>
        /// Kuikka reads TalkTime and every other type reads PlayBackTime. Minutes become whole
        /// hours by integer division, with a floor of 1. Examples: 150 gives 2; 45 gives 0 and then
        /// 1; 0 or a negative value gives 1.
        /// </summary>
        private int GetRemainingTimeInHours(TileProps tileProps)
        {
            int remainingMinutes = 0;
            if (IsKuikka(tileProps))
            {
                remainingMinutes = tileProps.TalkTime;
            }
            else
            {
                remainingMinutes = tileProps.PlayBackTime;
            }
            if (remainingMinutes > 0)
               remainingMinutes /= 60;
            if (remainingMinutes <= 0)
                remainingMinutes = 1;
            return remainingMinutes;
        }

        /// <summary>
        /// Colors are #AARRGGBB strings. Any ProductColor other than red, green or blue keeps the
        /// default, whose alpha of 00 makes it fully transparent.
        /// </summary>
        private String MapProductColor(TileProps tileProps)
        {
            String backcolor = "#00000000";
            switch (tileProps.ProductColor)
            {
                case (DeviceColor.DEVICE_COLOR_RED):
                    {
                        backcolor = "#FFFF0000";
                       break;
                    }
                case (DeviceColor.DEVICE_COLOR_GREEN):
                    {
                        backcolor = "#FF00FF00";
                        break;
                    }
                case (DeviceColor.DEVICE_COLOR_BLUE):
                    {
                        backcolor = "#FF0000FF";
                        break;
                    }
            }
            return backcolor;
        }

        public string GetTileTemplate(TileProps tileProps)
        {
            // Count starts at 0 and keeps it unless the battery branch below replaces it. The
            // brace tokens are overwritten by the Set calls that follow the parse.
            string XmlTile = "<?xml version=\"1.0\"?>" +
                "<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">" +
                "    <wp:Tile Id=\"{0}\" Template=\"IconicTile\">" +
                "      <wp:SmallIconImage >{1}</wp:SmallIconImage >" +
                "      <wp:IconImage >{2}</wp:IconImage >" +
                "      <wp:Title>{7}</wp:Title>" +
                "      <wp:Count>0</wp:Count>" +
                "      <wp:BackgroundColor >{8}</wp:BackgroundColor>" +
                "    </wp:Tile>" +
                "</wp:Notification>";

            XDocument doc = XDocument.Parse(XmlTile);
            // Must run before the Id is set, because it fills tileProps.TileUrl, which the next
            // call reads.
            GetTileUrl(tileProps);
            SetTileItemProperty(ref doc, "Tile", "Id", tileProps.TileUrl);
            SetTileItemValue(ref doc, "SmallIconImage", GetSmallBackgroundImage(tileProps), null);
            SetTileItemValue(ref doc, "IconImage", GetBackgroundImage(tileProps), null);
            SetTileItemValue(ref doc, "Title", GetTileTitle(tileProps), null);
            SetTileItemValue(ref doc, "BackgroundColor", MapProductColor(tileProps), null);
            // Battery level becomes the count only for a connected device with IsCharging equal to
            // 0; otherwise the tile keeps the template's 0. BatteryLevel is written unchanged, so
            // 57 becomes the text "57".
            if (tileProps.IsConnected && tileProps.IsCharging == 0)
            {
                SetTileItemValue(ref doc, "Count", tileProps.BatteryLevel.ToString(), null);
            }

            // serialize document
            Utf8StringWriter textWriter = new Utf8StringWriter();
            doc.Save(textWriter);
            var returnValue = textWriter.ToString();
            // Removes the encoding attribute that Utf8StringWriter makes Save write, so the output
            // begins with the same bare declaration as the template.
            returnValue = returnValue.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "<?xml version=\"1.0\"?>");
            return returnValue;
        }

        /// <summary>
        /// Only xmlData reaches the IconicTileData constructor, so the string must already hold an
        /// iconic template such as the one GetTileTemplate returns.
        /// </summary>
        public ShellTileData CreateTileData(String xmlData, TileProps tileProps)
        {
            return new IconicTileData(xmlData);
        }
    }



    /// <summary>
    /// StringWriter reports UTF-16 by default. Overriding Encoding makes XDocument.Save declare
    /// utf-8 in the text it writes.
    /// </summary>
    class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding { get { return Encoding.UTF8; } }
    }
}
