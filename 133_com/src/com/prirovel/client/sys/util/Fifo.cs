/*
 * Queues objects in one array window from next (head) to limit (one past the tail); remove
 * advances next and add appends at limit, and when the end is reached shuffle compacts, doubles or
 * shrinks the array. PriorityQueue works on the same fields directly to keep a sorted window.
 */
using System;

namespace com.prirovel.client.sys.util
{
    public class Fifo
    {
        public const int MIN_CAPACITY = 32;

        internal object[] contents;
        internal int next;
        internal int limit;

        public Fifo()
        {
            contents = new object[MIN_CAPACITY];
            next = 0;
            limit = 0;
        }

        public virtual bool Empty
        {
            get
            {
                return next == limit;
            }
        }

        public virtual void add(object elt)
        {
            object[] c = contents;
            int l = limit;
            if (l < c.Length)
            {
                c[l] = elt;
                limit = l + 1;
            }
            else
            {
                shuffle();
                add(elt);
            }
        }

        /// <summary>
        /// Returns null when empty, so a stored null cannot be told apart from an empty queue.
        /// </summary>
        public virtual object remove()
        {
            int l = limit;
            int n = next;
            if (l > n)
            {
                object[] c = contents;
                object r = c[n];
                c[n] = null; // allow GC
                next = n + 1;
                return r;
            }
            return null;
        }

        /// <summary>
        /// With capacity 32, free is 4 and highWater 28: 28 or more live items move into a 64-slot
        /// array, fewer are slid down to index 0 and the vacated slots cleared, and an empty queue
        /// above 32 slots halves.
        /// </summary>
        internal void shuffle()
        {
            object[] contents0 = contents;
            int limit0 = limit;
            int next0 = next;
            int used = limit0 - next0;
            int capacity = contents0.Length;
            int free = capacity / 8; // reserve in-queue operations
            int highWater = capacity - free;
            if (used >= highWater)
            {
                object[] t1 = new object[capacity << 1];
                System.Array.Copy(contents0, next0, t1, 0, used);
                contents = t1;
            }
            else
            {
                if (used > 0)
                {
                    System.Array.Copy(contents0, next0, contents0, 0, used);
                    // Slots below max(next0, used) hold either moved items or entries already
                    // nulled by remove, so only the rest need clearing.
                    for (int n = next0 > used ? next0 : used; n < capacity; n++)
                    {
                        contents0[n] = null;
                    }
                }
                else
                {
                    if (capacity > MIN_CAPACITY)
                    {
                        contents = new object[capacity / 2];
                    }
                }
            }
            next = 0;
            limit = used;
        }
    }
}
