// Stand-in for the phone's Windows.System.Threading.WorkItemPriority (Windows Runtime); present so the parts'
// using directive for this namespace resolves.
namespace Windows.System.Threading
{
    public enum WorkItemPriority
    {
        Low = -1,
        Normal = 0,
        High = 1
    }
}
