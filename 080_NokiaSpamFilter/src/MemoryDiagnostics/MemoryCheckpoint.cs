/*
 * Holds a labelled memory usage reading that only code in the same assembly can create and that
 * stays unchanged afterwards.
 */
using System.IO.IsolatedStorage;

namespace MemoryDiagnostics
{
  public class MemoryCheckpoint
  {
    internal MemoryCheckpoint(string text, long memoryUsage)
    {
      this.Text = text;
      this.MemoryUsage = memoryUsage;
    }

    public string Text
    {
      get;
      private set;
    }

    public long MemoryUsage
    {
      get;
      private set;
    }
  }
}
