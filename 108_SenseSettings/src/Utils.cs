using System;

namespace SenseSettings
{
    public class Utils
    {
        private const Int32 GDR3_MINIMUM_AK_VERSION = 10491; // Build version of lowest GDR3 device
        /// <summary>
        /// Compares only the OS build number, so any build at or above 10491 counts as GDR3
        /// whatever its major or minor version.
        /// </summary>
        public static bool IsGDR3()
        {
            // Any failure reading the OS version is swallowed and treated as not GDR3.
            try  
            {  
                Int32 buildVersion = System.Environment.OSVersion.Version.Build;
                if (buildVersion >= GDR3_MINIMUM_AK_VERSION) {  
                    return true;    // The device has GDR3 OS
                }
                return false;       // The device does not have GDR3 OS
            }
            catch (System.Exception) {}// OS-version can not be read  
            return false;
        }
    }
}
