namespace Raldavan.Common
{
    /// <summary>
    /// An item of a task queue, which an IRunTaskQueue runs.
    /// </summary>
    public abstract class TaskQueueItemBase
    {
    }
}
