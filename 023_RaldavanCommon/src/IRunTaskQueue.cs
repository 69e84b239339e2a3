/*
 * Runs one task queue item and returns a task that represents that work.
 */
using System.Threading.Tasks;

namespace Raldavan.Common
{
    public interface IRunTaskQueue<T> where T : TaskQueueItemBase
    {
        Task Run(T taskQueueItem);
    }
}
