// Stands in for the phone's native RCS-e engine component (RcseObaEnginePRT.CRcseEnginePRT). The engine is enabled
// and activated. The messages that it delivers are the lines of the file that PHONE_RCSE names (taken from where the
// program runs), one a line, given to the listener when it starts listening:
//   EVENT|REMOTE|MESSAGE|NICKNAME|SESSIONID
// e.g. 53|+15550100|Are we still on for lunch?|Anna| (a chat message; 74 a group chat invitation with its session
// id, 55 a file, 61 a video share). Each is sent as the engine's ITC data: 25 fields separated by \u0001, an empty
// one as \u0002, in the order that RcseIpcData decodes. Messages sent to the engine, toasts and tiles are recorded
// for the host to print.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PhoneHostRuntime;

namespace RcseObaEnginePRT
{
    public sealed class CRcseEnginePRT
    {
        public static bool IsRCSeEnabled()
        {
            return true;
        }

        public static bool IsAppInstalled(Guid appGuid)
        {
            return true;
        }

        public static bool IsJoynBrandingOn()
        {
            return false;
        }

        /// <summary>The messaging client's version: 2.1.</summary>
        public static int QueryClientMajorVersion()
        {
            return 2;
        }

        public static int QueryClientMinorVersion()
        {
            return 1;
        }

        /// <summary>-1: the engine does not say; the client's version decides.</summary>
        public static int StrippedNavigationUriFormat()
        {
            return -1;
        }

        public static bool RemoveRCSeEnabledKey()
        {
            return true;
        }

        /// <summary>The messaging app has not been started on this phone; the agent's starts are counted in this run.</summary>
        public static bool HasApplicationBeenStarted()
        {
            return false;
        }

        public static void IncrementObaStartTimes()
        {
            obaStartTimes++;
        }

        public static int GetObaStartTimes()
        {
            return obaStartTimes;
        }

        private static int obaStartTimes;

        public static bool IsRCSeActivationDisabled()
        {
            return false;
        }

        public static bool IsRCSeActivationTestTimersEnabled()
        {
            return false;
        }

        public static bool IsRCSeActivationAllowedWhileRoaming()
        {
            return true;
        }

        public void StartListening(IItcReceiver receiver)
        {
            string file = Environment.GetEnvironmentVariable("PHONE_RCSE");
            if (receiver == null || string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            int id = 0;
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split('|');
                string Field(int i) => i < f.Length && f[i].Length > 0 ? f[i] : "\u0002";
                id++;
                string[] tokens = { f[0].Trim(), "\u0002", Field(1), Field(2), "msg" + id, "\u0002", "0", "0", "1", Field(3), "\u0002", "\u0002",
                    "0", "0", "0", "0", "0", "0", "0", "0", "0", id.ToString(), Field(4), "\u0002", "\u0002" };
                receiver.ItcReceived(f[0].Trim(), string.Join("\u0001", tokens), false);
            }
        }

        public void SendItc(string text, bool queueData)
        {
            HostRecords.Add("rcse", "sent " + text.Split('\u0001')[0]);
        }

        public void ShowToast(string appGuid, string navigationUri, string title, string content)
        {
            HostRecords.Add("toast", title + " " + content + " -> " + navigationUri);
        }

        public void UpdateTile(string appGuid, string tileXml)
        {
            XElement tile = XDocument.Parse(tileXml).Descendants().First(e => e.Name.LocalName == "Tile");
            HostRecords.Add("tile", (string)tile.Attribute("Id") + ": " + string.Join(", ", tile.Elements()
                .Where(e => e.Value.Trim().Length > 0).Select(e => e.Name.LocalName + "=\"" + e.Value.Trim() + "\"")));
        }

        public void Close()
        {
        }
    }
}
