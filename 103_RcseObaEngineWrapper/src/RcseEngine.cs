/*
 * Wraps the RCS-e engine for client code: it wires an ItcObserver to RcseServicesAPI, picks an
 * emulated or IPC-backed IRcseServicesInterface, and starts a RcseServiceActivationHandler over
 * both. Toast and tile requests are turned into notification XML strings here and handed to the
 * native services together with a client GUID. Static helpers query CRcseEnginePRT for the
 * client's major and minor version, and the legacy, Blackbird and MSGPLUS checks and the
 * navigation URI format are derived from them. The constructor does not register the observer with
 * the native services or start listening; callers do that through SetItcReceivedObserver and
 * StartListening, and Dispose detaches observers and closes both services.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Runtime.InteropServices;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using System.Reflection.Emit;
using RcseObaEngineWrapper.Utils;
using RcseObaEnginePRT;
using System.Text;

namespace RcseObaEngineWrapper
{
    /// <summary>
    /// Engine class for RCS-e engine
    /// </summary>
    /// <remarks>
    /// Used to communicate with the RCS-e manager.
    /// </remarks>
    public sealed class RcseEngine : IDisposable
    {
        /// <summary>
        /// When set to true before construction, forces RcsEngineEmulation and makes IsRCSeEnabled
        /// return true, the same as running on a device whose name contains "virtual".
        /// </summary>
        public static bool testMode = false;

        /// <summary>
        /// Client major version
        /// </summary>
        internal const int CLIENT_MAJOR_VERSION_VALUE = 2;

        /// <summary>
        /// Client minor version
        /// </summary>
        internal const int CLIENT_MINOR_VERSION_VALUE = 1;

        /// <summary>
        /// CheckAppStartForWelcomeToast returns true once the counted start total reaches this
        /// value.
        /// </summary>
        internal const int obaStartWelcomeToastThreshold = 20;

        /// <summary>
        /// Session API
        /// </summary>
        public RcseServicesAPI SessionAPI;

        /// <summary>
        /// ITC observer
        /// </summary>
        internal ItcObserver            Observer;

        /// <summary>
        /// Native Engine Connection interface
        /// </summary>
        internal IRcseServicesInterface rcsNativeServices;

        /// <summary>
        /// RC Service activation handler
        /// </summary>
        internal RcseServiceActivationHandler     activationHandler;

        /// <summary>
        /// Count of pending messages need to be handled
        /// </summary>
        internal static int pendingMsgCount = 0;

        /// <summary>
        /// Application level unique guid
        /// </summary>
        public static string ClientAppGuid = string.Empty;
        /// <summary>
        /// User identity
        /// </summary>
        public static string userIdentity = string.Empty;

        /// <summary>
        /// Constructor to create a new instance of RcseEngine
        /// </summary>
        public RcseEngine()
        {
            
            // Created before the observer because the observer's handler is subscribed to
            // SessionAPI.RcsItcReceived right after.
            SessionAPI = new RcseServicesAPI(this);

            AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);

            Observer = new ItcObserver();
            // Every ItcObserverArgs, including the silent pending ones, reaches
            // SessionAPI.RcsItcReceived through this subscription.
            Observer.ItcHandler += SessionAPI.RcsItcReceived;

            // The device name is lowercased before the check, so "Virtual" or "VIRTUAL" also
            // selects the emulation; testMode alone is enough as well.
            if ((DeviceStatus.DeviceName != null && DeviceStatus.DeviceName.ToLower().Contains("virtual")) || testMode)
            {
                rcsNativeServices = new RcsEngineEmulation();
            }
            else
            {
                rcsNativeServices = new RcseEngineIpcHandler();
            }

            // The activation handler receives the same services and observer and starts
            // immediately, before any client has called SetItcReceivedObserver or StartListening.
            activationHandler = new RcseServiceActivationHandler(rcsNativeServices, Observer);
            activationHandler.StartServiceActivationHandler();
        }

        public void SetItcReceivedObserver()
        {
            // Hands the observer to the native services; the constructor only wires it to
            // SessionAPI, not to the services.
            rcsNativeServices.SetObserver(Observer);
        }

        public void StartListening()
        {
            RcseDebugger.Log();

            // Delegated directly to whichever native services the constructor chose, emulated or
            // IPC-based.
            rcsNativeServices.StartListening();
        }

        /// <summary>
        /// Destroy the RcseEngine object instance
        /// </summary>
        public void Dispose()
        {
            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Enter);

            // Both observers are cleared before Close, and the activation handler is disposed only
            // after the native services are closed.
            if (rcsNativeServices != null)
            {
                rcsNativeServices.SetObserver(null);
                rcsNativeServices.SetApplicationModeObserver(null);
                rcsNativeServices.Close();
            }

            if (activationHandler != null)
            {
                activationHandler.Dispose();
            }

            RcseDebugger.LogWhen(RcseDebugger.LogTiming.Exit);
        }

        internal RcseServiceActivationHandler GetActivationHandler()
        {
            return activationHandler;
        }

        internal IRcseServicesInterface GetNativeServiceInterface()
        {
            return rcsNativeServices;
        }

        /// <summary>
        /// notify the RCS-e engine to show toast
        /// </summary>
        public void ShowToast(string title, string content, string navigationUri = null)
        {

            // The URI form depends on IsStrippedNavigationUriFormat (see GetNavigationUri); a null
            // navigationUri yields either an empty string or the app's default page URI.
            rcsNativeServices.ShowToast(GetClientGuid(), GetNavigationUri(navigationUri), title, content);
        }

        /// <summary>
        /// notify the RCS-e engine to update tile
        /// </summary>
        public void UpdateTile(int count)
        {
            RcseDebugger.Log("count: " + count.ToString());
            // Any client with major version 2 or higher takes the iconic path; only a major
            // version below 2 uses the legacy flip tile.
            if (!IsLegacyClient())
            {
                RcseDebugger.Log("Blackbird client is in use");
                rcsNativeServices.UpdateTile(GetClientGuid(), IconicTemplateForTileUpdate(count));
            }
            else
            {
                RcseDebugger.Log("legacy rcse client is in use");
                // The same local image fills both BackgroundImage and SmallBackgroundImage in the
                // legacy template.
                string imageName = "Background.png";
                //Use local tile image for legacy RCSe client.
                
                rcsNativeServices.UpdateTile(GetClientGuid(), LegacyFlipTemplateForTileUpdateLocalImages(imageName, count));
            }
        }

        /// <summary>
        /// notify the RCS-e engine to update tile
        /// </summary>
        public void UpdateTile(int count, string remoteName, string message, bool isGroupChat)
        {
            RcseDebugger.Log("count: " + count.ToString());
            // Legacy clients get the same count-only flip tile as the other overload; remoteName,
            // message and isGroupChat are not used on that path.
            if (!IsLegacyClient())
            {
                RcseDebugger.Log("Blackbird client is in use");
                rcsNativeServices.UpdateTile(GetClientGuid(), IconicTemplateForTileUpdate(count, remoteName, message, isGroupChat));
            }
            else
            {
                RcseDebugger.Log("legacy rcse client is in use");
                string imageName = "Background.png";
                //Use local tile image for legacy RCSe client.
                
                rcsNativeServices.UpdateTile(GetClientGuid(), LegacyFlipTemplateForTileUpdateLocalImages(imageName, count));
            }
        }

        public void UpdateSubTile(string remoteNumber, string remoteName, string message, int count, bool isGroupChat = false)
        {
            RcseDebugger.Log("remoteNumber: " + remoteNumber);

            // First updates the conversation's secondary tile, then the contact card tile; for
            // group chats FlipTemplateForTileUpdateContact returns empty, so only the chat tile is
            // sent.
            rcsNativeServices.UpdateTile(GetClientGuid(), FlipTemplateForTileUpdateChat(remoteNumber, remoteName, message, count, isGroupChat));

            string contactSecondaryTileXml = FlipTemplateForTileUpdateContact(remoteNumber, remoteName, message, count, isGroupChat);
            if (!string.IsNullOrEmpty(contactSecondaryTileXml))
            {
                rcsNativeServices.UpdateTile(GetClientGuid(), contactSecondaryTileXml);
            }
        }
        
        /// <summary>
        /// Checks if RCS-e is Enabled on the device.
        /// </summary>
        /// <returns>
        /// Returns true if RCS-e is enabled. Returns False if it is not.
        /// In emulator, it will return always true.
        /// </returns>
        public static bool IsRCSeEnabled()
        {
            RcseDebugger.Log();

            // always return true on emulator
            if ((DeviceStatus.DeviceName != null && DeviceStatus.DeviceName.ToLower().Contains("virtual")) || testMode)
            {

                RcseDebugger.Log("Test mode / emulator, return true");
                return true;
            }

            // Outside the emulator and test mode, the answer comes solely from
            // RcseEngineIpcHandler.
            return RcseEngineIpcHandler.IsRCSeEnabled();
        }

        /// <summary>
        /// Checks if RCS-e client is Blackbird Oba.
        /// </summary>
        /// <returns>
        /// Returns true if RCS-e client is Blackbird Oba. Returns False if not.
        /// </returns>
        public static bool IsBBOBA()
        {
            int majorVersion,minorVersion;
            ReferToClientVersions(out majorVersion,out minorVersion);
            // With the constants at 2 and 1, only major 2 with minor 0 (or a negative minor)
            // qualifies; 2.1 falls to IsMSGPLUSOBA instead.
            if((majorVersion == CLIENT_MAJOR_VERSION_VALUE ) &&
                (minorVersion < CLIENT_MINOR_VERSION_VALUE ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if RCS-e client is legacy client.
        /// </summary>
        /// <returns>
        /// Returns true if client is legacy client. Returns False if not.
        /// </returns>
        public static bool IsLegacyClient()
        {
            int majorVersion,minorVersion;
            ReferToClientVersions(out majorVersion,out minorVersion);
            // Only the major number matters: 1.9 is legacy and 2.0 is not. A major above 2, such
            // as 3.0, is neither legacy, Blackbird nor MSGPLUS.
            if(majorVersion < CLIENT_MAJOR_VERSION_VALUE)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Checks if RCS-e client is MSGPLUS Oba.
        /// </summary>
        /// <returns>
        /// Returns true if RCS-e client is MSGPLUS OBA. Returns False if not.
        /// </returns>
        public static bool IsMSGPLUSOBA()
        {
            int majorVersion,minorVersion;
            ReferToClientVersions(out majorVersion,out minorVersion);
            // Covers 2.1 and every later minor of major 2, for example 2.5.
            if((majorVersion == CLIENT_MAJOR_VERSION_VALUE ) &&
                (minorVersion >= CLIENT_MINOR_VERSION_VALUE ))
            {
                return true;
            }
            return false;
        }

        //Check Mode for Joyn Branding On/Off
        public static bool IsJoynBrandingOn()
        {
            // Answered by CRcseEnginePRT alone, without the emulator or testMode shortcut that
            // IsRCSeEnabled applies.
            return CRcseEnginePRT.IsJoynBrandingOn();
        }

        /// <summary>
        /// Retrieve client versions.
        /// </summary>
        private static void ReferToClientVersions(out int majorVersion,out int minorVersion)
        {
            // Each call queries both values afresh from CRcseEnginePRT; no result is cached.
            majorVersion = CRcseEnginePRT.QueryClientMajorVersion();
            minorVersion = CRcseEnginePRT.QueryClientMinorVersion();
        }

        public static bool IsStrippedNavigationUriFormat()
        {
            bool result = false;
            // A return of 1 means stripped. A return of -1 falls back to the version, and only
            // exactly 2.1 is then treated as stripped; for example, -1 with version 2.2 gives
            // false. Any other value gives false.
            int ret = CRcseEnginePRT.StrippedNavigationUriFormat();
            if (ret == 1)
            {
                result = true;
            }
            else if (ret == -1 &&
                CRcseEnginePRT.QueryClientMajorVersion() == CLIENT_MAJOR_VERSION_VALUE &&
                CRcseEnginePRT.QueryClientMinorVersion() == CLIENT_MINOR_VERSION_VALUE)
            {
                result = true;
            }

            return result;
        }

        public static bool RemoveRCSeEnabledKey()
        {
            RcseDebugger.Log();

            // The result is logged and returned unchanged; this wrapper keeps no state about the
            // key.
            bool ret = CRcseEnginePRT.RemoveRCSeEnabledKey();

            RcseDebugger.Log("Remove ok:" + ret);

            return ret;
        }

        public  bool CheckAppStartForWelcomeToast()
        {
            bool ret = false;

            // Only check user status in rcse enabled state
            if (IsRCSeEnabled())
            {
                // Only a new application start is counted.
                if (!CRcseEnginePRT.HasApplicationBeenStarted())
                {
                    // Incremented only when RCS-e is enabled and HasApplicationBeenStarted reports
                    // false.
                    CRcseEnginePRT.IncrementObaStartTimes();

                    // The comparison uses >=, so the 20th counted start returns true, and so does
                    // each later counted start while GetObaStartTimes stays at or above 20.
                    if (CRcseEnginePRT.GetObaStartTimes() >= obaStartWelcomeToastThreshold)
                    {
                        ret = true;
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Builds a FlipTile payload for legacy clients that sets the count and image. It marks the
        /// title and back-side fields with Action="Clear" so text from earlier updates is removed.
        /// </summary>
        static string LegacyFlipTemplateForTileUpdateLocalImages(string imageName, int count)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");
            data.AppendLine("<wp:Tile Id=\"RcseHubToken\" Template=\"FlipTile\">");
            data.AppendLine(string.Format("<wp:BackgroundImage>{0}</wp:BackgroundImage>",imageName));
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));
            data.AppendLine("<wp:Title Action=\"Clear\"></wp:Title>");
            data.AppendLine("<wp:BackBackgroundImage Action=\"Clear\"></wp:BackBackgroundImage>");
            data.AppendLine("<wp:BackContent Action=\"Clear\"></wp:BackContent>");
            data.AppendLine("<wp:BackTitle Action=\"Clear\"></wp:BackTitle>");
            data.AppendLine(string.Format("<wp:SmallBackgroundImage>{0}</wp:SmallBackgroundImage>", imageName));
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();
        }

        /// <summary>
        /// Older-style template with no Version attribute and no Action="Clear"; the title is a
        /// single space and the back fields are empty elements.
        /// </summary>
        static string StandardTemplateForTileUpdateLocalImages(string imageName, int count)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\">");
            data.AppendLine("<wp:Tile Id=\"Tile for Standard\">");
            data.AppendLine(string.Format("<wp:BackgroundImage>{0}</wp:BackgroundImage>", imageName));
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));
            data.AppendLine("<wp:Title> </wp:Title>");
            data.AppendLine("<wp:BackBackgroundImage></wp:BackBackgroundImage>");
            data.AppendLine("<wp:BackContent></wp:BackContent>");
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();
        }

        /// <summary>
        /// Count-only flip payload: it sets Count and clears BackContent, and no other tile fields
        /// are present.
        /// </summary>
        static string FlipTemplateForTileUpdate(int count)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");
            data.AppendLine("<wp:Tile Id=\"RcseHubToken\" Template=\"FlipTile\">");
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>",count));
            data.AppendLine("<wp:BackContent Action=\"Clear\"></wp:BackContent>");
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();
        }

        /// <summary>
        /// Used by UpdateTile(int) for non-legacy clients: it sets the count and clears all three
        /// wide-content lines, so text from an earlier message-bearing update is removed.
        /// </summary>
        static string IconicTemplateForTileUpdate(int count)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");
            data.AppendLine("<wp:Tile Id=\"RcseHubToken\" Template=\"IconicTile\">");
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));
            data.AppendLine(string.Format("<wp:WideContent1 Action=\"Clear\"></wp:WideContent1>"));
            data.AppendLine(string.Format("<wp:WideContent2 Action=\"Clear\"></wp:WideContent2>"));
            data.AppendLine(string.Format("<wp:WideContent3 Action=\"Clear\"></wp:WideContent3>"));
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();

        }

        /// <summary>
        /// Used by the four-argument UpdateTile for non-legacy clients; it fills the three
        /// wide-content lines of the iconic tile from the sender and message.
        /// </summary>
        static string IconicTemplateForTileUpdate(int count, string remoteName, string message, bool isGroupChat = false)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");
            data.AppendLine("<wp:Tile Id=\"RcseHubToken\" Template=\"IconicTile\">");
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));

            if (isGroupChat)
            {
                data.AppendLine("<wp:WideContent1>Group Chat</wp:WideContent1>");

                // Escaping happens after the split, so an entity such as &amp; is never cut in
                // half by Substring.
                string combinedContent = remoteName + ": " + message;
                if (combinedContent.Length <= 33)
                {
                    data.AppendLine(string.Format("<wp:WideContent2>{0}</wp:WideContent2>", EscapeXml(combinedContent)));
                    data.AppendLine(string.Format("<wp:WideContent3 Action=\"Clear\"></wp:WideContent3>"));
                }
                else
                {
                    data.AppendLine(string.Format("<wp:WideContent2>{0}</wp:WideContent2>", EscapeXml(combinedContent.Substring(0, 33))));
                    data.AppendLine(string.Format("<wp:WideContent3>{0}</wp:WideContent3>", EscapeXml(combinedContent.Substring(33))));
                }
            }
            else
            {
                // In one-to-one chats the sender name takes WideContent1, and only the message is
                // split, using the same 33-character rule.
                data.AppendLine(string.Format("<wp:WideContent1>{0}</wp:WideContent1>", EscapeXml(remoteName)));
                if (message.Length <= 33)
                {
                    data.AppendLine(string.Format("<wp:WideContent2>{0}</wp:WideContent2>", EscapeXml(message)));
                    data.AppendLine(string.Format("<wp:WideContent3 Action=\"Clear\"></wp:WideContent3>"));
                }
                else
                {
                    data.AppendLine(string.Format("<wp:WideContent2>{0}</wp:WideContent2>", EscapeXml(message.Substring(0, 33))));
                    // Substring(33) keeps everything past the split point, so the payload carries
                    // the whole message.
                    data.AppendLine(string.Format("<wp:WideContent3>{0}</wp:WideContent3>", EscapeXml(message.Substring(33))));
                }
            }


            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString(); 

        }

        /// <summary>
        /// Builds the conversation tile payload for UpdateSubTile; every caller-supplied string is
        /// escaped, including the remote ID inside the Id attribute.
        /// </summary>
        static string FlipTemplateForTileUpdateChat(string remoteID, string remoteName, string message, int count, bool isGroupChat = false)
        {
            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");


            if (isGroupChat)
            {
                // The Tile Id is a page URI whose query key differs between group and one-to-one
                // chat and carries the remote ID, so different conversations get different Ids.
                data.AppendLine(string.Format("<wp:Tile Id=\"/MainPage.xaml?RcseIncomingGroupChatMessage={0}\" Template=\"FlipTile\">", EscapeXml(remoteID)));
                // Group tiles prefix the message with the sender name on both back faces;
                // one-to-one tiles show the message alone.
                data.AppendLine(string.Format("<wp:BackContent>{0}: {1}</wp:BackContent>", EscapeXml(remoteName), EscapeXml(message)));
                data.AppendLine(string.Format("<wp:WideBackContent>{0}: {1}</wp:WideBackContent>", EscapeXml(remoteName), EscapeXml(message)));
            }
            else
            {
                data.AppendLine(string.Format("<wp:Tile Id=\"/MainPage.xaml?RcseIncomingChat={0}\" Template=\"FlipTile\">", EscapeXml(remoteID)));
                data.AppendLine(string.Format("<wp:BackContent>{0}</wp:BackContent>", EscapeXml(message)));
                data.AppendLine(string.Format("<wp:WideBackContent>{0}</wp:WideBackContent>", EscapeXml(message)));
            }
            // Count is written after the branch, so both chat kinds share it.
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();
        }

        static string FlipTemplateForTileUpdateContact(string remoteID, string remoteName, string message, int count, bool isGroupChat = false)
        {
            // Group chats have no contact card tile; the empty string tells UpdateSubTile to skip
            // the second update.
            if (isGroupChat)
            {
                return string.Empty;
            }

            StringBuilder data = new StringBuilder();

            data.AppendLine("<?xml version=\"1.0\"?>");
            data.AppendLine("<wp:Notification xmlns:wp=\"WPNotification\" Version=\"2.0\">");
            // The Id uses the RcseContactCard key, distinct from the chat tile Id built for the
            // same remote ID.
            data.AppendLine(string.Format("<wp:Tile Id=\"/MainPage.xaml?RcseContactCard={0}\" Template=\"FlipTile\">", EscapeXml(remoteID)));
            data.AppendLine(string.Format("<wp:BackContent>{0}</wp:BackContent>", EscapeXml(message)));
            data.AppendLine(string.Format("<wp:WideBackContent>{0}</wp:WideBackContent>", EscapeXml(message)));
            data.AppendLine(string.Format("<wp:Count>{0}</wp:Count>", count));
            data.AppendLine("</wp:Tile>");
            data.AppendLine("</wp:Notification>");
            return data.ToString();
        }

        private static string EscapeXml(string value)
        {
            // Null and empty strings pass through unchanged; string.Format renders a null argument
            // as an empty string.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // & is replaced first so the ampersands introduced by later entities are not escaped
            // again. Example: a<b&c becomes a&lt;b&amp;c.
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        static string GetClientGuid()
        {
            // An unset ClientAppGuid falls back to
            // RcseServiceActivationHandler.RcseHubOfficialGuid; the choice is made again on every
            // call.
            if (string.IsNullOrEmpty(ClientAppGuid))
            {
                RcseDebugger.Log("RcseServiceActivationHandler.RcseHubOfficialGuid: " + RcseServiceActivationHandler.RcseHubOfficialGuid);
                return RcseServiceActivationHandler.RcseHubOfficialGuid;
            }
            else
            {
                RcseDebugger.Log("RcseEngine.ClientAppGuid: " + ClientAppGuid);
                return ClientAppGuid;
            }
        }

        static string GetNavigationUri(string navigationUriFromClient)
        {
            if (RcseEngine.IsStrippedNavigationUriFormat())
            {
                RcseDebugger.Log("Use stripped navigation uri");

                if (string.IsNullOrEmpty(navigationUriFromClient))
                {
                    // In the stripped format a missing URI stays empty rather than defaulting to a
                    // page.
                    return string.Empty;
                }

                return navigationUriFromClient;
            }
            else
            {
                if (string.IsNullOrEmpty(navigationUriFromClient))
                {
                    return "app://" + GetClientGuid() + "/_default";
                }

                return "app://" + GetClientGuid() + "/_default#" + navigationUriFromClient;
            }
        }
    }
}
