// Stands in for the phone's native first-use registry component: what the variant left to deploy is read
// from the registry file that the NrsRuntime stand-in reads (PHONE_REGISTRY, else phone.reg), as DWORD
// counts below the variant's key, for example:
//   [Software\OEM\Nokia\MultiVariant]
//   "PendingTiles"=dword:00000002
//   "PendingApps"=dword:00000001
// Marking the SIM note shown is a registry write of the device: it is written there and recorded for the host to print.
using NrsRuntime;
using PhoneHostRuntime;

namespace Nokia.FUE.WinPRTRegistry
{
    public sealed class CWinPRTRegistry
    {
        private const string VariantKey = @"Software\OEM\Nokia\MultiVariant";

        private readonly CNrsRuntime registry = new CNrsRuntime();

        public bool HasTiles()
        {
            return Count("PendingTiles") > 0;
        }

        public bool HasApps()
        {
            return Count("PendingApps") > 0;
        }

        public void SetSimNoteShown()
        {
            registry.SetRegDwordValue(VariantKey, "SimNoteShown", 1);
            HostRecords.Add("registry", VariantKey + "\\SimNoteShown=1");
        }

        private uint Count(string valueName)
        {
            return registry.FindRegDwordValue(VariantKey, valueName) ? registry.GetRegDwordValue(VariantKey, valueName) : 0;
        }
    }
}
