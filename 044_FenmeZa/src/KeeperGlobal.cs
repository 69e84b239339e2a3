using System.Diagnostics;

namespace FenmeZa
{
    /// <summary>
    /// What the client shares: its log, written to the debug output.
    /// </summary>
    public static class KeeperGlobal
    {
        public static void KeeperLog(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
