/*
 * Fixed-capacity statistics record in three groups. Buffer: sizes with minimum, safe and threshold
 * levels. Variants: up to sixteen named entries with rates, plus the current name. Rate: current,
 * mean and maximum rate with a byte count. Each array is allocated once with sixteen slots, and a
 * count says how many slots are valid. Accessors return 0 or null for indexes at or past that
 * count, and Copy writes into the target's existing arrays instead of sharing them.
 */
using System;

namespace MKCommon {
  public class MK_Stat {
    /// <summary>
    /// mBuf.mCnt must stay at or below this, or Copy and MK_Stat_BufSz index past the array.
    /// </summary>
    private static UInt32 _MK_D_BUF_SZ_MAX = 16;
    /// <summary>
    /// mVar.mCnt must stay at or below this for the same reason in Copy, Destroy and the variant
    /// accessors.
    /// </summary>
    private static UInt32 _MK_D_VAR_MAX = 16;

    /// <summary>
    /// A struct, so mBuf holds these fields inline; only the mBufSz array is a shared reference,
    /// which Copy avoids by copying elements.
    /// </summary>
    public struct Buf {
      public UInt32[] mBufSz;

      public UInt32 mCnt;
      public UInt32 mSafe;
      public UInt32 mMin;
      public UInt32 mThs;
    }
    public struct Rate {
      public UInt32 mRate;
      public UInt32 mMean;
      public UInt32 mMax;
      public UInt32 mBytes;
    }
    public struct Var {
      public string[] mName;
      public UInt32[] mRate;

      public UInt32 mCnt;
      public string mCur;
    }

    public Buf  mBuf;
    public Var  mVar;
    public Rate mRate;

    /// <summary>
    /// Only the arrays are allocated; every count and level starts at zero.
    /// </summary>
    public MK_Stat() {
      mBuf.mBufSz = new UInt32[_MK_D_BUF_SZ_MAX];
      mVar.mName = new string[_MK_D_VAR_MAX];
      mVar.mRate = new UInt32[_MK_D_VAR_MAX];
    }

    /// <summary>
    /// Clears only the variant names and the current name; counts, sizes and rates stay, so
    /// MK_Stat_VarCnt still reports the old count afterwards.
    /// </summary>
    public void MK_Stat_Destroy() {
      uint i = 0;

      for (i = 0; i < mVar.mCnt; i++)
        mVar.mName[i] = null;

      mVar.mCur = null;
    }

    /// <summary>
    /// aTo's arrays must be at least as long as this record's counts, as they are in any instance
    /// built by the constructor. String values are copied as references.
    /// </summary>
    public void MK_Stat_Copy(ref MK_Stat aTo) {
      uint i = 0;

      // Buffer stats
      aTo.mBuf.mCnt = mBuf.mCnt;
      for (i = 0; i < mBuf.mCnt; i++)
        aTo.mBuf.mBufSz[i] = mBuf.mBufSz[i];
      aTo.mBuf.mMin = mBuf.mMin;
      aTo.mBuf.mSafe = mBuf.mSafe;
      aTo.mBuf.mThs = mBuf.mThs;

      // Var stats
      aTo.mVar.mCnt = mVar.mCnt;
      for (i = 0; i < mVar.mCnt; i++) {
        aTo.mVar.mName[i] = mVar.mName[i];
        aTo.mVar.mRate[i] = mVar.mRate[i];
      }
      aTo.mVar.mCur = mVar.mCur;

      // Rate stats
      aTo.mRate.mRate = mRate.mRate;
      aTo.mRate.mMean = mRate.mMean;
      aTo.mRate.mMax = mRate.mMax;
      aTo.mRate.mBytes = mRate.mBytes;
    }

    public UInt32 MK_Stat_BufCnt() { return mBuf.mCnt; }
    /// <summary>
    /// Example: with mCnt 3, index 2 returns the third size and index 3 returns 0.
    /// </summary>
    public UInt32 MK_Stat_BufSz(UInt32 aIdx) {
      if (aIdx >= mBuf.mCnt)
        return 0;
      return mBuf.mBufSz[aIdx];
    }
    public UInt32 MK_Stat_BufMin() { return mBuf.mMin; }
    public UInt32 MK_Stat_BufSafe() { return mBuf.mSafe; }
    public UInt32 MK_Stat_BufThs() { return mBuf.mThs; }

    public UInt32 MK_Stat_VarCnt() { return mVar.mCnt; }
    public string MK_Stat_VarName(UInt32 aIdx) {
      if (aIdx >= mVar.mCnt)
        return null;
      return mVar.mName[aIdx];
    }
    public UInt32 MK_Stat_VarRate(UInt32 aIdx) {
      if (aIdx >= mVar.mCnt)
        return 0;
      return mVar.mRate[aIdx];
    }
    public string MK_Stat_VarCur() {
      return mVar.mCur;
    }

    public UInt32 MK_Stat_Rate() { return mRate.mRate; }
    public UInt32 MK_Stat_RateMean() { return mRate.mMean; }
    public UInt32 MK_Stat_RateMax() { return mRate.mMax; }
    public UInt32 MK_Stat_Bytes() { return mRate.mBytes; }
  }
}
