// Stands in for the phone's UI message loop: a queue of actions plus timers, pumped by the host (PhoneHost, tests).
// Time is the real clock plus an offset the host may advance, so timers can be run without waiting.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherLoop
    {
        private static readonly DispatcherLoop current = new DispatcherLoop();
        private readonly object sync = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        private TimeSpan offset = TimeSpan.Zero;
        private Thread thread;

        public static DispatcherLoop Current { get { return current; } }

        /// <summary>The loop's clock: what timers are due against.</summary>
        public DateTime Now { get { lock (sync) return DateTime.UtcNow + offset; } }

        /// <summary>The "UI thread": the one the host attached; until one is attached, every thread has access.</summary>
        public Thread Thread { get { return thread; } }

        /// <summary>Makes the calling thread the UI thread (Dispatcher.CheckAccess is true only there).</summary>
        public void AttachToCurrentThread() { thread = Thread.CurrentThread; }

        public void Enqueue(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");
            lock (sync) queue.Enqueue(action);
        }

        public int PendingCount { get { lock (sync) return queue.Count; } }

        internal void AddTimer(DispatcherTimer timer) { lock (sync) if (!timers.Contains(timer)) timers.Add(timer); }
        internal void RemoveTimer(DispatcherTimer timer) { lock (sync) timers.Remove(timer); }

        /// <summary>Runs the queued actions (also those they queue) and the timers that are due; returns how many ran.</summary>
        public int Pump()
        {
            int ran = 0;
            while (true)
            {
                Action action = null;
                lock (sync) if (queue.Count > 0) action = queue.Dequeue();
                if (action == null)
                {
                    DispatcherTimer due = NextDueTimer(Now);
                    if (due == null) break;
                    action = due.FireAndReschedule;
                }
                action();
                ran++;
                if (ran > 100000) break;
            }
            return ran;
        }

        /// <summary>Moves the loop's clock forward by the span, running the timers due on the way in order.</summary>
        public int Advance(TimeSpan span)
        {
            DateTime end = Now + span;
            int ran = Pump();
            while (true)
            {
                DispatcherTimer next = EarliestTimer();
                if (next == null || next.DueTime > end) break;
                lock (sync)
                {
                    TimeSpan step = next.DueTime - Now;
                    if (step > TimeSpan.Zero) offset += step;
                }
                ran += Pump();
            }
            lock (sync)
            {
                TimeSpan rest = end - Now;
                if (rest > TimeSpan.Zero) offset += rest;
            }
            return ran + Pump();
        }

        private DispatcherTimer EarliestTimer()
        {
            lock (sync)
            {
                DispatcherTimer best = null;
                foreach (DispatcherTimer t in timers) if (best == null || t.DueTime < best.DueTime) best = t;
                return best;
            }
        }

        private DispatcherTimer NextDueTimer(DateTime now)
        {
            lock (sync)
            {
                DispatcherTimer best = null;
                foreach (DispatcherTimer t in timers)
                {
                    if (t.DueTime <= now && (best == null || t.DueTime < best.DueTime)) best = t;
                }
                return best;
            }
        }
    }
}
