/*
 * Keeps a bounded, first-in first-out window of statistics in one LinkedList<Object>, used either
 * for fragment download statistics or for decoder statistics. The matching Init call creates the
 * list and sets the capacity mSz, and it must come before any Add or read. An instance serves one
 * family only, because reads and clears cast entries to that family's type. Add appends at the
 * tail and evicts the head once the count exceeds mSz. The fragment reads give the mean or newest
 * download rate, and the decoder read gives the percentage of frames dropped across the window.
 */
namespace FileMgr
{
    using System;
    using System.Collections.Generic;
    using ElvaZo;
    using MKCommon;

    /*
        Sliding window of fragment download and
        decoder statistics.
    */
    public class MK_FltWnd
    {
        /* Filters. */
        public LinkedList<Object> mList;
        /// <summary>
        /// Capacity: after each Add the list holds at most mSz entries; with mSz 0 the entry just
        /// added is evicted at once, so the window stays empty.
        /// </summary>
        public uint mSz;

        /*
            Fragment statistics methods.
        */

        /*
                MK_FragStatWnd_Init.
        */
        public void MK_FragStatWnd_Init(uint aSz)
        {
            mList = new LinkedList<Object>();
            mSz = aSz;
        }

        /*
                MK_FragStatWnd_Clear.
        */
        void MK_FragStatWnd_Clear()
        {
            LinkedListNode<Object> node = null;
            MK_FragStat frag = null;

            while (null != (node = mList.First))
            {
                frag = (MK_FragStat)node.Value;
                // Fragment entries are copies owned by the window, so each is destroyed before its
                // node is removed.
                frag.MK_FragStat_Destroy();
                mList.RemoveFirst();
            }
        }

        /*
                MK_FragStatWnd_Destroy.
        */
        public void MK_FragStatWnd_Destroy()
        {
            MK_FragStatWnd_Clear();
        }

        /*
            FragStat methods.
        */

        /*
                MK_FragStatWnd_Add.
        */
        public int MK_FragStatWnd_Add(ref MK_FragStat aStat)
        {
            MK_FragStat fragCopy = null;
            LinkedListNode<Object> node = null;

            /* Create an entry in the window for debugging,
                and resilient post-run analysis. */
            fragCopy = new MK_FragStat();
            // The window stores a new MK_FragStat filled by aStat.MK_FragStat_Copy rather than
            // aStat itself, and it destroys that copy on eviction or clear.
            aStat.MK_FragStat_Copy(ref fragCopy);

            mList.AddLast(new LinkedListNode<Object>(fragCopy));

            /* If at capacity... */
            if (mSz < mList.Count)
            {
                if (null != (node = mList.First))
                {
                    fragCopy = (MK_FragStat)node.Value;
                    fragCopy.MK_FragStat_Destroy();
                    mList.RemoveFirst();
                }
            }

            return MKResult.MK_S_OK;
        }

        /*
                MK_FragStatWnd_MeanDwldRate.
        */
        public uint MK_FragStatWnd_MeanDwldRate()
        {
            uint downloads = 0;
            uint idx = 0;

            foreach (MK_FragStat frag in mList)
            {
                // idx counts every node, null ones included, so nulls enter the divisor; rates
                // 300, 500 and 700 give 1500 / 3 = 500, and integer division truncates any
                // remainder.
                idx++;

                if (null != frag)
                {
                    ElvaZo.Log.MK_LOGTRAC("<BA> Supported bit rate {0} for idx {1}",
                        new Object[] { frag.MK_FragStat_Stat().MK_Stat_Rate(), idx });
                    downloads += frag.mStat.mRate.mRate;
                }
            }

            // An empty window returns 0 instead of dividing by zero.
            if (0 == idx)
            {
                return 0;
            }

            return downloads / idx;
        }

        /*
                MK_FragStatWnd_CurDwldRate.
        */
        public uint MK_FragStatWnd_CurDwldRate()
        {
            LinkedListNode<Object> node = null;
            MK_FragStat frag = null;

            // The tail holds the most recent Add, so this returns the latest fragment's rate; an
            // empty window or a null entry gives 0.
            if (0 != mList.Count)
            {
                if (null != (node = mList.Last))
                {
                    if (null != (frag = (MK_FragStat)node.Value))
                    {
                        return frag.mStat.mRate.mRate;
                    }
                }
            }

            return 0;
        }

        /*
            Decoder Statistics methods.
        */

        /*
                MK_DecStatWnd_Init.
        */
        public void MK_DecStatWnd_Init(uint aSz)
        {
            mList = new LinkedList<Object>();
            mSz = aSz;
        }

        /*
                MK_DecStatWnd_Clear.
        */
        void MK_DecStatWnd_Clear()
        {
            LinkedListNode<Object> node = null;

            while (null != (node = mList.First))
            {
                if (null != node.Value)
                {
                    node.Value = null;
                }
                mList.RemoveFirst();
            }
        }

        /*
                MK_DecStatWnd_Destroy.
        */
        public void MK_DecStatWnd_Destroy()
        {
            MK_DecStatWnd_Clear();
        }

        /*
                MK_DecStatWnd_Add.
        */
        public int MK_DecStatWnd_Add(ref MK_BAStat aStat)
        {
            LinkedListNode<Object> node = null;

            // Unlike the fragment window, the reference in aStat is stored without a copy, and
            // clear and eviction only drop references rather than destroying the objects.
            mList.AddLast(new LinkedListNode<Object>(aStat));

            /* If at capacity... */
            if (mSz < mList.Count)
            {
                if (null != (node = mList.First))
                {
                    node.Value = null;
                    mList.RemoveFirst();
                }
            }

            return MKResult.MK_S_OK;
        }

        /*
                MK_DecStatWnd_MeanDropped.
        */
        public uint MK_DecStatWnd_MeanDropped()
        {
            MK_BAStat bastatOld = null;
            MK_BAStat bastatNew = null;
            double diffDState = 0;
            double diffTotal = 0;

            if (null != mList.First && null != mList.Last)
            {
                bastatOld = (MK_BAStat)mList.First.Value;
                bastatNew = (MK_BAStat)mList.Last.Value;

                if (null != bastatOld && null != bastatNew)
                {
                    // The differences run between the newest and oldest entries: oldest at 10
                    // dropped of 1000 total and newest at 40 of 1600 give 30 / 600, which is 5
                    // percent. With one entry both ends are the same object, so both differences
                    // are 0 and the result is 0.
                    diffDState = bastatNew.MK_BAStat_GetDroppedFrames() - bastatOld.MK_BAStat_GetDroppedFrames();
                    diffTotal = bastatNew.MK_BAStat_GetTotalFrames() - bastatOld.MK_BAStat_GetTotalFrames();
                }
            }

            // A zero total difference returns 0 rather than dividing; the percentage is truncated
            // by the uint cast, so 5.9 becomes 5.
            return (uint)((0 != diffTotal) ? 100*((double)diffDState / (double)diffTotal) : 0);
        }

    }
}
