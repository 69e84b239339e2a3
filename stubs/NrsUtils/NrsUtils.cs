// Stands in for the phone's native NrsUtils helper: DWORD values of the machine registry by their native paths
// (\Registry\Machine\System\...), read from the registry file that the NrsRuntime stand-in reads (the key without
// \Registry\Machine\). Writes go back into that file (see CNrsRuntime) and are recorded for the host as
// [registry] KEY\NAME = VALUE.
using System;
using System.Collections.Generic;
using NrsRuntime;
using PhoneHostRuntime;

public static class NrsUtils
{
    private const string MachineRoot = @"\Registry\Machine\";
    private static readonly Dictionary<string, uint> written = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);

    public static uint GetRegValue(string path, string valueName, out uint value)
    {
        string key = Key(path);
        lock (written)
        {
            if (written.TryGetValue(key + "\\" + valueName, out value))
                return 0;
        }
        CNrsRuntime registry = new CNrsRuntime();
        if (!registry.FindRegDwordValue(key, valueName))
        {
            value = 0;
            return 2;
        }
        value = registry.GetRegDwordValue(key, valueName);
        return 0;
    }

    public static uint SetRegValue(string path, string valueName, uint value)
    {
        lock (written) written[Key(path) + "\\" + valueName] = value;
        new CNrsRuntime().SetRegDwordValue(Key(path), valueName, value);
        HostRecords.Add("registry", Key(path) + "\\" + valueName + " = " + value);
        return 0;
    }

    private static string Key(string path)
    {
        return path.StartsWith(MachineRoot, StringComparison.OrdinalIgnoreCase) ? path.Substring(MachineRoot.Length) : path;
    }
}
