/*
 * A task queue runner that also picks which queued item runs next.
 */
using System.Collections.Generic;
using System.Windows.Threading;

namespace Raldavan.Common
{
    public interface IRunNextTaskQueue<T> : IRunTaskQueue<T> where T : TaskQueueItemBase
    {
        T GetNext(Queue<T> queue);
    }
}
