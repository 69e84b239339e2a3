/*
 * Keeps a count of temporary contacts in a text file in the app's local folder, handing every read
 * and change to CWin32Prt along with that file's path. Each operation runs inside the same lock,
 * so calls made through one instance do not overlap on the file. Most operations log that they
 * were called and the count that resulted.
 */
using Nokia.SpamFilter.Win32Prt;
using Windows.Storage;
using Nokia.SpamFilter.Common;

namespace Nokia.SpamFilter.Agent {
  internal class TempContactsCounter {
    /// <summary>
    /// Built once per process from the current app's local folder, so every instance uses this same
    /// path.
    /// </summary>
    private static readonly string TempContactsCountFilePath = ApplicationData.Current.LocalFolder.Path + "\\__tempcontactscount.txt";

    /// <summary>
    /// Each instance has its own lock, so it orders only calls made through the same counter
    /// object.
    /// </summary>
    private object _lockTempContactsCountFile = new object();

    public int ReadTempContactsCount() {
      AgentLog.WriteLogQuickInfo("TempContactsCounter: TempContactsCount", true);
      int ret = 0;
      lock (_lockTempContactsCountFile) {
        ret = CWin32Prt.ReadTempContactsCount(TempContactsCountFilePath);
      }
      AgentLog.WriteLogQuickInfo(string.Format("TempContactsCounter: Count: {0}", ret), true);
      return ret;
    }

    public int IncreaseTempContactsCount() {
      AgentLog.WriteLogQuickInfo("TempContactsCounter: IncreaseTempContactsCount", true);
      int ret = 0;
      lock (_lockTempContactsCountFile) {
        // Returns the count that CWin32Prt reports after the change, logging it first.
        ret = CWin32Prt.IncreaseTempContactsCount(TempContactsCountFilePath);
      }
      AgentLog.WriteLogQuickInfo(string.Format("TempContactsCounter: After increasement: {0}", ret), true);
      return ret;
    }

    public int DecreaseTempContactsCount() {
      AgentLog.WriteLogQuickInfo("TempContactsCounter: DecreaseTempContactsCount", true);
      int ret = 0;
      lock (_lockTempContactsCountFile) {
        ret = CWin32Prt.DecreaseTempContactsCount(TempContactsCountFilePath);
      }
      AgentLog.WriteLogQuickInfo(string.Format("TempContactsCounter: After decreasement: {0}", ret), true);
      return ret;
    }

    public void ZeroTempContactsCount() {
      AgentLog.WriteLogQuickInfo("TempContactsCounter: ZeroTempContactsCount", true);
      lock (_lockTempContactsCountFile) {
        CWin32Prt.ZeroTempContactsCount(TempContactsCountFilePath);
      }
    }

    public bool FileExists() {
      lock (_lockTempContactsCountFile) {
        TxtFileOperationResult result = CWin32Prt.IsFileExist(TempContactsCountFilePath);
        // Reports only the Success flag of the existence check, logging it before returning.
        AgentLog.WriteLogQuickInfo(string.Format("TempContactsCounter: FileExists -> {0}", result.Success), true); return result.Success;
      }
    }

    public void RemoveFile() {
      lock (_lockTempContactsCountFile) {
        CWin32Prt.RemoveFile(TempContactsCountFilePath);
      }
    }
  }
}
