/*
 * Keeps an ordered, fixed-capacity list of up to 256 variants with a current index, and picks
 * among them. MK_Variants_Prev and MK_Variants_Next walk down or up from a given index to the
 * nearest variant that is enabled and passes MK_Variant_RateAllowed for a limit. MK_Variants_Cur
 * keeps the stored index when it qualifies and otherwise falls back to MK_Variants_Prev. The other
 * methods add, count, index and destroy entries or pass constraints on to every variant.
 */
using System;

using HC = MKCommon;

namespace FileMgr
{
    public class MK_Variants
    {
        public static uint      MK_VARIANTS_MAX  = 256;

        private HC.MK_Variant[] mList;
        private UInt32          mCnt;
        private UInt32          mIdx;


        /// <summary>
        /// Ctor
        /// </summary>
        public MK_Variants()
        {
            mList    = new HC.MK_Variant[MK_VARIANTS_MAX];
            mCnt     = 0;
            mIdx     = 0;
        }

        public void MK_Variants_Destroy()
        {

            for (uint i = 0; i < mCnt; i++)
            {
                // Each stored variant is destroyed, since the list owns what MK_Variants_Add was
                // given.
                mList[i].MK_Variant_Destroy();
                mList[i]     = null;
            }

            mCnt             = 0;
            mIdx             = 0;
        }


        /**
        * Add variant.
        * 
        * @param    Variant.  Takes ownership.
        * @return   Result
        **/
        public int MK_Variants_Add(HC.MK_Variant aVar)
        {
            if (aVar != null)
            {
                if (mCnt < MK_VARIANTS_MAX)
                {
                    mList[mCnt]  = aVar;
                    mCnt++;
                    return ElvaZo.MKResult.MK_S_OK;
                }
                // A full list gives the file manager's no-variant code, while a null variant gives
                // the generic failure.
                return FileMgr.Result.MK_E_FILEMGR_NOVARAVAIL;
            }
            return ElvaZo.MKResult.MK_E_FAIL;
        }

        public UInt32 MK_Variants_Cnt()
        {
            return mCnt;
        }
        public UInt32 MK_Variants_Idx()
        {
            return mIdx;
        }

        public int MK_Variants_SetIdx(UInt32 aIdx)
        {
            // The index must name an existing entry; an out-of-range value leaves mIdx unchanged.
            if (aIdx < mCnt)
            {
                mIdx = aIdx;
                return ElvaZo.MKResult.MK_S_OK;
            }
            return (FileMgr.Result.MK_E_FILEMGR_NOVARAVAIL);
        }

        public HC.MK_Variant MK_Variants_GetVar(UInt32 aIdx)
        {
            return aIdx < mCnt ? mList[aIdx] : null;
        }


        /**
        * Choose previous enabled variant.
        * 
        * @return   true or false.
        **/
        public bool MK_Variants_Prev(UInt32 aMax, UInt32 aCurIdx, ref UInt32 aOutIdx)
        {
            HC.MK_Variant       v       = null;
            UInt32              i;


            if (aCurIdx == 0)
            {
                return false;
            }

            i   = aCurIdx - 1;
            while ((v = MK_Variants_GetVar(i)) != null)
            {
                if (v.MK_Variant_IsEnabled() && v.MK_Variant_RateAllowed(aMax))
                {
                    aOutIdx = i;
                    return true;
                }
                // At index 0 the unsigned decrement wraps to UInt32.MaxValue, where
                // MK_Variants_GetVar returns null and ends the loop. Example: from aCurIdx 3, with
                // variant 2 disabled and variant 1 allowed, aOutIdx becomes 1.
                i--;
            }


            // If we've gotten this far, there's no variant...

            return false;
        }
        public bool MK_Variants_Next(UInt32 aMax, UInt32 aCurIdx, ref UInt32 aOutIdx)
        {
            HC.MK_Variant       v       = null;
            UInt32              i;


            // Starting from the count or beyond, nothing follows; otherwise the scan runs upward
            // until MK_Variants_GetVar returns null at mCnt.
            if (MK_Variants_Cnt() == aCurIdx)
            {
                return false;
            }

            i   = aCurIdx + 1;
            while ((v = MK_Variants_GetVar(i)) != null)
            {
                if (v.MK_Variant_IsEnabled() && v.MK_Variant_RateAllowed(aMax))
                {
                    aOutIdx = i;
                    return true;
                }
                i++;
            }


            // If we've gotten this far, there's no variant...

            return false;
        }
        public bool MK_Variants_Cur(UInt32 aMax, ref UInt32 aOutIdx)
        {
            HC.MK_Variant       v       = null;
            UInt32              idx;


            // Our index is good, i.e., enabled?

            idx     = MK_Variants_Idx();
            v       = MK_Variants_GetVar(idx);
            
            // As a fallback only indices below the stored one are searched, never above; when none
            // qualifies the result is false and aOutIdx is untouched.
            if (v != null && v.MK_Variant_IsEnabled() && v.MK_Variant_RateAllowed(aMax))
            {
                aOutIdx = idx;
                return true;
            }


            // Or, find the next available going back...

            return MK_Variants_Prev(aMax, idx, ref aOutIdx);
        }

        public UInt32 MK_Variants_CntEnabled()
        {
            UInt32      i;
            UInt32      v       = 0;

            // Counts enabled variants only, without the rate check the pickers use.
            lock (this)
            {
                for (i = 0; i < MK_Variants_Cnt(); i++)
                {
                    if (MK_Variants_GetVar(i).MK_Variant_IsEnabled())
                    {
                        v++;
                    }
                }
            }

            return v;
        }

        public void MK_Variants_ApplyConstraints(String[] aKeys, Int32[] aOps, String[] aVals, UInt32 aN)
        {
            UInt32      i;

            for (i = 0; i < MK_Variants_Cnt(); i++)
            {
                // Every variant gets the same parallel key, operator and value arrays of aN
                // entries.
                MK_Variants_GetVar(i).MK_Variant_ApplyConstraints(aKeys, aOps, aVals, aN);
            }
        }
    }

}
