/*
 * Picks the call extension by OS version. Versions above 8.0, such as 8.1 or 10.x, get
 * PhoneCallExtension, while 8.0 and lower get PhoneCallExtensionWP8.
 */
using System;

namespace Nokia.SpamFilter.Agent
{
    public class PhoneCallExtensionCreator
    {
        public static IPhoneCallExtension CreatePhoneCallExtensionInstance()
        {
            IPhoneCallExtension instance = null;
            if (PhoneCallAnnotationSupported())
            {
                instance = new PhoneCallExtension();
            }
            else
            {
                instance = new PhoneCallExtensionWP8();
            }

            return instance;
        }

        private static bool PhoneCallAnnotationSupported()
        {
            AgentLog.WriteLogQuickInfo(String.Format("OS version: {0}", Environment.OSVersion.Version.ToString()), true);
            Version osVer = Environment.OSVersion.Version;

            // For example, 8.0 has Major 8 and Minor 0, so it is false; 8.1 passes the second
            // test.
            if ((osVer.Major > 8) || ((osVer.Major == 8) && (osVer.Minor > 0)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
