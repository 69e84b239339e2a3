/*
 * Wraps an awaited task so test logging can record how long it took or how much app memory changed
 * meanwhile, then returns its result unchanged. Measuring starts when the extension is called, not
 * when the task began. The generic timing overload and the memory overload log through
 * TransferAgent.LogForTest, prefixed with taskId.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ixnotia.Locker.WP8.Common
{
    public static class TaskExtensions
    {
        public static async Task TimeTaskForTest(this Task task, string taskId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            await task;

            stopwatch.Stop();
        }

        public static async Task<T> TimeTaskForTest<T>(this Task<T> task, string taskId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var result = await task;

            stopwatch.Stop();
            TransferAgent.LogForTest(String.Format("{0} Duration {1} ElapsedMilliseconds", taskId, stopwatch.ElapsedMilliseconds));

            return result;
        }

        public static async Task<T> TrackMemoryForTest<T>(this Task<T> task, string taskId)
        {
            var beforeMem = Microsoft.Phone.Info.DeviceStatus.ApplicationCurrentMemoryUsage;
            var result = await task;
            // Can be negative if memory was freed during the await, and counts anything else the
            // app allocated meanwhile.
            var afterMem = Microsoft.Phone.Info.DeviceStatus.ApplicationCurrentMemoryUsage - beforeMem;
            TransferAgent.LogForTest(string.Format("{0} Task MemoryUsage {1}", taskId, Ixnotia.Locker.Converters.ByteConverters.FormatBytes(afterMem)));
            return result;
        }
    }
}
