/*
 * Keeps entries sorted by ascending long priority inside a Fifo's live window, so the head is
 * always the lowest key; remove pops it directly while insert binary-searches and shifts.
 */
using System;
using System.Collections.Generic;

namespace com.prirovel.client.sys.util
{
    public class PriorityQueue
    {
        private Fifo fifo = new Fifo();

        public const int MIN_CAPACITY = 10;

        public virtual bool Empty
        {
            get
            {
                return fifo.Empty;
            }
        }

        /// <summary>
        /// Equal keys go after existing ones, so ties keep arrival order; e.g. with [3,3,5] a new 3
        /// lands at offset 2. Returns the offset from the head, 0 meaning a new minimum. A full
        /// array is shuffled first so one more entry fits.
        /// </summary>
        public virtual int insert(long priority, object objval)
        {
            if (fifo.limit >= fifo.contents.Length)
            {
                fifo.shuffle();
            }
            int lo = fifo.next;
            int hi = fifo.limit;
            while (lo < hi)
            {
                int mid = (lo + hi - 1) >> 1;
                Ele ele0 = (Ele)fifo.contents[mid];
                if (priority >= ele0.priority)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            // Array.Copy handles the overlapping ranges, opening one slot at lo.
            System.Array.Copy(fifo.contents, lo, fifo.contents, lo + 1, fifo.limit - lo);
            Ele ele = new Ele();
            ele.objval = objval;
            ele.priority = priority;
            fifo.contents[lo] = ele;
            fifo.limit++;
            return lo - fifo.next;
        }

        public virtual long peekPriority()
        {
            if (fifo.limit <= fifo.next)
            {
                // -1 marks an empty queue.
                return -1;
            }
            Ele ele = (Ele)fifo.contents[fifo.next];
            return ele.priority;
        }

        public virtual object remove()
        {
            Ele ele = (Ele)fifo.remove();
            if (ele == null)
            {
                return null;
            }
            return ele.objval;
        }

        internal class Ele
        {
            internal long priority;
            internal object objval;
        }
    }
}
