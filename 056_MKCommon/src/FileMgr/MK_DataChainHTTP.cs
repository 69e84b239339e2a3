/*
 * Downloads fragmented MP4 media over HTTP for the player, feeds each response into the container
 * parser held by mBase, and chooses between bitrate variants from measured download rate, buffer
 * depth and decoder drop statistics. Control starts in MK_DataChainHTTP_Open, which queues the
 * first request. The parser's file-box callbacks then set up tracks and variants and rewrite the
 * current item's URL in place to point at the next fragment. Each completed fragment updates the
 * statistics and either queues the next request through MK_DataChainHTTP_RequestFunc or parks on
 * mRequest until MK_DataChainHTTP_EnableEvtCtrl releases it. HTTP failures reach
 * _StateChangeDelegate, which detaches the data callback into mLastFunc and hands the request to
 * the redirect, not-found or timed-retry paths. The fields mLastReq, mLastFunc and the current
 * item's URL are shared by all of these paths, so each path relies on the others leaving them
 * consistent.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

using ContainerParser;
using MKNet.HTTP;
using DRM;
using MKInitConfig;
using ElvaZo;
using MKPlayer;
using MKCommon;

namespace FileMgr
{
  /// <summary>
  /// The fields used here without a declaration (mBase, mBA, mConfig, mHTTPClient, mCtrl, mLastReq,
  /// mRequest, mSig, mFragStat, Env) come from the base type _MK_DataChainHTTP. The data delegates
  /// run when the HTTP client delivers bytes, while RequestFunc and RetryFunc run when mCtrl
  /// executes pushed calls.
  /// </summary>
  public class MK_DataChainHTTP : _MK_DataChainHTTP 
  {

    /// <summary>
    /// Holds the data callback that was detached from a failing request, so
    /// MK_DataChainHTTP_RetryFunc can reattach it when the same request is queued again. The
    /// HandleError warning also logs its method name.
    /// </summary>
    private MKNet.HTTP.Request.EntityInDelegate mLastFunc;
    /// <summary>
    /// Set by MK_DataChainHTTP_RequestFunc when the URL carries CONTINUE_CMD.
    /// MK_DataChainHTTP_ResFunc_Continue clears it on its first data chunk, after resetting the
    /// container parser once for the new file.
    /// </summary>
    private Boolean mResetContainerParser;

    /// <summary>
    /// Header name paired with the configured user-agent string in
    /// _MK_DataChainHTTP_InitHTTPClient.
    /// </summary>
    private static String MK_HTTP_USER_AGENT = "User-Agent";
    /// <summary>
    /// Lowest file version, checked per component by _MK_DataChainHTTP_CheckFileVersion, at which
    /// the SUVA box is used for variant setup instead of the BNDW box.
    /// </summary>
    private static Int32 MK_RES_SWITCH_FILE_VERSION_MAJOR = 4;
    private static Int32 MK_RES_SWITCH_FILE_VERSION_MINOR = 0;
    private static Int32 MK_RES_SWITCH_FILE_VERSION_BUGFIX = 0;

    /// <summary>
    /// Installed on every queued request as OnStateChange. It maps the state to a label for the log
    /// and checks for failure only in the Receiving and Completed states, because a failed response
    /// such as 401 may never reach the data callback.
    /// </summary>
    private void _StateChangeDelegate(MKNet.HTTP.Request aReq)
    {
      String aDesc = "";
      String aRStr = "";
      MKNet.HTTP.RequestState state = aReq.State;
      switch (state)
      {
        case MKNet.HTTP.RequestState.Idle:
          aRStr = "Idle";
          break;
        case MKNet.HTTP.RequestState.Pending:
          aRStr = "Pending";
          break;
        case MKNet.HTTP.RequestState.Sending:
          aRStr = "Sending";
          break;
        case MKNet.HTTP.RequestState.Waiting:
          aRStr = "Waiting";
          break;
        case MKNet.HTTP.RequestState.Receiving:
          aRStr = "Receiving";
          // Handle errors here since we don't always get a callback for responses that fail, e.g. 401 Unauthorized etc
          if (MKResult.MK_FAIL(aReq.Result))
          {
            Log.MK_LOGDBG("Got {0:x} in Receiving state - Result: {1:x}, Readable: {2}", aReq.ResponseCode, aReq.Result, MKNet.MKResult.GetResultDesc(aReq.Result, ref aDesc));
            // The callback is detached before error handling, so later chunks of this failed
            // response are not parsed; MK_DataChainHTTP_RetryFunc reattaches it from mLastFunc.
            mLastFunc = aReq.OnEntityIn;
            aReq.OnEntityIn = null;
            MK_DataChainHTTP_StateChange_HandleError(aReq);
          }
          break;
        case MKNet.HTTP.RequestState.Finalizing:
          aRStr = "Finalizing";
          break;
        case MKNet.HTTP.RequestState.Completed:
          aRStr = "Completed";

          // Handle errors here since we don't always get a callback for responses that fail, e.g. 401 Unauthorized etc
          if (MKResult.MK_FAIL(aReq.Result) && MKResult.MK_E_CNCL != aReq.Result)
          {
            // In the Completed state a cancellation is not treated as an error, so requests
            // cancelled by Seek, Step or stop do not trigger a retry.
            mLastFunc = aReq.OnEntityIn;
            aReq.OnEntityIn = null;

            MK_DataChainHTTP_StateChange_HandleError(aReq);
          }

          break;
      }
      // These three log lines run for every state change, including after an error has already
      // been dispatched.
      Log.MK_LOGDBG("<DataChainHTTP> HTTP State: {0}", aRStr);
      Log.MK_LOGDBG("<DataChainHTTP> HTTP Result: {0:x}, Readable: {1}", aReq.Result, MKNet.MKResult.GetResultDesc(aReq.Result, ref aDesc));
      Log.MK_LOGDBG("<DataChainHTTP> HTTP Request Response code: {0:x}", aReq.ResponseCode);
    }

    /// <summary>
    /// Logs transfer statistics only for a completed request. Overhead is total bytes minus entity
    /// bytes; for example, 10500 bytes sent for a 10000-byte entity gives 500 bytes, or 5%.
    /// </summary>
    private void LogHTTPStatus(MKNet.HTTP.Request aReq)
    {
      if (MKNet.HTTP.RequestState.Completed == aReq.State)
      {
        Log.MK_LOGDBG(" -> Req.RequestEntityLength = {0}", aReq.RequestEntityLength);
        Log.MK_LOGDBG(" -> Req.RequestEntitySent = {0}", aReq.RequestEntitySent);
        Log.MK_LOGDBG(" -> Req.BytesSent = {0}", aReq.BytesSent);

        Int64 SendOverhead = aReq.BytesSent - aReq.RequestEntitySent;
        // When no entity bytes were sent, 100 is logged as the percentage instead of dividing by
        // zero.
        Log.MK_LOGDBG(" -> Req.SentOverhead = {0}, {1}%", SendOverhead, 0 != aReq.RequestEntitySent ? 100 * SendOverhead / aReq.RequestEntitySent : 100);

        Int32 nSendTime = (aReq.LastSend - aReq.FirstSend);
        Log.MK_LOGDBG(" -> Req.SendTime = {0}ms", nSendTime);

        // Bytes times 8 divided by elapsed milliseconds gives kbit/s; for example, 250000 bytes
        // over 1000 ms gives 2000 kbit/s. A zero or negative elapsed time logs 0.
        Int64 nSendBandwidth = (0 < nSendTime) ? (aReq.BytesSent * 8) / nSendTime : 0;
        Log.MK_LOGDBG(" -> Req.SendBandwidth = {0}kbit/s ({1}kb/s)", nSendBandwidth, nSendBandwidth / 8);

        Log.MK_LOGDBG(" -> Req.ResponseEntityLength = {0}", aReq.ResponseEntityLength);
        Log.MK_LOGDBG(" -> Req.ResponseEntityReceived = {0}", aReq.ResponseEntityReceived);
        Log.MK_LOGDBG(" -> Req.BytesReceived = {0}", aReq.BytesReceived);

        Int64 ReceiveOverhead = aReq.BytesReceived - aReq.ResponseEntityReceived;
        Log.MK_LOGDBG(" -> Req.ReceivedOverhead = {0}, {1}%", ReceiveOverhead, 0 != aReq.ResponseEntityReceived ? 100 * ReceiveOverhead / aReq.ResponseEntityReceived : 100);

        Int32 nReceiveTime = (aReq.LastReceive - aReq.FirstReceive);
        Log.MK_LOGDBG(" -> Req.ReceiveTime = {0}ms", nReceiveTime);

        Int64 nReceiveBandwidth = (0 < nReceiveTime) ? (aReq.BytesReceived * 8) / nReceiveTime : 0;
        Log.MK_LOGDBG(" -> Req.ReceiveBandwidth = {0}kbit/s ({1}kb/s)", nReceiveBandwidth, nReceiveBandwidth / 8);
      }
    }



    /// <summary>
    /// Every asynchronous failure in this class is reported through the event controller this way,
    /// because the data callbacks return void.
    /// </summary>
    private void _MK_DataChainHTTP_ReportError(Int32 aErr)
    {
      mCtrl.MK_EvtCtrl_ReportEvtErr(aErr);
    }

    /// <summary>
    /// Returns the fragment URL of the current item, or null when there is no item or no URL. This
    /// URL object is mutated in place by redirect, seek, bandwidth adaptation and the file-box
    /// callbacks.
    /// </summary>
    private MK_Url _MK_DataChainHTTP_GetUrl()
    {
      MK_FragItem Item = null;
      MK_Url Url = null;

      if (null != (Item = MK_DataChainHTTP_GetCurItem()))
        if (null != (Url = Item.MK_FragItem_GetFragUrl()))
          return Url;

      return null;
    }

    /// <summary>
    /// Returns null when no environment object has been supplied.
    /// </summary>
    private String _MK_DataChainHTTP_GetEnvVar(String aKey)
    {
      if (null == Env)
        return null;

      return Env.MK_Env_GetVar(aKey);
    }

    /// <summary>
    /// Returns MK_E_FAIL instead of throwing when no environment object exists.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SetEnvVar(String aKey, String aVal)
    {
      if (null == Env)
        return ElvaZo.MKResult.MK_E_FAIL;

      return Env.MK_Env_SetVar(aKey, aVal);
    }

    /// <summary>
    /// Builds the query string for the outgoing URL from the configured key and value lists. A
    /// configured value that equals one of three environment variable names acts as a placeholder
    /// and is replaced by the current value of that variable.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SetQuery(MK_Url aUrl)
    {
      Int32 lRes = Result.MK_S_OK;

      string[] vals = new string[MK_Net_Config.QueryParams._MK_MAXQUERY];
      UInt32 idx = 0;
      for (idx = 0; idx < mConfig.mNetwork.mQueryParams.mCnt; idx++)
      {
        // For example, a configured value equal to Env._MK_ENV_AVG_BUF_SZ is replaced by the
        // average buffer size string stored by _MK_DataChainBase_SetQueryVal_AVG_BUF_SZ.
        if (string.Compare(mConfig.mNetwork.mQueryParams.mVals[idx], Env._MK_ENV_AVG_BUF_SZ) == 0)
        {
          vals[idx] = Env.MK_Env_GetVar(Env._MK_ENV_AVG_BUF_SZ);
        }
        else if (string.Compare(mConfig.mNetwork.mQueryParams.mVals[idx], Env._MK_ENV_EST_DL_SPEED) == 0)
        {
          vals[idx] = Env.MK_Env_GetVar(Env._MK_ENV_EST_DL_SPEED);
        }
        else if (string.Compare(mConfig.mNetwork.mQueryParams.mVals[idx], Env._MK_ENV_NETWORK_TYPE) == 0)
        {
          vals[idx] = Env.MK_Env_GetVar(Env._MK_ENV_NETWORK_TYPE);
        }
        else
        {
          vals[idx] = mConfig.mNetwork.mQueryParams.mVals[idx];
        }
      }

      // Only the first mCnt entries of the keys and vals arrays are used. The vals array is sized
      // by _MK_MAXQUERY, so mCnt must not exceed it.
      aUrl.MK_Url_SetQuery(mConfig.mNetwork.mQueryParams.mKeys, vals, mConfig.mNetwork.mQueryParams.mCnt);

      // Clears the temporary values after the URL has taken them.
      for (idx = 0; idx < mConfig.mNetwork.mQueryParams.mCnt; idx++)
      {
        vals[idx] = null;
      }

      return lRes;
    }

    /// <summary>
    /// Uses only the first configured interface. It sets the maximum rate used by bandwidth
    /// adaptation and records the interface name as the network type that query placeholders can
    /// read.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SetIFs()
    {
      if (0 < mConfig.MK_FileConfig_GetIfsCnt())
      {
        String Name = null;
        String[] IfKeys = mConfig.MK_FileConfig_GetIfsNames();
        UInt32[] IfRates = mConfig.MK_FileConfig_GetIfsRates();

        // mMaxRate is cleared before the name check, so when the first interface name is null the
        // maximum rate stays 0 and MK_E_FAIL is returned.
        mBA.mMaxRate = 0;
        if (null != (Name = IfKeys[0]))
        {
          mBA.mMaxRate = IfRates[0];
          Log.MK_LOGDBG("Interface: {0} Max rate: {1}", Name, mBA.mMaxRate);
          Env.MK_Env_SetVar(Env._MK_ENV_NETWORK_TYPE, Name);
          return MKResult.MK_S_OK;
        }
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Serialises aUrl into a GET request and hands it to the HTTP client. Query and interface
    /// updates are applied to aUrl first, so every request carries current values.
    /// </summary>
    private Int32 _MK_DataChainHTTP_QueueReq(MK_Url aUrl, MKNet.HTTP.Request.EntityInDelegate aRFunc, Object aRObj)
    {
      Int32 lRes = Result.MK_S_OK;
      String Url = null;
      MKNet.HTTP.Request Req = null;
      Log.MK_LOGTRAC("_MK_DataChainHTTP_QueueReq Enter");
      if (null == mHTTPClient)
        return Result.MK_E_FAIL;

      // Failures of the query and interface steps are only logged; they never stop the request.
      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SetQuery(aUrl)))
        Log.MK_LOGWARN("Failed to set query parameters: {0:x}", lRes);

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SetIFs()))
        Log.MK_LOGWARN("Failed to set current interface limitations: {0:x}", lRes);
      // Reset so that the warnings above do not turn into the method's result.
      lRes = Result.MK_S_OK;
      
      // When the URL cannot be written, nothing is queued and the method still returns success.
      if (null != (Url = aUrl.MK_Url_Write()))
      {
        if (null != (Req = new MKNet.HTTP.Request(MKNet.HTTP.RequestMethod.GET, Url)))
        {
          // The request is built from a string, so later changes to aUrl, such as MK_Url_Nullify
          // in _MK_DataChainHTTP_HandleNotFound, do not affect it.
          Req.OnEntityIn = aRFunc;
          Req.OnStateChange = _StateChangeDelegate;
          // Only fragment requests become mLastReq. _MK_DataChainHTTP_ResFunc schedules the next
          // download only for the request stored here, and retries re-queue it.
          mLastReq = aUrl.MK_Url_IsFragment() ? Req : null;

          // Let's add some debug info on the outgoing request
          Log.MK_LOGDBG("Queuing request: {0}", Url);

          mHTTPClient.QueueRequest(Req);
        }
      }
      Log.MK_LOGTRAC("_MK_DataChainHTTP_QueueReq Leave");
      return lRes;
    }

    /// <summary>
    /// Returns the smallest buffer size over all non-null tracks, or 0 when there are no tracks.
    /// Bandwidth adaptation uses this, so the least-filled track decides.
    /// </summary>
    private UInt64 _MK_DataChainHTTP_GetMinBufferSize()
    {
      MK_Track Track = null;
      UInt64 min = Int64.MaxValue;
      UInt64 time = 0L;
      UInt32 i = 0;
      for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
      {
        if (null != (Track = mBase._MK_DataChainBase_GetTrack(i)))
        {
          if (min > (UInt64)Track.MK_Track_BufferSize())
            min = time = (UInt64)Track.MK_Track_BufferSize();
        }
      }

      // The starting value acts as a sentinel: if no track lowered it, 0 is returned.
      if (Int64.MaxValue != min)
        return min;

      return 0;
    }

    /// <summary>
    /// Averages track buffer sizes. Example: buffers of 4 and 6 units over two tracks give 5.
    /// </summary>
    private UInt64 _MK_DataChainHTTP_GetMeanBufferSize()
    {
      MK_Track Track = null;
      UInt64 sum = 0L;
      UInt32 i = 0;
      for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
      {
        if (null != (Track = mBase._MK_DataChainBase_GetTrack(i)))
        {
          sum += (UInt64)Track.MK_Track_BufferSize();
        }
      }

      // i has run to the full track count, so null tracks count in the divisor but add nothing to
      // the sum; 0 tracks returns 0.
      if (0 >= i)
        return 0L;

      UInt64 mean = sum / i;

      return mean;
    }

    /// <summary>
    /// Fills aStat with the variant names and rates, the current variant name, each track's buffer
    /// size, the configured buffer limits and the rate figures. It is used for the periodic
    /// statistics callback, the per-fragment window and each new fragment's stat. The arrays in
    /// aStat must have room for the variant and track counts.
    /// </summary>
    private Int32 _MK_DataChainHTTP_GenerateStat(ref MK_Stat aStat)
    {
      MK_Track Track = null;
      Int64 aTicks = 0;
      UInt32 i = 0;
      MK_Variant MKVariant = null;

      aStat.mVar.mCnt = mBA.mVar.MK_Variants_Cnt();
      for (i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        if (null != (MKVariant = mBA.mVar.MK_Variants_GetVar(i)))
        {
          aStat.mVar.mName[i] = MKVariant.mName;
          aStat.mVar.mRate[i] = MKVariant.mRate;
        }
      }

      // The current name is looked up by the variant list's index, so it is only filled when that
      // index points at a variant.
      if (null != (MKVariant = MK_DataChainHTTP_GetCurVariant()))
        aStat.mVar.mCur = aStat.mVar.mName[mBA.mVar.MK_Variants_Idx()];

      aStat.mBuf.mCnt = (UInt32)mBase._MK_DataChainBase_GetTrackCnt();
      for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
      {
        if (null != (Track = mBase._MK_DataChainBase_GetTrack(i)))
        {
          aTicks = Track.MK_Track_BufferSize();
          // Buffer sizes and the configured limits below are rescaled with MK_Time_Scale by 1000/1
          // before being stored as 32-bit values.
          aStat.mBuf.mBufSz[i] = (UInt32)Time.MK_Time_Scale(aTicks, 1000, 1, false);
        }
      }
      aStat.mBuf.mMin = (UInt32)Time.MK_Time_Scale(mConfig.MK_FileConfig_GetBufferMin(), 1000, 1, false);
      aStat.mBuf.mThs = (UInt32)Time.MK_Time_Scale(mConfig.MK_FileConfig_GetBufferThs(), 1000, 1, false);
      aStat.mBuf.mSafe = (UInt32)Time.MK_Time_Scale(mConfig.MK_FileConfig_GetBufferSafe(), 1000, 1, false);

      // The mean comes from the sliding window that MK_DataChainHTTP_Update_FragStat feeds; the
      // instantaneous rate and byte count come from the current fragment.
      aStat.mRate.mMean = mBA.mWnd.MK_FragStatWnd_MeanDwldRate();
      aStat.mRate.mRate = mFragStat.mStat.mRate.mRate;
      aStat.mRate.mMax = mBA.mMaxRate;
      aStat.mRate.mBytes = mFragStat.mStat.mRate.mBytes;

      return ElvaZo.MKResult.MK_S_OK;
    }

    /// <summary>
    /// Rebuilds the current fragment's statistics and appends them to the sliding window. The
    /// window's mean download rate is what the variant switching in _MK_DataChainHTTP_Switch
    /// compares against thresholds.
    /// </summary>
    private Int32 MK_DataChainHTTP_Update_FragStat()
    {
      Int32 lRes = ElvaZo.MKResult.MK_S_OK;
      mFragStat.mStat.MK_Stat_Destroy();
      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_GenerateStat(ref mFragStat.mStat)))
      {
        ElvaZo.Log.MK_LOGERR("_MK_DataChainHTTP_GenerateStat failed {0:x}", lRes);
        return lRes;
      }
      if (MKResult.MK_FAIL(lRes = mBA.mWnd.MK_FragStatWnd_Add(ref mFragStat)))
      {
        ElvaZo.Log.MK_LOGERR("MK_FragStatWnd_Add failed {0:x}", lRes);
        return lRes;
      }
      return MKResult.MK_S_OK;
    }

    private Int32 MK_DataChainHTTP_Update_ItemStat()
    {
      // Running mean over fragments. For example, a mean of 1000 over 3 fragments plus a new 2000
      // gives (3000 + 2000) / 4 = 1250, and the count becomes 4.
      mBase.mItemStat.mStat.mRate.mRate = ((mBase.mItemStat.mStat.mRate.mRate * mBase.mItemStat.mNumFrags) + mFragStat.mStat.mRate.mRate) / (mBase.mItemStat.mNumFrags + 1);
      mBase.mItemStat.mStat.mRate.mBytes += mFragStat.mStat.mRate.mBytes;
      mBase.mItemStat.mNumFrags++;
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Pushes one fragment-start event, built from mFragStat, into each track's sample queue, so
    /// downstream consumers see where a fragment begins.
    /// </summary>
    private Int32 _MK_DataChainHTTP_AddFragStart()
    {
      MK_SampleEvt_FragStart SampleEvt = null;
      UInt32 i = 0;
      MK_Track Track = null;
      
      Log.MK_LOGDBG("Pushed Frag Start: Num {0}", mFragStat.mNum);
      for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
      {
        if (null != (Track = mBase._MK_DataChainBase_GetTrack(i)))
        {
          SampleEvt = new MK_SampleEvt_FragStart(ref mFragStat);
          Track.MK_Track_AddSample(SampleEvt);
        }
      }
      return MKResult.MK_S_OK;
    }

    private Int32 _MK_DataChainHTTP_AddFragEnd()
    {
      MK_SampleEvt_FragEnd SampleEvt = null;
      MK_Track Track = null;
      UInt32 i = 0;

      // mFragStat.mUrl is set by the fragment callback, so no end marker is pushed until a
      // fragment-start has been recorded.
      if (null != mFragStat.mUrl)
      {
        Log.MK_LOGDBG("Pushed Frag End: Num {0}", mFragStat.mNum);
        for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
        {
          if (null != (Track = mBase._MK_DataChainBase_GetTrack(i)))
          {
            SampleEvt = new MK_SampleEvt_FragEnd(ref mFragStat);
            Track.MK_Track_AddSample(SampleEvt);
          }
        }
      }
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Marks the current variant as deleted after the server reported it missing, then checks
    /// whether any variant is still enabled. MK_E_HTTP_NOT_FOUND is returned when bandwidth
    /// adaptation is off or no enabled variant remains.
    /// </summary>
    private Int32 MK_DataChainHTTP_DisableVariant()
    {
      MK_Variant Var = null;
      Boolean aEnabled = false;

      // disable current variant
      if(null != (Var = MK_DataChainHTTP_GetCurVariant()))
      {
        Var.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Deleted);
        // Without bandwidth adaptation there is nothing else to fall back to, so not-found is
        // returned right after the current variant is disabled.
        if (!mConfig.MK_FileConfig_UseBA())
        return Result.MK_E_HTTP_NOT_FOUND;
      }

      // With no current variant the method goes straight to this scan.
      for(UInt32 i=0; i<mBA.mVar.MK_Variants_Cnt(); i++)
      {
        if(null!=(Var = mBA.mVar.MK_Variants_GetVar(i)) && Var.MK_Variant_IsEnabled()) 
        {
          aEnabled = true;
          break;
        }
      }

      if (false == aEnabled)
        return  Result.MK_E_HTTP_NOT_FOUND;

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Tries to move to higher-rate variants. Each candidate must leave the buffer above the safe
    /// level and have a mean download rate above its rate scaled by aUpper percent. The climb stops
    /// at the first candidate that fails or at the first accepted one whose resolution differs from
    /// the starting variant. It returns MK_S_OK when the index was moved and MK_S_COND when it
    /// stayed.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SwitchUp(UInt32 aRate, UInt32 aMean, UInt32 aMax, Int64 aBufSz, Int64 aSafe, UInt32 aUpper)
    {
      Int32 lRes = Result.MK_S_COND;
      UInt32 aIdx = 0, aOldIdx = 0;

      MK_Variant aVar;
      MK_Variant aCur = null;
      UInt32 aKbit = 0;

      if(null != (aCur = MK_DataChainHTTP_GetCurVariant()))
      {
        // When decoder statistics are in use, no upswitch happens until the current variant has
        // reported at least one decoded frame.
        if (mConfig.MK_FileConfig_Video_DecStatUse()) 
        {
          if (0 == aCur.mDecStat.MK_BAStat_GetTotalFrames()) 
          {
            Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchUp: No switch due to that no BAStat is available for variant {0}", aCur.MK_Variant_GetName());
            return MKResult.MK_S_COND;
          }

          Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchUp: BAStat is available for variant {0}", aCur.MK_Variant_GetName());

        }
      }
      else
      {  
         Log.MK_LOGERR("_MK_DataChainHTTP_SwitchUp: No starting variant available");
        return MKResult.MK_E_FAIL;
      }


      // MK_Variants_Next yields the next candidate allowed under aMax; if there is none, the
      // method keeps the current variant.
      if (!mBA.mVar.MK_Variants_Next(aMax, aOldIdx = mBA.mVar.MK_Variants_Idx(), ref aIdx))
        return MKResult.MK_S_COND;

      // aOldIdx is only written to the index when some candidate passes, because lRes stays
      // MK_S_COND otherwise.
      aOldIdx = aIdx;

      while(null != (aVar = mBA.mVar.MK_Variants_GetVar(aIdx)) && (aKbit=aVar.MK_Variant_GetRate())!=0)
      {
        UInt32 aThs;
        // Threshold in the variant's rate units. Example: a 2000 rate with aUpper 120 gives 2400,
        // so the mean must exceed 2400 to accept it.
        aThs = aKbit*aUpper/100;

        
        Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchUp Check variant {0} Ths {1} (Rate {2})", aVar.MK_Variant_GetName(), aThs, aKbit);

        // Both conditions are strict: a buffer exactly at the safe level or a mean exactly at the
        // threshold stops the climb.
        if(aBufSz > aSafe && aMean > aThs) 
        {
          Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchUp variant {0} is ok", aVar.MK_Variant_GetName());

          aOldIdx = aIdx;
          lRes = Result.MK_S_OK;

          // We only switch between variants that do not change the stream resolution
          // this is to avoid Video Adapter re-initialization during switches, and
          // thus also avoid that the device is blinking.
          if (aVar.MK_Variant_GetVideoWidth()  != aCur.MK_Variant_GetVideoWidth()  || 
              aVar.MK_Variant_GetVideoHeight() != aCur.MK_Variant_GetVideoHeight())
          {
            // The variant with the different resolution has already been accepted in aOldIdx and
            // lRes before this break, so the climb ends on it and goes no further.
            Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchUp: Variant {0} has a different resolution than starting variant {1}. Stopping here..", aVar.MK_Variant_GetName(), aCur.MK_Variant_GetName());
            break;
          }
        }
        else
          break;

        // The next candidate is searched from the last accepted index.
        if (!mBA.mVar.MK_Variants_Next(aMax, aOldIdx, ref aIdx))
          break;
      }

      // The index changes only once, after the loop, so the current variant stays valid while
      // candidates are checked.
      if (Result.MK_OK(lRes))
        mBA.mVar.MK_Variants_SetIdx(aOldIdx);

      return lRes;
    }

    /// <summary>
    /// Walks down from the current variant until one satisfies the rate test for the current buffer
    /// level. It returns MK_S_OK when it moved to a lower variant, or MK_S_COND when the current
    /// variant already passes or no lower variant exists.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SwitchDown(UInt32 aRate, UInt32 aMean, UInt32 aMax, Int64 aBufSz, Int64 aSafe)
    {
      Int32 lRes = Result.MK_S_COND;
      UInt32 aIdx;
      UInt32 aOld;
      MK_Variant aVar;
      UInt32 aKbit = 0;

      aOld = mBA.mVar.MK_Variants_Idx();

      aIdx = aOld;
      while (null != (aVar = mBA.mVar.MK_Variants_GetVar(aIdx)) && (aKbit = aVar.MK_Variant_GetRate()) != 0)
      {
        UInt32 aThs;
        // The threshold uses the configured upper percentage directly, the same factor SwitchUp
        // receives as aUpper.
        aThs = aKbit * mConfig.MK_FileConfig_UpperBA() / 100;

        Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchDown Check variant {0} Ths {1} (Rate: {2})", aVar.MK_Variant_GetName(), aThs, aKbit);

        // The variant is kept when the buffer is below safe and the instantaneous rate reaches the
        // threshold, or when the buffer is above safe and the mean does. Exactly at the safe level
        // it always passes. Example: threshold 2400, buffer below safe and a rate of 1800 means
        // move down.
        if ((aBufSz >= aSafe || aRate >= aThs) && (aBufSz <= aSafe || aMean >= aThs))
          break;

        Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_SwitchDown variant {0} not ok", aVar.MK_Variant_GetName());

        // Stops at the lowest allowed variant; a move made before this point still counts.
        if (!mBA.mVar.MK_Variants_Prev(aMax, aOld, ref aIdx))
          break;

        // After moving, the loop checks the new variant, so the walk ends on the first one that
        // passes.
        aOld = aIdx;
        lRes = Result.MK_S_OK;
      }

      if (Result.MK_OK(lRes))
      {
        mBA.mVar.MK_Variants_SetIdx(aOld);

        Log.MK_LOGDBG("_MK_DataChainHTTP_SwitchDown switch to {0}", this.MK_DataChainHTTP_GetCurVariantName());
      }

      return lRes;
    }

    /// <summary>
    /// Makes sure the current variant is enabled and allowed under aMax before any switching. If it
    /// is not, it moves to the next allowed variant, or else the previous one, and returns
    /// MK_S_COND. It returns MK_E_FILEMGR_NOVARAVAIL when neither exists and MK_E_FAIL when there
    /// is no current variant.
    /// </summary>
    private Int32 _MK_DataChainHTTP_CheckCurVariant(UInt32 aMax)
    {
      MK_Variant Var = null;

      UInt32 aOld = 0;
      if (null != (Var = MK_DataChainHTTP_GetCurVariant()))
      {
        if (Var.MK_Variant_IsEnabled() && Var.MK_Variant_RateAllowed(aMax))
          return Result.MK_S_OK;

        Log.MK_LOGWARN("<BA> Current variant {0} is not enabled/allowed", MK_DataChainHTTP_GetCurVariantName());

        // Higher variants are tried before lower ones when the current variant has become
        // unusable.
        if (mBA.mVar.MK_Variants_Next(aMax, mBA.mVar.MK_Variants_Idx(), ref aOld))
          mBA.mVar.MK_Variants_SetIdx(aOld);
        else if (mBA.mVar.MK_Variants_Prev(aMax, mBA.mVar.MK_Variants_Idx(), ref aOld))
          mBA.mVar.MK_Variants_SetIdx(aOld);
        else
          return Result.MK_E_FILEMGR_NOVARAVAIL;

        Log.MK_LOGDBG("<BA> _MK_DataChainHTTP_CheckCurVariant switch to {0}", MK_DataChainHTTP_GetCurVariantName());

        return Result.MK_S_COND;
      }

      return Result.MK_E_FAIL;
    }

    /// <summary>
    /// One bandwidth-adaptation decision: validate the current variant, try to switch down, and
    /// only if that left the index unchanged try to switch up. So one call can move the variant
    /// down or up, never both.
    /// </summary>
    private Int32 _MK_DataChainHTTP_Switch()
    {
      Int32 lRes = Result.MK_S_OK;

      Int64 aBufSz;
      Int64 aSafe;
      UInt32 aMean;
      UInt32 aMax;
      UInt32 aRate;

      aMax = mBA.mMaxRate;
      aMean = mBA.mWnd.MK_FragStatWnd_MeanDwldRate();

      // The least-filled track's buffer is the figure compared with the safe level.
      aBufSz = (Int64)_MK_DataChainHTTP_GetMinBufferSize();
      aSafe = mConfig.MK_FileConfig_GetBufferSafe();
      aRate = mFragStat.MK_FragStat_Stat().MK_Stat_Rate();

      Log.MK_LOGDBG("BufSz {0} Safe {1}, Rate {2} Mean {3}",
        (UInt32)Time.MK_Time_Scale(aBufSz, 1000, 1, false),
        (UInt32)Time.MK_Time_Scale(aSafe, 1000, 1, false),
        aRate, aMean);

      // A forced move here is not final; the down and up checks below run from the newly chosen
      // variant.
      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_CheckCurVariant(aMax)))
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_CheckCurVariant {0:x}", lRes);
        return lRes;
      }

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SwitchDown(aRate, aMean, aMax, aBufSz, aSafe)))
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_SwitchDown failed {0:x}", lRes);
        return lRes;
      }

      // A non-OK, non-failing result means SwitchDown kept the variant, so an upswitch is
      // considered.
      if (false == MKResult.MK_OK(lRes))
      {
        if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SwitchUp(aRate, aMean, aMax, aBufSz, aSafe, mConfig.MK_FileConfig_UpperBA())))
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_SwitchUp failed {0:x}", lRes);
          return lRes;
        }
      }

      return lRes;
    }

    /// <summary>
    /// Runs the switch decision and then writes the chosen variant name into the current URL, so
    /// the next request fetches that variant.
    /// </summary>
    private Int32 MK_DataChainHTTP_ShiftVariant()
    {
      Int32 lRes = Result.MK_S_OK;
      MK_Url Url = null;
      MK_Variant Var = null;
      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_Switch()))
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_Switch failed {0:x}", lRes);
        return lRes;
      }

      if (null != (Url = _MK_DataChainHTTP_GetUrl()))
        if (null != (Var = MK_DataChainHTTP_GetCurVariant()))
          Url.MK_Url_SetVariant(Var.mName);

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Adaptation runs only when it is enabled in the configuration and variants are known;
    /// otherwise it returns MK_S_OK and the URL is left alone.
    /// </summary>
    private Int32 MK_DataChainHTTP_DoBandwidthAdaptation()
    {
      Int32 lRes = Result.MK_S_OK;
      if (mConfig.MK_FileConfig_UseBA())
      {
        if (0 < mBA.mVar.MK_Variants_Cnt())
        {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_ShiftVariant()))
          {
            Log.MK_LOGERR("<FileMgr> MK_DataChainHTTP_ShiftVariant failed {0:x}", lRes);
            return lRes;
          }
        }
      }
      return lRes;
    }

    /// <summary>
    /// Copies the first H.264 sequence parameter set of both track infos into 1024-byte buffers and
    /// compares them by length, then byte by byte. Sets longer than the buffer are cut by the
    /// getter's limit.
    /// </summary>
    private Boolean _MK_DataChainBase_CompareSPS(MK_TrackInfo aOld, MK_TrackInfo aNew)
    {
      Byte[] aSPSOld = new Byte[1024];
      UInt32 aSPSSzOld = 0;
      Byte[] aSPSNew = new Byte[1024];
      UInt32 aSPSSzNew = 0;

      aSPSSzOld = aOld.MK_TrackInfo_GetH264ConfSPS(0, aSPSOld, 1024);
      aSPSSzNew = aNew.MK_TrackInfo_GetH264ConfSPS(0, aSPSNew, 1024);

      if (aSPSSzOld != aSPSSzNew)
        return false;

      // Only the first aSPSSzOld bytes are compared, which equals the new size after the length
      // check.
      return 0 == Memory.MK_Mem_Cmp(aSPSOld, 0, aSPSNew, 0, aSPSSzOld);
    }

    private Boolean _MK_DataChainBase_ComparePPS(MK_TrackInfo aOld, MK_TrackInfo aNew)
    {
      Byte[] aPPSOld = new Byte[1024];
      UInt32 aPPSSzOld = 0;
      Byte[] aPPSNew = new Byte[1024];
      UInt32 aPPSSzNew = 0;

      aPPSSzOld = aOld.MK_TrackInfo_GetH264ConfPPS(0, aPPSOld, 1024);
      aPPSSzNew = aNew.MK_TrackInfo_GetH264ConfPPS(0, aPPSNew, 1024);

      if (aPPSSzOld != aPPSSzNew)
        return false;

      return 0 == Memory.MK_Mem_Cmp(aPPSOld, 0, aPPSNew, 0, aPPSSzOld);
    }

    private Boolean _MK_DataChainBase_CompareASC(MK_TrackInfo aOld, MK_TrackInfo aNew)
    {
      Byte[] aASCOld = new Byte[1024];
      UInt32 aASCSzOld = 0;
      Byte[] aASCNew = new Byte[1024];
      UInt32 aASCSzNew = 0;

      aASCSzOld = aOld.MK_TrackInfo_GetMP4AConfASC(aASCOld, 1024);
      aASCSzNew = aNew.MK_TrackInfo_GetMP4AConfASC(aASCNew, 1024);

      if (aASCSzOld != aASCSzNew)
        return false;

      return 0 == Memory.MK_Mem_Cmp(aASCOld, 0, aASCNew, 0, aASCSzOld);
    }

    /// <summary>
    /// Decides whether a new track info can be played without reinitialising the decoder. For H.264
    /// it compares width, height, SPS and PPS; for MP4 audio it compares sample rate, channel count
    /// and ASC. Any other format always counts as equal.
    /// </summary>
    private Boolean _MK_DataChainBase_CompareTrackInfo(MK_TrackInfo aOld, MK_TrackInfo aNew)
    {
      if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264 == aOld.mFormat)
      {
        if (aOld.MK_TrackInfo_GetVideoWidth() != aNew.MK_TrackInfo_GetVideoWidth())
        {
          Log.MK_LOGDBG("Width differs. Old: {0} New: {1}", aOld.MK_TrackInfo_GetVideoWidth(), aNew.MK_TrackInfo_GetVideoWidth());
          return false;
        }

        if (aOld.MK_TrackInfo_GetVideoHeight() != aNew.MK_TrackInfo_GetVideoHeight())
        {
          Log.MK_LOGDBG("Height differs. Old: {0} New: {1}", aOld.MK_TrackInfo_GetVideoHeight(), aNew.MK_TrackInfo_GetVideoHeight());
          return false;
        }

        if (false == this._MK_DataChainBase_CompareSPS(aOld, aNew))
        {
          Log.MK_LOGDBG("SPS differs");
          return false;
        }

        if (false == this._MK_DataChainBase_ComparePPS(aOld, aNew))
        {
          Log.MK_LOGDBG("PPS differs");
          return false;
        }
      }
      else if (MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A == aOld.mFormat)
      {
        if (aOld.MK_TrackInfo_GetAudioSampleRate() != aNew.MK_TrackInfo_GetAudioSampleRate())
        {
          Log.MK_LOGDBG("Sample rate differs. Old: {0} New: {1}", aOld.MK_TrackInfo_GetAudioSampleRate(), aNew.MK_TrackInfo_GetAudioSampleRate());
          return false;
        }

        if (aOld.MK_TrackInfo_GetAudioChannels() != aNew.MK_TrackInfo_GetAudioChannels())
        {
          Log.MK_LOGDBG("Channels differs. Old: {0} New: {1}", aOld.MK_TrackInfo_GetAudioChannels(), aNew.MK_TrackInfo_GetAudioChannels());
          return false;
        }

        if (false == this._MK_DataChainBase_CompareASC(aOld, aNew))
        {
          Log.MK_LOGDBG("ASC differs");
          return false;
        }
      }

      // Reached when all checks for the format passed, or when the format is neither H.264 nor MP4
      // audio.
      return true;
    }

    /// <summary>
    /// Returns the first track info of the variant with the requested media type, searching all
    /// MK_TRACKINFO_MAX slots and skipping empty ones; null when none matches.
    /// </summary>
    private MK_TrackInfo _MK_DataChainHTTP_GetInfoForType(MK_Variant aVar, MK_MediaInfo.MK_MediaType aType)
    {
      MK_TrackInfo aInfo = null;
      UInt32 aInfoIdx = 0;

      ElvaZo.MKType.MK_ASSERT(null != aVar);

      for (aInfoIdx = 0; aInfoIdx < MK_Variant.MK_TRACKINFO_MAX; aInfoIdx++)
      {
        if (null != (aInfo = aVar.MK_Variant_GetInfo(aInfoIdx)))
        {
          if (aType == MK_MediaInfo.MK_TrackInfo_GetMediaType(aInfo))
            return aInfo;
        }
      }

      return null;
    }

    /// <summary>
    /// Registered with mBase in the constructor and called when the parser sees new track
    /// parameters. It adds the info to the current variant if that media type is missing, and when
    /// the info differs it replaces the track's internal copy and queues a new-info sample so the
    /// decoder is reconfigured in stream order.
    /// </summary>
    private Int32 _MK_DataChainHTTP_NewInfoCallback(MK_Track aTrack, MK_TrackInfo aNewInfo)
    {
      MK_Variant aVar = null;
      Int32 aRes = MKResult.MK_S_OK;
      MK_SampleEvt_NewInfo aEvt = null;

      // Get the variant for this track. It got added in MK_DataChainHTTP_SetupVariants
      if (null != (aVar = this.MK_DataChainHTTP_GetCurVariant()))
      {
        // Keeps the variant's info set complete for bandwidth adaptation when a media type first
        // appears mid-stream.
        if (null == this._MK_DataChainHTTP_GetInfoForType(aVar, MK_MediaInfo.MK_TrackInfo_GetMediaType(aNewInfo)))
        {
          // This info was not previously in the variant .. add it, to make sure that BA is correct
          Log.MK_LOGDBG("Adding new info for variant {0}", aVar.MK_Variant_GetName());
          aVar.MK_Variant_AddInfo(aNewInfo);
        }

        // Do a comparison between the old active track and the new coming in -- to see if
        // decoder re-initialization is required.
        if (false == this._MK_DataChainBase_CompareTrackInfo(aTrack.mTrackInfoInt, aNewInfo))
        {
          // The old info is destroyed and a copy stored, so the track never shares the parser's
          // instance.
          aTrack.mTrackInfoInt.MK_TrackInfo_Destroy();
          aTrack.mTrackInfoInt = aNewInfo.MK_TrackInfo_Copy();

          if (null != (aEvt = new MK_SampleEvt_NewInfo(aNewInfo)))
          {
            Log.MK_LOGDBG("Adding MK_SampleEvt_NewInfo");
            if (MKResult.MK_FAIL(aRes = aTrack.MK_Track_AddSample(aEvt)))
            {
              Log.MK_LOGERR("MK_Track_AddSample failed in _MK_DataChainBase_HandleInstreamParams {0:x}", aRes);
              return aRes;
            }
          }
        }
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Sets up the chain without opening anything. It sets the environment placeholders to "0",
    /// creates the base chain and the signals, sizes the statistics window from the configured
    /// buffer range, and creates a statistics timer that stays stopped until MK_DataChainHTTP_Play.
    /// </summary>
    public MK_DataChainHTTP(ref MK_FileConfig aConfig, ref MK_ElranexDrmOptions aElranexDrmOptions, MK_Env aEnv)
    {
      Int32 lRes = Result.MK_S_OK;
      UInt32 wndSz = 0;
      ElvaZo.MKType.MK_ASSERT(null != aConfig);

      Env = aEnv;

      // Starting values, so the query placeholders have something to send before the first
      // measurement.
      this._MK_DataChainHTTP_SetEnvVar(Env._MK_ENV_AVG_BUF_SZ, "0");
      this._MK_DataChainHTTP_SetEnvVar(Env._MK_ENV_EST_DL_SPEED, "0");

      mSig = new MK_Signal();
      if (null == (mBase = new MK_DataChainBase(ref aElranexDrmOptions)))
      {
        Log.MK_LOGERR("MK_DataChainBase_Init failed {0:x}", lRes);
        MK_DataChainHTTP_Free();
      }
      else
      {
        // Connects parser track-info changes to _MK_DataChainHTTP_NewInfoCallback.
        mBase.MK_DataChainBase_SetNewInfoFunc(new MK_DataChainBase_NewInfoFunc(this._MK_DataChainHTTP_NewInfoCallback), this);
        
        // Disable switching interface during playback.
        aConfig.mNetwork.mSwitchIF = ElvaZo.MKResult.MK_FALSE;
       
        // The caller's configuration object is changed here: interface switching is forced off for
        // playback.
        mBA.mVar = new MK_Variants();
        
        mBA.mDecStatLast.mDropped = 0;
        mBA.mDecStatLast.mTotal = 0;
        
        // Window size scales with the configured threshold-minus-safe buffer range, divided by the
        // time value from MK_Time_Init(6, 1, false); a result of 0 is raised to 1.
        wndSz = (UInt32)(_MK_DataChainHTTP._MK_BA_FLT_WND_SZ * (aConfig.MK_FileConfig_GetBufferThs() - aConfig.MK_FileConfig_GetBufferSafe()) / Time.MK_Time_Init(6, 1, false));
        mBA.mWnd.MK_FragStatWnd_Init(0 < wndSz ? wndSz : 1);

        mRequest = new MK_Signal();
        mLastReq = null;
        mConfig = aConfig;
        mFileIsEnded = false;
        // Infinite due time and period create the timer stopped; MK_DataChainHTTP_Play starts it.
        mBA.mStatTmr = new Timer(new TimerCallback(this._MK_DataChainHTTP_StatTmrFunc), null, Timeout.Infinite, Timeout.Infinite);
      }
    }

    /// <summary>
    /// Builds one enabled variant per named SUVA entry, with video and audio format, encoding flags
    /// and the key/value parameters of that entry. Entries without a name are skipped. The first
    /// failing add aborts with MK_E_FAIL, keeping the variants added so far.
    /// </summary>
    private Int32 _MK_DataChainHTTP_HandleSuva(ContainerParser.ContainerParser.SuvaBox aSuvaBox)
    {
      UInt32 cnt, k;
      String aName = null;
      MK_Variant Var = null;


      cnt = Elranex.MK_SuvaBox_Cnt(aSuvaBox);
      for(k=0; k<cnt; k++) 
      {
        if(null!=(aName = Elranex.MK_SuvaBox_Name(aSuvaBox, k))) 
        {
          if(null!=(Var = new MK_Variant(Elranex.MK_SuvaBox_Rate(aSuvaBox, k), aName, true))) 
          {
            Var.mVideo.mCodec = Elranex.MK_SuvaBox_VideoCodec(aSuvaBox, k);
            Var.mVideo.mWidth = Elranex.MK_SuvaBox_VideoWidth(aSuvaBox, k);
            Var.mVideo.mHeight = Elranex.MK_SuvaBox_VideoHeight(aSuvaBox, k);
            Var.mAudio.mCodec = Elranex.MK_SuvaBox_AudioCodec(aSuvaBox, k);
            Var.mAudio.mSampleRate = Elranex.MK_SuvaBox_AudioSampleRate(aSuvaBox, k);
            Var.mAudio.mChannels = Elranex.MK_SuvaBox_AudioChannels(aSuvaBox, k);
            Var.mEncodingFlags = Elranex.MK_SuvaBox_EncodingFlags(aSuvaBox, k);

            UInt32 l;
            for (l = 0; l < Elranex.MK_SuvaBox_ParameterCount(aSuvaBox, k); l++)
            {
              // Parameters fill Var.mParams from index 0, so that array must hold ParameterCount
              // entries.
              Elranex.MK_SuvaBox_Parameter(aSuvaBox, k, l, ref Var.mParams[l].mKey , ref Var.mParams[l].mVal);
              Var.mParamCnt ++;
            }

            if (MKResult.MK_FAIL(mBA.mVar.MK_Variants_Add(Var)))
            {
              Log.MK_LOGERR("MK_Variants_Add failed");
              return MKResult.MK_E_FAIL;
            }

            aName = null;
          }
        }
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Builds variants from BNDW entries with only a name and rate; no format details are filled,
    /// unlike the SUVA path.
    /// </summary>
    private Int32 _MK_DataChainHTTP_HandleBndw(ContainerParser.ContainerParser.BndwBox aBndwBox)
    {
      UInt32 cnt, k;
      String aName = null;
      MK_Variant Var = null;

      cnt = Elranex.MK_BndwBox_Cnt(aBndwBox);
      for(k=0; k<cnt; k++) 
      {
        if(null!=(aName = Elranex.MK_BndwBox_Name(aBndwBox, k))) 
        {
          if(null!=(Var = new MK_Variant(Elranex.MK_BndwBox_Rate(aBndwBox, k), aName, false))) 
          {
            if (MKResult.MK_FAIL(mBA.mVar.MK_Variants_Add(Var)))
            {
              Log.MK_LOGERR("MK_Variants_Add failed");
              return MKResult.MK_E_FAIL;
            }
            
            #region [ ElranexStreamingSample ]
            // Debugging
            Log.MK_LOGDBG("<FileMgr><BA> Adding available variant with name {0} and bitrate {1}", Var.mName, Var.mRate);
            #endregion [ ElranexStreamingSample ]

            aName = null;
          }
        }
      }
      
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Adds four equality-style constraints (sample rate, channels, SBR, PS) taken from the current
    /// variant to the configured switch constraints, so only variants with the same audio format
    /// stay enabled. Returns MK_E_FAIL when there is no current variant.
    /// </summary>
    private Int32 _MK_DataChainBase_ApplyAudioFmtConstraints()
    {
      MK_Variant Var = null;

      if (null != (Var = this.MK_DataChainHTTP_GetCurVariant()))
      {
        // Each entry writes key, operator code 4 and value at index mCnt and then increments mCnt.
        // Calling this again appends further entries, and the arrays must have room for them.
        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Audio/SampleRate";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetAudioSampleRate().ToString();

        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Audio/Channels";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetAudioChannels().ToString();

        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Audio/SBR";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetAudioSBR().ToString();

        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Audio/PS";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetAudioPS().ToString();
        return MKResult.MK_S_OK;
      }
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Same pattern as the audio constraints, for video width, height and B-frame setting, which
    /// keeps switching inside the current video format.
    /// </summary>
    private Int32 _MK_DataChainBase_ApplyVideoFmtConstraints()
    {
      MK_Variant Var = null;

      if (null != (Var = this.MK_DataChainHTTP_GetCurVariant()))
      {
        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Video/Width";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetVideoWidth().ToString();

        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Video/Height";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetVideoHeight().ToString();

        mConfig.mNetwork.mSwitchConstraints.mKeys[mConfig.mNetwork.mSwitchConstraints.mCnt] = "Video/B-Frames";
        mConfig.mNetwork.mSwitchConstraints.mOps[mConfig.mNetwork.mSwitchConstraints.mCnt] = 4;
        mConfig.mNetwork.mSwitchConstraints.mVals[mConfig.mNetwork.mSwitchConstraints.mCnt++] = Var.MK_Variant_GetVideoBFrames().ToString();

        return MKResult.MK_S_OK;
      }
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Restricts the variant list to those compatible with the current variant, unless the
    /// configuration allows audio or video format switching. It then applies all switch
    /// constraints, including user-defined ones, and fails with MK_E_FILEMGR_NOVARAVAIL if nothing
    /// remains enabled.
    /// </summary>
    public Int32 MK_DataChainHTTP_ApplyContraints()
    {
      UInt32 i = 0;
      Int32 lRes = MKResult.MK_S_OK;
      
      #region [ ElranexStreamingSample ]
      // Debugging
      
      Log.MK_LOGDBG("<MK_DataChainHTTP_ApplyContraints> Variant list before filtering:");
      for (i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        MK_Variant aMKVariant = mBA.mVar.MK_Variants_GetVar(i);

        Log.MK_LOGDBG("Variant {0} is {1}", aMKVariant.MK_Variant_GetName(), (true == aMKVariant.MK_Variant_IsEnabled()) ? "enabled" : "disabled");
      }
      #endregion [ ElranexStreamingSample ]
       
      // Apply constraints to video variants of what the selected audio can support
      if (false == this.mConfig.MK_FileConfig_Audio_FmtSwitch())
      {
        // Either constraint helper failing, which happens when there is no current variant, aborts
        // before any constraint is applied.
        if (MKResult.MK_FAIL(lRes = _MK_DataChainBase_ApplyAudioFmtConstraints()))
        {
          Log.MK_LOGERR("_MK_DataChainBase_ApplyAudioFmtConstraints failed {0:x}", lRes);
          return MKResult.MK_E_FAIL;
        }
      }

      // Apply constraints to switched resolutions variants based on the currently
      // selected video format. The highest level of resolution switching is that
      // width height should give the same size format.
      if (false == this.mConfig.MK_FileConfig_Video_FmtSwitch())
      {
        if (MKResult.MK_FAIL(lRes = _MK_DataChainBase_ApplyVideoFmtConstraints()))
        {
          Log.MK_LOGERR("_MK_DataChainBase_ApplyVideoFmtConstraints failed {0:x}", lRes);
          return MKResult.MK_E_FAIL;
        }
      }

      //Apply any user defined constrains, e.g. mute audio
      mBA.mVar.MK_Variants_ApplyConstraints(mConfig.mNetwork.mSwitchConstraints.mKeys, mConfig.mNetwork.mSwitchConstraints.mOps, mConfig.mNetwork.mSwitchConstraints.mVals, mConfig.mNetwork.mSwitchConstraints.mCnt);
  
      // Check that something is still enabled, periodic stat wont change the case back later
      if (0 == mBA.mVar.MK_Variants_CntEnabled())
      {
        // Checked here because later periodic statistics cannot re-enable constrained variants.
        Log.MK_LOGERR("No variants available");
        return Result.MK_E_FILEMGR_NOVARAVAIL;
      }

      #region [ ElranexStreamingSample ]
      // Debugging
      Log.MK_LOGDBG("<MK_DataChainHTTP_ApplyContraints> Variant list after filtering:");
      for(i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        MK_Variant aMKVariant = mBA.mVar.MK_Variants_GetVar(i);

        Log.MK_LOGDBG("Variant {0} is {1}", aMKVariant.MK_Variant_GetName(), (true == aMKVariant.MK_Variant_IsEnabled()) ? "enabled" : "disabled");
      }
      #endregion [ ElranexStreamingSample ]

       return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Rebuilds the variant list from the parsed header. SUVA data is used when the file version
    /// passes the check, BNDW data otherwise, and a single variant named from the start URL when
    /// neither box exists. It then selects the variant matching the URL and applies constraints.
    /// The container parser must already exist.
    /// </summary>
    private Int32 MK_DataChainHTTP_SetupVariants()
    {
      ContainerParser.ContainerParser.BndwBox aBndwBox = null;
      ContainerParser.ContainerParser.SuvaBox aSuvaBox = null;
      MK_Variant Var = null;
      UInt32 idx = 0;
      UInt32 i = 0;
      Int32 lRes = MKResult.MK_S_OK;
      MK_Track aTrack = null;

      ElvaZo.MKType.MK_ASSERT(null != mBase.mContainerParser);
      
      // Clears any previous list so variants are never duplicated when this runs again.
      mBA.mVar.MK_Variants_Destroy();
      
      // they should only be present if the stream is fragmented
      if ( true == this._MK_DataChainHTTP_CheckFileVersion() && null != (aSuvaBox = mBase.mContainerParser.MK_ContainerParser_GetSuvaBox()) )
        { if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_HandleSuva(aSuvaBox)))
          { Log.MK_LOGERR("_MK_DataChainHTTP_HandleSuva failed {0:x}", lRes);
            return lRes; }
        }
      else if (null != (aBndwBox = mBase.mContainerParser.MK_ContainerParser_GetBndwBox()))
        { if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_HandleBndw(aBndwBox)))
          { Log.MK_LOGERR("_MK_DataChainHTTP_HandleBndw failed {0:x}", lRes);
            return lRes; }
        }
      else
        { // The server did not include a bndw or suva box in the header information. This usually happens if the
          // file is not .fmp4 or .fmp4.pdl. It could potentially also happen if the header of the file is
          // too small to contain the information. Given that we would not have got this far if that were
          // the case, we disable bitrate switching. We create a variant for the initial url/resource to be able
          // to continue playing without any variants.
          Log.MK_LOGWARN("<FileMgr><BA> There is no BNDW or SUVA box present. Disabling BA and creating variant from start url.");
          // Adaptation is switched off in the shared configuration, so later
          // MK_DataChainHTTP_DoBandwidthAdaptation calls do nothing.
          mConfig.mNetwork.mUseBA = false;
          // Rate 0 for this variant also ends the switch loops, which stop at a rate of 0.
          if (null != (Var = new MK_Variant(0, MK_DataChainHTTP_GetCurItem().MK_FragItem_GetFragUrl().MK_Url_GetVariant(), false)))
            { mBA.mVar.MK_Variants_Add(Var); } }

      // set the right variant to be play, e.g. the chosen start variant
      // also add the available tracks to the available variants
      for(i=0; i<mBA.mVar.MK_Variants_Cnt(); i++)
        { if(null!=(Var = mBA.mVar.MK_Variants_GetVar(i))) 
            { if(_MK_DataChainHTTP_GetUrl().MK_Url_GetVariant().Equals(Var.mName, StringComparison.InvariantCultureIgnoreCase))
                { mBA.mVar.MK_Variants_SetIdx(i);
                  // The URL's variant name, matched case-insensitively, picks the start index.
                  // Every current track's info is attached to that variant for later comparisons;
                  // when several names match, the last one wins.
                  for (idx = 0; idx < mBase._MK_DataChainBase_GetTrackCnt(); idx++)
                    { if (null != (aTrack = mBase._MK_DataChainBase_GetTrack(idx))) 
                         Var.MK_Variant_AddInfo(aTrack.mTrackInfo); } } } }

      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_ApplyContraints()))
      {
        Log.MK_LOGERR("MK_DataChainHTTP_ApplyContraints failed %x", lRes);
        return lRes;
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Replaces the current URL in place with the response Location header; fails when the header
    /// is absent.
    /// </summary>
    private Int32 MK_DataChainHTTP_Redirect(ref MKNet.HTTP.Request aReq)
    {
      String aLoc = null;
      if (null != (aLoc = aReq.ResponseLocation))
      {
        this._MK_DataChainHTTP_GetUrl().MK_Url_Parse(aLoc);
        return MKResult.MK_S_OK;
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Lets the base chain create tracks from the parsed header. Any non-OK result is returned, but
    /// only failures are logged. For live content each track's end time is then cleared to 0.
    /// </summary>
    private Int32 MK_DataChainHTTP_SetupTracks(LinkedList<Object> aTracks)
    {
      Int32 lRes = MKResult.MK_S_OK;
      MK_TrackInfo TrackInfo = null;

      if (!MKResult.MK_OK(lRes = mBase.MK_DataChainBase_SetupTracks(mConfig.mCommon)))
      {
        Log.MK_LOGERRIF(MKResult.MK_FAIL(lRes), "MK_DataChainBase_SetupTracks failed {0:x}", lRes);
        return lRes;
      }

      foreach (MK_Track Track in aTracks) 
      {
        if (null != (TrackInfo = Track.MK_Track_GetInfo()) && MK_DataChainHTTP_IsLive())
          TrackInfo.mEndTime = 0;
      }
      
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Accepts only an item whose written URL is recognised as fragmented, and rejects a URL that
    /// already names a fragment while a non-zero start time is set, because the start position
    /// would be ignored.
    /// </summary>
    private Int32 _MK_DataChainHTTP_VerifyFragItem(ref MK_FragItem aItem)
    {
      MK_Url Url = null;
      String Name;

      if (null == (Name = aItem.MK_FragItem_WriteUrl()) || false == MK_Common.IsFragmented(Name))
      {
        Log.MK_LOGERR("Name {0} is not a fmp4", Name);
        return MKResult.MK_E_NIMPL;
      }

      if (null != (Url = aItem.MK_FragItem_GetFragUrl()) && Url.MK_Url_IsFragment() && 0 != aItem.MK_FragItem_GetStart())
      {
        Log.MK_LOGERR("<DataChainHTTP> Cmd: /{0} requires that start time is zero.", Url.MK_Url_GetCmd());
        return MKResult.MK_E_IARG;
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Recovery for a variant reported missing. It builds the variant list if needed, disables the
    /// current variant, re-runs adaptation to choose another, and re-requests with aRFunc. Any
    /// step's failure stops the chain and is returned.
    /// </summary>
    private Int32 MK_DataChainHTTP_404(MKNet.HTTP.Request.EntityInDelegate aRFunc)
    {
      MK_Url aUrl = null;
      Int32 lRes = MKResult.MK_S_OK;

      // When no variants are known yet, for example right after the BNDW download, they are set up
      // from the parsed header first.
      if (0 == mBA.mVar.MK_Variants_Cnt()) 
      {
        if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_SetupVariants())) 
        {
          Log.MK_LOGERR("MK_DataChainHTTP_SetupVariants failed {0:x}", lRes);
          return lRes;
        }
      }

      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_DisableVariant())) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_DisableVariant returned {0:x}", lRes);
        return lRes;
      }

      if (MKResult.MK_FAIL(lRes = MK_DataChainHTTP_DoBandwidthAdaptation())) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_DoBandwidthAdaptation failed {0:x}", lRes);
        return lRes;
      }

      if (null != (aUrl = this._MK_DataChainHTTP_GetUrl())) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_QueueReq(aUrl, aRFunc, this))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
          return lRes;
        }
      }

      return MKResult.MK_S_OK;
    }
    
    /// <summary>
    /// Data callback for the BNDW request that _MK_DataChainHTTP_HandleNotFound issues. Received
    /// bytes are parsed to learn the variants. When the whole body has arrived and been consumed,
    /// the not-found recovery runs with the open callback, so playback restarts on another variant.
    /// </summary>
    private void MK_DataChainHTTP_ResFunc_Bndw(MKNet.HTTP.Request aReq, Byte[] aBuf, Int32 aOff, Int32 aCnt)
    {
      Int32 lRes = MKResult.MK_S_OK;
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Bndw Enter");
      // The chunk is appended before the result check, so the shared buffer holds it either way.
      mBase.mBuf.WriteAll(aBuf, aOff, aCnt);
      if (MKResult.MK_FAIL(aReq.Result)) 
      {
        this._MK_DataChainHTTP_ReportError(aReq.Result);
        return;
      }
      // A call with no entity bytes received yet returns without parsing.
      if (0 == aReq.ResponseEntityReceived) 
      {
        Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Bndw Leave - null == aBuf");
        return;
      }


      if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ProcessData(ref mBase.mBuf, mBase.mContainerParser))) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_ProcessData failed {0:x}", lRes);
        this._MK_DataChainHTTP_ReportError(lRes);
        return;
      }

      // Recovery starts only after both the full body length arrived and the parser consumed every
      // buffered byte.
      if (aReq.ResponseEntityLength == aReq.ResponseEntityReceived) 
      {
        if (0 == mBase.mBuf.Readable()) 
        {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_404(new MKNet.HTTP.Request.EntityInDelegate(this.MK_DataChainHTTP_ResFunc_Open)))) 
          {
            Log.MK_LOGERR("MK_DataChainHTTP_404 failed {0:x}", lRes);
            this._MK_DataChainHTTP_ReportError(lRes);
            return;
          }
        }
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Bndw Leave");
    }

    /// <summary>
    /// Handles a redirect: it rewrites the current URL from Location and re-queues it with the same
    /// data callback.
    /// </summary>
    private Int32 _MK_DataChainHTTP_HandleFound(ref MKNet.HTTP.Request aReq, MKNet.HTTP.Request.EntityInDelegate aRFunc)
    {
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url Url = null;
      Log.MK_LOGTRAC("_MK_DataChainHTTP_HandleFound Enter");
      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_Redirect(ref aReq))) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_Redirect failed {0:x}", lRes);
        return lRes;
      }
      
      if (null != (Url = _MK_DataChainHTTP_GetUrl())) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_QueueReq(Url, aRFunc, this))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
          return lRes;
        }
      }

      Log.MK_LOGTRAC("_MK_DataChainHTTP_HandleFound Leave");
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Copies the current URL and turns it into a BNDW request by setting BNDW_CMD and clearing the
    /// argument and file name. The copy is returned so the current URL stays untouched.
    /// </summary>
    private MK_Url _MK_DataChainHTTP_CreateBndwUrl()
    {
      MK_Url Url = null;

      if (null != (Url = MK_Url.MK_Url_Copy(this._MK_DataChainHTTP_GetUrl()))) 
      {
        Url.MK_Url_SetCmd(MK_Url.BNDW_CMD);
        Url.MK_Url_SetArg(null);
        Url.MK_Url_SetFilename(null);
      }

      return Url;
    }

    /// <summary>
    /// Not-found handling: with known variants it switches away from the missing one; otherwise it
    /// first fetches the BNDW data, whose callback runs the switch later.
    /// </summary>
    private Int32 _MK_DataChainHTTP_HandleNotFound(MKNet.HTTP.Request.EntityInDelegate aRFunc)
    {
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url Url = null;

      if (0 < mBA.mVar.MK_Variants_Cnt()) 
      {
        return this.MK_DataChainHTTP_404(aRFunc);
      }

      if (null != (Url = this._MK_DataChainHTTP_CreateBndwUrl())) 
      {
        lRes = this._MK_DataChainHTTP_QueueReq(Url, new MKNet.HTTP.Request.EntityInDelegate(this.MK_DataChainHTTP_ResFunc_Bndw), this);
        Log.MK_LOGERRIF(MKResult.MK_FAIL(lRes), "_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
        // Safe to clear right away because _MK_DataChainHTTP_QueueReq built the request from a
        // string.
        Url.MK_Url_Nullify();
        
        return lRes;
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// True only when both sizes are non-zero and equal, so a response of unknown or zero length
    /// never counts as complete.
    /// </summary>
    private Boolean _MK_DataChainHTTP_ReqBodyCompleted(Int64 aBSz, Int64 aBDown)
    {
      return ((0 != aBDown) && (0 != aBSz) && (aBDown == aBSz));
    }

    /// <summary>
    /// A request is complete only when its body is fully downloaded and the shared buffer has been
    /// fully consumed by the parser.
    /// </summary>
    private Boolean _MK_DataChainHTTP_ReqCompleted(ref RBuf aBuf, Int64 aBSz, Int64 aBDown)
    {
      ElvaZo.MKType.MK_ASSERT(null != aBuf);
      return this._MK_DataChainHTTP_ReqBodyCompleted(aBSz, aBDown) && (0 == aBuf.Readable());
    }

    /// <summary>
    /// Reads the current URL, so an item must be set before this is called.
    /// </summary>
    private Boolean _MK_DataChainHTTP_IsFragment()
    {
      return (this._MK_DataChainHTTP_GetUrl().MK_Url_IsFragment());
    }

    /// <summary>
    /// Decides what follows a failed request: redirect, not-found recovery, stop on cancel, or a
    /// timed retry from byte offset aFrom. The HTTP client is reset first, so no other queued
    /// request stays active while recovery runs. MK_E_FAIL is returned for a result that is not a
    /// failure.
    /// </summary>
    private Int32 _MK_DataChainHTTP_ResFunc_HandleError(
      MKNet.HTTP.Request aReq, Int32 aRes, Int64 aFrom, MKNet.HTTP.Request.EntityInDelegate aRFunc)
    {
      Int32 lRes = MKResult.MK_S_OK;
      UInt32 aTimeOut = 1000;

      // Resetting here means a redirect, a new variant or a retry always starts from an empty
      // queue.
      if (null != mHTTPClient)
        mHTTPClient.Reset();

      if (Result.MK_S_HTTP_FOUND == aRes) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_HandleFound(ref aReq, aRFunc))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_HandleFound returned {0:x}", lRes);
          return lRes;
        }

        return MKResult.MK_S_OK;
      }
      
      if (Result.MK_E_HTTP_NOT_FOUND == aRes) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_HandleNotFound(aRFunc))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_HandleNotFound returned {0:x}", lRes);
          return lRes;
        }

        return MKResult.MK_S_OK;
      }

      if (MKResult.MK_E_CNCL == aRes)
      {
        Log.MK_LOGDBG("Request was canceled");
        return MKResult.MK_E_CNCL;
      }

      if (MKResult.MK_FAIL(aRes)) 
      {
        // A server-provided retry delay replaces the 1000 ms default.
        if(0 < aReq.ResponseRetryIn)
          aTimeOut = (UInt32)aReq.ResponseRetryIn;

        Log.MK_LOGWARN(
          "<DataChainHTTP> Handle error for {0}. Result: {1:x}, Retry chunk in: {2} msec", 
          mLastFunc != null ? mLastFunc.Method.Name : "null",
          aRes,
          aTimeOut);
        
        // The same request object is reused; after the reset its range start is moved past the
        // bytes already received, so data is not downloaded twice.
        aReq.Reset();
        Log.MK_LOGDBG("Retry from {0}", aFrom);
        aReq.RequestRangeFrom = aFrom;

        // Stored so MK_DataChainHTTP_RetryFunc re-queues this exact request after the delay.
        mLastReq = aReq;

        Log.MK_LOGDBG("Wait for {0} msec before re-requesteing", aTimeOut);

        // The retry runs through mCtrl after aTimeOut milliseconds rather than immediately in this
        // callback.
        if (MKResult.MK_FAIL(lRes = mCtrl.MK_EvtCtrl_PushCall(new MK_CallFunc(this.MK_DataChainHTTP_RetryFunc), aTimeOut))) 
        {
          Log.MK_LOGERR("<FileMgr> MK_EvtCtrl_PushCall failed {0:x}", lRes);
          return lRes;
        }
        return MKResult.MK_S_OK;
      }
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Runs the parser over the buffered bytes and then lets the base chain turn parsed data into
    /// track samples; parsing must come first so samples exist.
    /// </summary>
    private Int32 _MK_DataChainHTTP_Process(ref RBuf aBuf)
    {
      Int32 lRes = MKResult.MK_S_OK;
      Log.MK_LOGTRAC("_MK_DataChainHTTP_Process Enter");
      if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ProcessData(ref aBuf, mBase.mContainerParser))) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_ProcessData failed {0:x}", lRes);
        return lRes;
      }
      if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ProcessSample())) 
      {
        Log.MK_LOGERR("MK_DataChainBase_ProcessSample failed {0:x}", lRes);
        return lRes;
      }
      Log.MK_LOGTRAC("_MK_DataChainHTTP_Process Leave");
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Allows the next request before the current one finishes when pipelining is enabled and
    /// enough has been downloaded, but only once a fragment number and a measured rate exist.
    /// Example: 800 of 1000 bytes is 80%, which passes a configured value of 75.
    /// </summary>
    private Boolean _MK_DataChainHTTP_Pipeline(Int64 aBSz, Int64 aBDown)
    {
      if (mConfig.mNetwork.mPipelining.mUse &&
          0 != aBSz &&
          (100 * aBDown / aBSz) > mConfig.mNetwork.mPipelining.mVal &&
          0 != mFragStat.mNum &&
          0 < mFragStat.mStat.mRate.mRate) 
          return MKResult.MK_TRUE;

      return MKResult.MK_FALSE;
    }

    /// <summary>
    /// Core handling of a data chunk. It records rate and bytes for the current fragment, parses
    /// the buffered data, and once the request is complete or pipelining allows it, closes the
    /// fragment's statistics and decides whether to fetch the next fragment now or wait for the
    /// buffer to drain.
    /// </summary>
    private Int32 _MK_DataChainHTTP_ResFunc(ref MKNet.HTTP.Request aReq, ref RBuf aBuf, Int64 aBSz, Int64 aBDown)
    {
      Log.MK_LOGTRAC("_MK_DataChainHTTP_ResFunc Enter");
      Int32 lRes = MKResult.MK_S_OK;
      Boolean aReqCompleted = MKResult.MK_FALSE;

      Int32 nReceiveTime = (aReq.LastReceive - aReq.FirstReceive);
      Log.MK_LOGTRAC(" -> Req.ReceiveTime = {0}ms", nReceiveTime);

      // Rate in kbit/s from bytes and milliseconds, as in LogHTTPStatus; for example, 500000 bytes
      // in 2000 ms gives 2000.
      Int64 nReceiveBandwidth = (0 < nReceiveTime) ? (aReq.BytesReceived * 8) / nReceiveTime : 0;
      Log.MK_LOGTRAC(" -> Req.ReceiveBandwidth = {0}kbit/s ({1}kb/s)", nReceiveBandwidth, nReceiveBandwidth / 8);

      #region [ Stats ]
      // Truncated to 32 bits, so byte counts above UInt32.MaxValue wrap.
      mFragStat.mStat.mRate.mBytes = (UInt32)aBDown;
      mFragStat.mStat.mRate.mRate = (UInt32)nReceiveBandwidth;
      #endregion [ Stats ]

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_Process(ref aBuf)))
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_Process failed {0:x}", lRes);
        return lRes;
      }

      // The completion test runs first and its result is kept, because only a completed request
      // closes the fragment statistics below.
      if ((aReqCompleted = this._MK_DataChainHTTP_ReqCompleted(ref aBuf, aBSz, aBDown)) || this._MK_DataChainHTTP_Pipeline(aBSz, aBDown)) 
      {
        Int64 aBufSz = 0;

        if(aReqCompleted)
        {
          Log.MK_LOGDBG("Download completed {0} of {1}.", aBDown, aBSz);
          // Order matters: the window is updated before the end marker, and the item totals are
          // updated after the marker so they include this fragment.
          this.MK_DataChainHTTP_Update_FragStat();
          this._MK_DataChainHTTP_AddFragEnd();
          this.MK_DataChainHTTP_Update_ItemStat();
          // At item end mLastReq is cleared, so neither this method nor Play starts another
          // download.
          if (mBase.MK_DataChainBase_IsItemEnded())
          { mBase.MK_DataChainBase_NotifyEnd();
            mLastReq = null; }
        }

        // Only handle new requests if the one received is the latest one.
        if (aReq == mLastReq) 
        {
          // Runs only for the latest fragment request, so a stale or retried request does not
          // start a second download chain. The least-filled track's buffer decides.
          aBufSz = (Int64)this._MK_DataChainHTTP_GetMinBufferSize();
          // Above the high threshold nothing is queued. A completed request sets mRequest so
          // MK_DataChainHTTP_EnableEvtCtrl can start the next download later; an incomplete one
          // clears it.
          if (aBufSz > mConfig.mCommon.MK_Config_GetBufferThs()) 
          {
            Log.MK_LOGDBG("Buffer size {0:f4} > Buffer high {1:f4} - Pending request",
              Time.MK_Time_ToFP(aBufSz), Time.MK_Time_ToFP(mConfig.mCommon.MK_Config_GetBufferThs()));

            // writer thread should signal when player has resumed and we should retry
            if (aReqCompleted)
              mRequest.MK_Signal_Set(MKResult.MK_S_OK);
            else
              mRequest.MK_Signal_Reset();
          }
          else 
          {
            Log.MK_LOGDBG("Buffer size {0:f4} < Buffer high {1:f4} - Pushing request",
              Time.MK_Time_ToFP(aBufSz), Time.MK_Time_ToFP(mConfig.mCommon.MK_Config_GetBufferThs()));

            // Cleared before requesting, so a stale signal cannot trigger a duplicate request from
            // MK_DataChainHTTP_EnableEvtCtrl.
            this.mRequest.MK_Signal_Reset();

            if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_RequestFunc())) 
            {
              Log.MK_LOGERR("MK_DataChainHTTP_RequestFunc failed {0:x}", lRes);
              return lRes;
            }
          }
        }
      }
      Log.MK_LOGTRAC("_MK_DataChainHTTP_ResFunc Leave");
      return lRes;
    }

    /// <summary>
    /// Bridges the state-change handler to _MK_DataChainHTTP_ResFunc_HandleError. It resumes from
    /// where the failed response stopped, ends quietly on cancel, and resets the client and reports
    /// any other failure.
    /// </summary>
    private void MK_DataChainHTTP_StateChange_HandleError(MKNet.HTTP.Request aReq)
    {
      Int32 lRes = MKResult.MK_S_OK;
      // The retry offset is the range start plus entity bytes already received. Example: a request
      // from 1000 that received 500 bytes resumes at 1500; with nothing received it resumes at
      // 1000.
      Log.MK_LOGTRAC("MK_DataChainHTTP_StateChange_HandleError: ResponseEntityReceived {0} RequestRangeFrom {1} Readable {2}", 
        aReq.ResponseEntityReceived, aReq.RequestRangeFrom, mBase.mBuf != null ? mBase.mBuf.Readable().ToString() : "mBuff = null");

      //Error handling
      lRes = this._MK_DataChainHTTP_ResFunc_HandleError(
        aReq,
        aReq.Result,
        aReq.RequestRangeFrom + ((aReq.ResponseEntityReceived > 0) ? aReq.ResponseEntityReceived : 0),
        this.mLastFunc);

      // If we sent a cancel we don't need to go any further
      if (MKResult.MK_E_CNCL == lRes)
      {
        // On cancel the request is reset and nothing is reported.
        aReq.Reset();
        return;
      }

      if (MKResult.MK_FAIL(lRes))
      {
        Log.MK_LOGERR("MK_DataChainHTTP_StateChange_HandleError: _MK_DataChainHTTP_ResFunc_HandleError failed {0:x}", lRes);
        
        if (null != this.mHTTPClient)
          this.mHTTPClient.Reset();

        this._MK_DataChainHTTP_ReportError(lRes);
      }

    }

    /// <summary>
    /// Data callback for ordinary fragment requests queued by MK_DataChainHTTP_RequestFunc. It
    /// appends the chunk, and once entity bytes have arrived it runs the shared handling. On
    /// failure it resets the client and reports the error, because this delegate cannot return a
    /// result.
    /// </summary>
    private void MK_DataChainHTTP_ResFunc(MKNet.HTTP.Request aReq, Byte[] aBuf, Int32 aOff, Int32 aCnt)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc Enter");
      Int32 lRes = MKResult.MK_S_OK;
      // Every chunk is appended to the single shared buffer mBase.mBuf, so only one response may
      // feed it at a time.
      mBase.mBuf.WriteAll(aBuf, aOff, aCnt);
      if (0 == aReq.ResponseEntityReceived) 
      {
        Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc Leave - null == aBuf");
        return;
      }

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_ResFunc(
        ref aReq, ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived))) 
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_ResFunc failed: {0}", lRes);
        
        if(null != this.mHTTPClient)
          this.mHTTPClient.Reset();
        
        this._MK_DataChainHTTP_ReportError(lRes);
        return;
      }

      if (this._MK_DataChainHTTP_ReqCompleted(ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived)) 
      {
        Log.MK_LOGDBG("MK_DataChainHTTP_ResFunc: Request completed");
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc Leave");
    }

    /// <summary>
    /// Data callback for CONTINUE_CMD requests, which start a new file. The container parser is
    /// reset once, before the first chunk of that file is parsed, so the new file's header is read
    /// fresh.
    /// </summary>
    private void MK_DataChainHTTP_ResFunc_Continue(MKNet.HTTP.Request aReq, Byte[] aBuf, Int32 aOff, Int32 aCnt)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Continue Enter");
      Int32 lRes = MKResult.MK_S_OK;
      mBase.mBuf.WriteAll(aBuf, aOff, aCnt);
      // A failed reset is reported, yet the flag is still cleared and parsing continues with this
      // chunk.
      if (mResetContainerParser) 
      {
        if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ResetContainerParser(new MK_FileBoxFunc(this.MK_DataChainHTTP_FileBoxCallback), this))) 
        {
          Log.MK_LOGERR("MK_DataChainHTTP_ResFunc_Continue: MK_DataChainHTTP_ResetContainerParser failed {0:x}", lRes);
          this._MK_DataChainHTTP_ReportError(lRes);
        }
        mResetContainerParser = false;
      }

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_ResFunc(
        ref aReq, ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived))) 
      {
        if (null != this.mHTTPClient)
          this.mHTTPClient.Reset();
        
        this._MK_DataChainHTTP_ReportError(lRes);
        return;
      }

      if (this._MK_DataChainHTTP_ReqCompleted(ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived)) 
      {
        Log.MK_LOGDBG("MK_DataChainHTTP_ResFunc_Continue: Request completed");
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Continue Leave");
    }

    /// <summary>
    /// Shared handling for open requests. After normal parsing, once tracks exist and either the
    /// URL names a fragment or the whole response was consumed, it prepares the item and signals
    /// mSig, which releases MK_DataChainHTTP_Seek's wait. For a non-fragment URL it also schedules
    /// the first fragment request.
    /// </summary>
    private Int32 _MK_DataChainHTTP_ResFunc_Open(ref MKNet.HTTP.Request aReq, ref RBuf aBuf, Int64 aBSz, Int64 aBDown)
    {
      Log.MK_LOGTRAC("_MK_DataChainHTTP_ResFunc_Open Enter");
      Int32 lRes = MKResult.MK_S_OK;
      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_ResFunc(ref aReq, ref aBuf, aBSz, aBDown))) 
      {
        Log.MK_LOGERR("_MK_DataChainHTTP_ResFunc {0:x}", lRes);
        return lRes;
      }
      
      // Nothing further happens until the moov box has produced tracks.
      if (0 != mBase._MK_DataChainBase_GetTrackCnt()) 
      {
        Boolean aIsFragment = this._MK_DataChainHTTP_IsFragment();
        if (aIsFragment || this._MK_DataChainHTTP_ReqCompleted(ref aBuf, aBSz, aBDown)) 
        {
          if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_SetupItem(this.MK_DataChainHTTP_GetCurItem()))) 
          {
            // A setup failure is only logged; mSig is still signalled so a waiting seek does not
            // block until timeout.
            Log.MK_LOGERR("_MK_DataChainHTTP_SetupItem failed {0:x}", lRes);
          }

          mSig.MK_Signal_Set(MKResult.MK_S_OK);

          // A non-fragment open has just fetched the header, so the first fragment is requested
          // through the event controller.
          if (!aIsFragment) 
          {
            this.mCtrl.MK_EvtCtrl_PushCall(new MK_CallFunc(this.MK_DataChainHTTP_RequestFunc), 0);
          }
        }
      }

      Log.MK_LOGTRAC("_MK_DataChainHTTP_ResFunc_Open Leave");
      return lRes;
    }

    /// <summary>
    /// Data callback used by MK_DataChainHTTP_Open, Seek and the not-found recovery. It has the
    /// same append, skip-empty and report-on-failure pattern as MK_DataChainHTTP_ResFunc, with the
    /// open handling in between.
    /// </summary>
    private void MK_DataChainHTTP_ResFunc_Open(MKNet.HTTP.Request aReq, Byte[] aBuf, Int32 aOff, Int32 aCnt)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Open Enter");
      Int32 lRes = MKResult.MK_S_OK;
      mBase.mBuf.WriteAll(aBuf, aOff, aCnt);
      if (0 == aReq.ResponseEntityReceived) 
      {
        Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Open Leave - null == aBuf");
        return;
      }

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_ResFunc_Open(
        ref aReq, ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived))) 
      {
        if (null != this.mHTTPClient)
          this.mHTTPClient.Reset();

        Log.MK_LOGERR("_MK_DataChainHTTP_ResFunc_Open failed: {0}", lRes);
        
        this._MK_DataChainHTTP_ReportError(lRes);
        return;
      }
      if (this._MK_DataChainHTTP_ReqCompleted(ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived)) 
      {
        Log.MK_LOGDBG("MK_DataChainHTTP_ResFunc_Open: Request completed");
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_Open Leave");
    }

    /// <summary>
    /// Data callback used by MK_DataChainHTTP_Step; like the open callback, but it also calls
    /// MK_DataChainHTTP_Play once the response is complete and consumed, so playback of the next
    /// item resumes by itself.
    /// </summary>
    private void MK_DataChainHTTP_ResFunc_OpenInternal(MKNet.HTTP.Request aReq, Byte[] aBuf, Int32 aOff, Int32 aCnt)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_OpenInternal Enter");
      Int32 lRes = MKResult.MK_S_OK;
      mBase.mBuf.WriteAll(aBuf, aOff, aCnt);
      if (0 == aReq.ResponseEntityReceived) 
      {
        Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_OpenInternal Leave - null == aBuf");
        return;
      }

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_ResFunc_Open(
        ref aReq, ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived))) 
      {
        if (null != this.mHTTPClient)
          this.mHTTPClient.Reset();
        this._MK_DataChainHTTP_ReportError(lRes);
        return;
      }
      if (this._MK_DataChainHTTP_ReqCompleted(ref mBase.mBuf, aReq.ResponseEntityLength, aReq.ResponseEntityReceived)) 
      {
        Log.MK_LOGDBG("MK_DataChainHTTP_ResFunc_OpenInternal: Request completed");
        this.MK_DataChainHTTP_Play();
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_ResFunc_OpenInternal Leave");
    }

    /// <summary>
    /// Thin wrapper that starts the current item; aItem is not read.
    /// </summary>
    private Int32 _MK_DataChainHTTP_SetupItem(MK_FragItem aItem)
    {
      Int32 lRes = MKResult.MK_S_COND;
      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_StartItem())) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_StartItem failed {0:x}", lRes);
        return lRes;
      }

      return lRes;
    }

    /// <summary>
    /// Resets the container parser with this class's file-box callback and queues the current URL
    /// with the open callback. Everything after this is driven by the response and the parser
    /// callbacks.
    /// </summary>
    private Int32 _MK_DataChainHTTP_OpenItem()
    {
      Log.MK_LOGTRAC("_MK_DataChainHTTP_OpenItem Enter");
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url Url = null;

      // The reset must come before the request so the first bytes of the new response are parsed
      // from a clean state.
      if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ResetContainerParser(new MK_FileBoxFunc(this.MK_DataChainHTTP_FileBoxCallback), this))) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_ResetContainerParser failed {0:x}", lRes);
        return lRes;
      }

      if (null != (Url = _MK_DataChainHTTP_GetUrl())) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_QueueReq(Url, new MKNet.HTTP.Request.EntityInDelegate(this.MK_DataChainHTTP_ResFunc_Open), this))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
          return lRes;
        }
      }

      Log.MK_LOGTRAC("_MK_DataChainHTTP_OpenItem Leave");
      return lRes;
    }

    /// <summary>
    /// Applies the configured timeout, custom headers, user agent, optional proxy and connection
    /// mode to the new HTTP client. Pipelining wins over keep-alive, and basic mode is the
    /// fallback.
    /// </summary>
    private Int32 _MK_DataChainHTTP_InitHTTPClient()
    {
      Int32 lRes = MKResult.MK_S_OK;
      String proxy_host = null;
      String proxy_port = null;

      mHTTPClient.Timeout = (Int32)mConfig.MK_FileConfig_GetTimeOutAfter();

      UInt32 cnt = mConfig.MK_FileConfig_GetHeaderCnt();
      String[] KeyList = mConfig.MK_FileConfig_GetHeaderKeys();
      String[] ValList = mConfig.MK_FileConfig_GetHeaderVals();

      for (int i=0; i < cnt; i++)
      {
        mHTTPClient.Headers.Add(KeyList[i], ValList[i]);
      }
      
      String aUserAgentStr = mConfig.MK_FileConfig_GetUserAgentStr();

      mHTTPClient.Headers.Add(MK_HTTP_USER_AGENT, aUserAgentStr);
      
      if (mConfig.MK_FileConfig_UseProxy(ref proxy_host, ref proxy_port)) 
      {
        mHTTPClient.ProxyHost = proxy_host;
        // Convert.ToInt32 turns a null port string into 0 and throws FormatException for text that
        // is not a number.
        mHTTPClient.ProxyPort = Convert.ToInt32(proxy_port);
      }

      if (mConfig.MK_FileConfig_GetUsePipelining())
      {
        Log.MK_LOGDBG("<_MK_DataChainHTTP_InitHTTPClient> Set ClientMode to Pipelined, with value {0}",
          mConfig.mNetwork.mPipelining.mVal);

        mHTTPClient.Mode = MKNet.HTTP.ClientMode.Pipelined;
      }
      else if (mConfig.MK_FileConfig_GetUseKeepAlive())
      {
        Log.MK_LOGDBG("<_MK_DataChainHTTP_InitHTTPClient> Set ClientMode to Persistent");
        mHTTPClient.Mode = MKNet.HTTP.ClientMode.Persistent;
      }
      else
      {
        Log.MK_LOGDBG("<_MK_DataChainHTTP_InitHTTPClient> Set ClientMode to Basic");
        mHTTPClient.Mode = MKNet.HTTP.ClientMode.Basic;
      }

      // Failure to set interface limits is only logged; initialisation still succeeds.
      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_SetIFs()))
        Log.MK_LOGWARN("Failed to set current interface limitations: {0:x}", lRes);

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Starts playback of aItem. It takes the event controller and track list, creates and
    /// configures the HTTP client, clears variants, validates and stores the item, and queues the
    /// first request. It returns once the request is queued; the rest happens in callbacks.
    /// </summary>
    public Int32 MK_DataChainHTTP_Open(MK_EvtCtrl aCtrl, ref LinkedList<Object> aTracks, ref MK_Item aItem)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_Open Enter");
      Int32 lRes = MKResult.MK_S_OK;
      MK_FragItem Item = null;

      mCtrl = aCtrl;
      mBase.mTracks = aTracks;
      mBase.mDRM.mCheckForDrmContent = true;

      mHTTPClient = new MKNet.HTTP.Client();

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_InitHTTPClient()))
      { 
        Log.MK_LOGERR("_MK_DataChainHTTP_InitHTTPClient failed {0:x}", lRes);
        return lRes; 
      }

      // Variants are rebuilt from the new header by the file-box Start callback.
      mBA.mVar.MK_Variants_Destroy();
      
      if (null != (Item = new MK_FragItem(aItem))) 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_VerifyFragItem(ref Item))) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_VerifyFragItem failed {0:x}", lRes);
          return lRes;
        }

        // The item is set only when validation passes; a failure returns before it replaces the
        // previous item.
        mBase.MK_DataChainBase_SetCurItem(Item);
      }

      Log.MK_LOGTRAC("Setting active function to next");

      // Opening repeats while the result is non-failing but not MK_OK, and stops on success or
      // failure.
      do 
      {
        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_OpenItem())) 
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_OpenItem failed {0:x}", lRes);
          return lRes;
        }
      }
      while (!Result.MK_OK(lRes));
      
      // A caller-supplied zero duration for non-live content is filled from the fragment item,
      // whose duration may have been set from the moov box.
      if (!MK_DataChainHTTP_IsLive() && 0 == aItem.MK_Item_GetDur()) 
      {
        aItem.MK_Item_SetDur(this.MK_DataChainHTTP_GetCurItem().MK_FragItem_GetDur());
      }

      Log.MK_LOGTRAC("MK_DataChainHTTP_Open Leave");
      return lRes;
    }

    /// <summary>
    /// Statistics timer callback; System.Threading.Timer runs it on a thread-pool thread,
    /// concurrently with the download callbacks. It builds a fresh snapshot and passes it to the
    /// registered statistics function.
    /// </summary>
    private void _MK_DataChainHTTP_StatTmrFunc(object aObj)
    {
      MK_Stat aStat = null;

      aStat = new MK_Stat();

      this._MK_DataChainHTTP_GenerateStat(ref aStat);
      // The periodic report uses the item's cumulative byte count instead of the current
      // fragment's.
      aStat.mRate.mBytes = this.mBase.mItemStat.mStat.mRate.mBytes;

      if (null != this.mBA.mStatFunc)
      {
        this.mBA.mStatFunc(this.mBA.mStatObj, aStat);
      }
      
      aStat.MK_Stat_Destroy();
    }

    /// <summary>
    /// Starts or resumes downloading. A request is pushed only when the controller queue is empty,
    /// no fragment request is outstanding and the file has not ended, and the statistics timer
    /// starts when an interval is configured.
    /// </summary>
    public Int32 MK_DataChainHTTP_Play()
    {
      UInt32 aStatInterval = 0;

      // Update rate if idle
      if (mCtrl.EvtCtrl_IsQueueEmpty() && null == mLastReq && !mFileIsEnded)
        mCtrl.MK_EvtCtrl_PushCall(new MK_CallFunc(this.MK_DataChainHTTP_RequestFunc), 0);

      // Timer.Change with UInt32 values uses milliseconds for both the delay and the period; an
      // interval of 0 leaves the timer as it was.
      if (0 < (aStatInterval = mConfig.MK_FileConfig_GetStatInterval()))
      {
        mBA.mStatTmr.Change(aStatInterval, aStatInterval);
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Stops only the statistics timer; downloads continue.
    /// </summary>
    public Int32 MK_DataChainHTTP_Stop()
    {
      // by setting Timer to infinity we stop it
      mBA.mStatTmr.Change(Timeout.Infinite, Timeout.Infinite);
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Cancels network activity and pending work: it resets the client, detaches the last request's
    /// data callback so late chunks are dropped, removes the queued controller call and stops the
    /// statistics timer. Nothing happens when no controller was set.
    /// </summary>
    private void _MK_DataChainHTTP_StopAsync()
    {
      Log.MK_LOGDBG("_MK_DataChainHTTP_StopAsync");
      if (null != mCtrl)
      {
        if (null != mHTTPClient)
          mHTTPClient.Reset();

        if (null != this.mLastReq)
        {
          // Only a completed request is reset here; one still in flight is dropped by the client
          // reset above.
          if (MKNet.HTTP.RequestState.Completed == mLastReq.State)
            mLastReq.Reset();

          mLastReq.OnEntityIn = null;
          mLastReq = null;
        }
        
        // Popping the queued call and stopping the timer happen under the controller lock.
        lock (mCtrl)
        {
          mCtrl.MK_EvtCtrl_PopCall();

          if (null != this.mBA && null != this.mBA.mStatTmr)
            this.mBA.mStatTmr.Change(Timeout.Infinite, Timeout.Infinite);
        }
      }
    }

    /// <summary>
    /// Tears the chain down. Stopping comes first so no callback or timer tick works on the state
    /// being released below; the timer is disposed last.
    /// </summary>
    public void MK_DataChainHTTP_Free()
    {
      this._MK_DataChainHTTP_StopAsync();

      if (null != mHTTPClient)
      {
        mHTTPClient.Reset();
        mHTTPClient = null;
      }

      mBase.MK_DataChainBase_Nullify();
      mBA.mVar.MK_Variants_Destroy();

      if (null != this.mBase)
        this.mBase.mDRM.mPackageId = null;

      if (null != this.mBA.mWnd)
        this.mBA.mWnd.MK_FragStatWnd_Destroy();

      if (null != this.mFragStat)
        this.mFragStat.MK_FragStat_Destroy();

      this.mBase.mBuf = null;

      this.Env.MK_Env_Nullify();

      if (null != this.mBase)
        this.mBase.MK_DataChainBase_DestroyCurItem();

      this.mBA.mStatTmr.Dispose();
    }

    /// <summary>
    /// Positions the current item for its first fragment. A non-zero start time is resolved to a
    /// fragment sequence number through the container seek; otherwise a URL that does not yet name
    /// a fragment is pointed at the first one. The resolved start time is kept as the item's actual
    /// start.
    /// </summary>
    private Int32 MK_DataChainHTTP_StartItem()
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_StartItem Enter");
      Int32 lRes = MKResult.MK_S_OK;
      UInt32 aSeqNo = 0;
      Int64 aTime = 0;
      Int64 aActTime = 0;
      MK_FragItem aItem = null;
      MK_Url Url = null;

      if (null != (aItem = this.MK_DataChainHTTP_GetCurItem()))
      {
        if (0 != (aTime = aItem.MK_FragItem_GetStart())) {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_SeekItem(aTime, ref aActTime, ref aSeqNo))) {
            Log.MK_LOGERR("MK_DataChainHTTP_SeekItem failed {0:x}", lRes);
            return lRes;
          }
        }
        else {// must fetch first fragment
          if (null != (Url = aItem.MK_FragItem_GetFragUrl())) {
            if (!Url.MK_Url_IsFragment()) {
              // Argument and command are set together, turning the URL into a request for the
              // first fragment.
              Url.MK_Url_SetArg(MK_Url.FRAGMENT_FIRST);
              Url.MK_Url_SetCmd(MK_Url.FRAGMENT_CMD);
            }
          }
        }
        // Stays 0 when no seek was made; MK_DataChainHTTP_Seek subtracts this value from later
        // seek results.
        mBase.mActualItemStart = aActTime;

        Log.MK_LOGTRAC("MK_DataChainHTTP_StartItem Leave");
        return MKResult.MK_S_OK;
      }

      Log.MK_LOGTRAC("MK_DataChainHTTP_StartItem Leave");
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Seeks inside the current file. The moov and mfra boxes must both be parsed; the container
    /// seek returns the actual time and fragment sequence number, and the current URL is then set
    /// to request that fragment.
    /// </summary>
    private Int32 MK_DataChainHTTP_SeekItem(Int64 aTime, ref Int64 aActualTime, ref UInt32 aSeqNo)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_SeekItem Enter");
      MK_Url aUrl = null;
      Int64 lRes;
      if (!mBase.mContainerParser.MK_ContainerParser_HasMoovBox() || !mBase.mContainerParser.MK_ContainerParser_HasMfraBox()) 
      {
        Log.MK_LOGERR("Moov and/or mfra does not exist");
        return MKResult.MK_E_FAIL;
      }
      if (MKResult.MK_FAIL((Int32)(lRes = (int)mBase.mContainerParser.MK_ContainerParser_Seek(aTime, ref aActualTime, ref aSeqNo)))) 
      {
        Log.MK_LOGERR("<MK_DataChainHTTP_SeekItem> MK_ContainerParser_Seek failed with: {0}", lRes);
        return (Int32)lRes;
      }

      if (null != (aUrl = _MK_DataChainHTTP_GetUrl())) 
      {
        // The sequence number is written as decimal text into the URL argument.
        aUrl.MK_Url_SetArg(String.Format("{0}", aSeqNo));
        aUrl.MK_Url_SetCmd(MK_Url.FRAGMENT_CMD);
      }
      
      Log.MK_LOGTRAC("MK_DataChainHTTP_SeekItem Leave");

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Repositions playback to aItemTime in aItem; not supported for live assets. It cancels
    /// outstanding requests and clears buffered data. When the item is a different file or its
    /// header lacks moov or mfra, it reopens the header and waits for it first. It then maps item
    /// time to file time, seeks to the fragment and returns the actual position relative to the
    /// item start.
    /// </summary>
    public Int32 MK_DataChainHTTP_Seek(MK_Item aItem, Int64 aItemTime, ref Int64 aActualItemTime)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_Seek Enter");
      Int32 lRes = MKResult.MK_S_OK;
      UInt32 aSeqNo = 0;
      Int64 aTime = 0;
      Int64 aActTime = 0;
      MK_Url Url = null;

      if (MK_AssetType.kAssetType_Live == aItem.MK_Item_GetAssetType())
      {
        Log.MK_LOGERR("Seek not supported in a live asset");
        return MKResult.MK_E_NSUP;
      }

      // mHTTPClient must exist, so Seek is only valid after MK_DataChainHTTP_Open.
      mHTTPClient.Reset();
      if (null != this.mLastReq)
      {
        if (MKNet.HTTP.RequestState.Completed == mLastReq.State)
          mLastReq.Reset();
        
        mLastReq.OnEntityIn = null;
        mLastReq = null;
      }
      mRequest.MK_Signal_Reset();

      // Clear all un-played data left over from previous play
      mBase.MK_DataChainBase_ResetSrcs();
      // After sources and buffer are cleared, no bytes from before the seek are parsed with the
      // new fragment.
      mBase.mBuf.Clear();
      mFileIsEnded = false;

      // if this is new asset re-init 
      // Check if another file than previous is to be played. We should not attempt to 
      // seek if another file is to be played, simply because the seek position may reside
      // in a completely different stream (also implies other header information).
      if (false == this.mBase.mCurItem.MK_Item_GetUrl().Equals(aItem.MK_Item_GetUrl(), StringComparison.InvariantCultureIgnoreCase) ||
          false == mBase.mContainerParser.MK_ContainerParser_HasMoovBox() ||
          false == mBase.mContainerParser.MK_ContainerParser_HasMfraBox()) 
      {
        // The parser is reset and the header request's completion is signalled through mSig by the
        // open callback, so the wait below ends once tracks and item setup are done.
        mBase.MK_DataChainBase_ResetContainerParser(new MK_FileBoxFunc(this.MK_DataChainHTTP_FileBoxCallback), this);
        mBase.MK_DataChainBase_SetCurItem(new MK_FragItem(aItem));
        mSig.MK_Signal_Reset();

        if (null != (Url = _MK_DataChainHTTP_GetUrl())) 
        {
          Url.MK_Url_SetCmd(MK_Url.INIT_CMD);
          if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_QueueReq(Url, new MKNet.HTTP.Request.EntityInDelegate(this.MK_DataChainHTTP_ResFunc_Open), this)))
          {
            Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
            return lRes;
          }

          // A timeout here fails the seek with the wait's result; the header request itself stays
          // queued.
          if (MKResult.MK_FAIL(lRes = mSig.MK_Signal_Wait(mConfig.MK_FileConfig_GetTimeOutAfter())))
          {
            Log.MK_LOGERR("MK_Signal_Wait: {0:x}", lRes);
            return lRes;
          }
        }
        // Re-applies the new item's start position before the time mapping below.
        MK_DataChainHTTP_StartItem();
      }

      // Maps the item's time to time in the file, which can differ when the item starts inside the
      // file.
      if (MKResult.MK_FAIL(lRes = MK_DataChainHTTP_GetCurItem().MK_FragItem_Seek(aItemTime, ref aTime))) 
      {
        Log.MK_LOGERR("MK_FragItem_Seek failed {0:x}", lRes);
        return lRes;
      }
      Log.MK_LOGDBG("<MK_DataChainHTTP_SeekPlaylist>: Time in item {0:f4} => time in file {0:f4}", Time.MK_Time_ToFP(aItemTime), Time.MK_Time_ToFP(aTime));
      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_SeekItem(aTime, ref aActTime, ref aSeqNo))) 
      {
        Log.MK_LOGERR("MK_DataChainHTTP_SeekItem failed {0:x}", lRes);
        return lRes;
      }
      
      
      // Remove start time in file 
      mBase.mSeekPos = aActTime - mBase.mActualItemStart;
      // Example: a fragment found at 12 s with an actual item start of 2 s gives a seek position
      // of 10 s.
      aActualItemTime = mBase.mSeekPos;

      Log.MK_LOGTRAC("MK_DataChainHTTP_Seek Leave");
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Runs from the controller after the retry delay. It reattaches the saved data callback to
    /// mLastReq and queues that same request, whose range start was advanced in the error handler.
    /// It fails when there is no client or no request to retry.
    /// </summary>
    private Int32 MK_DataChainHTTP_RetryFunc()
    {
      if (null == mHTTPClient)
        return MKResult.MK_E_FAIL;

      if (null != this.mLastReq)
      {
        this.mLastReq.OnEntityIn = this.mLastFunc;
        this.mHTTPClient.QueueRequest(this.mLastReq);

        return MKResult.MK_S_OK;
      }

      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Stores the mean track buffer size, rescaled with MK_Time_Scale by 1000/1, as text in the
    /// environment, where _MK_DataChainHTTP_SetQuery reads it for the next request's query.
    /// </summary>
    private Int32 _MK_DataChainBase_SetQueryVal_AVG_BUF_SZ()
    {
      Int32 lRes = Result.MK_S_OK;
      UInt64 aBufSz = 0;
      String aBufStr = null;

      aBufSz = this._MK_DataChainHTTP_GetMeanBufferSize();

      try
      {
        aBufStr = String.Format("{0}",
          (UInt32)Time.MK_Time_Scale((Int64)aBufSz, 1000, 1, false));
      }
      catch
      {
        return MKResult.MK_E_FAIL;
      }

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SetEnvVar(Env._MK_ENV_AVG_BUF_SZ, aBufStr)))
        return lRes;

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Stores the current fragment's measured rate as text for the estimated download speed query
    /// placeholder.
    /// </summary>
    private Int32 _MK_DataChainBase_SetQueryVal_EST_DL_SPEED()
    {
      Int32 lRes = Result.MK_S_OK;
      UInt32 aBitRate = 0;
      String aRateStr = null;

      aBitRate = this.mFragStat.MK_FragStat_Stat().MK_Stat_Rate();

      try
      {
        aRateStr = String.Format("{0}", aBitRate);
      }
      catch
      {
        return MKResult.MK_E_FAIL;
      }

      if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_SetEnvVar(Env._MK_ENV_EST_DL_SPEED, aRateStr)))
        return lRes;

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Queues the next fragment request. Bandwidth adaptation runs first so the URL names the
    /// chosen variant; the query placeholder values are then refreshed. A URL whose command is
    /// CONTINUE_CMD uses the continue callback, which resets the parser for the new file.
    /// </summary>
    private Int32 MK_DataChainHTTP_RequestFunc()
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_RequestFunc Enter");
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url aUrl = null;
      MKNet.HTTP.Request.EntityInDelegate aRFunc = new MKNet.HTTP.Request.EntityInDelegate(MK_DataChainHTTP_ResFunc);

      // An adaptation failure, for example no variant left, aborts before anything is queued.
      if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_DoBandwidthAdaptation()))
      {
        Log.MK_LOGERR("<FileMgr> MK_DataChainHTTP_ConfigureBitrate failed {0:x}", lRes);
        return lRes;
      }

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainBase_SetQueryVal_AVG_BUF_SZ()))
        Log.MK_LOGWARN("_MK_DataChainBase_SetQueryVal_AVG_BUF_SZ returned %x", lRes);

      if (MKResult.MK_FAIL(lRes = this._MK_DataChainBase_SetQueryVal_EST_DL_SPEED()))
        Log.MK_LOGWARN("_MK_DataChainBase_SetQueryVal_EST_DL_SPEED returned %x", lRes);


      if (null != (aUrl = this._MK_DataChainHTTP_GetUrl()))
      {
        // The command comparison ignores case, matching the other command checks.
        if (null != aUrl.MK_Url_GetCmd() && MK_Url.CONTINUE_CMD.Equals(aUrl.MK_Url_GetCmd(), StringComparison.InvariantCultureIgnoreCase))
        {
          mResetContainerParser = true;
          aRFunc = new MKNet.HTTP.Request.EntityInDelegate(MK_DataChainHTTP_ResFunc_Continue);
        }

        if (MKResult.MK_FAIL(lRes = this._MK_DataChainHTTP_QueueReq(aUrl, aRFunc, this)))
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
          return lRes;
        }
      }

      Log.MK_LOGTRAC("MK_DataChainHTTP_RequestFunc Leave");
      return lRes;
    }

    /// <summary>
    /// Invokes the one-shot open callback, if set, with the largest enabled variant resolution,
    /// then clears it, so later buffering ends do not report again.
    /// </summary>
    public Int32 MK_DataChainHTTP_NotifyBufferingEnd()
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_NotifyBufferingEnd Enter");
      MK_MaxRes MaxRes = new MK_MaxRes();
      uint maxHeight = 0;
      uint maxWidth = 0;
      if (null != this.mBase.mFunc.OpenFunc)
      {
        _MK_DataChainHTTP_GetMaxRes(out maxWidth, out maxHeight);
        MaxRes.mMaxWidth = maxWidth;
        MaxRes.mMaxHeight = maxHeight;
        Log.MK_LOGDBG("MK_DataChainHTTP_NotifyBufferingEnd Calling OpenFunc()");
        this.mBase.mFunc.OpenFunc(this.MK_DataChainHTTP_GetCurItem(), MaxRes);
        this.mBase.mFunc.OpenFunc = null;
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_NotifyBufferingEnd Leave");
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Called from outside when buffering conditions change. If _MK_DataChainHTTP_ResFunc parked a
    /// completed download because the buffer was full, the signal is cleared and the next request
    /// is pushed to the controller. Once the item has ended nothing is requested.
    /// </summary>
    public Int32 MK_DataChainHTTP_EnableEvtCtrl()
    {
      Int32 lRes = MKResult.MK_E_FAIL;
      Log.MK_LOGTRAC("MK_DataChainHTTP_EnableEvtCtrl Enter");
      if (this.mBase.MK_DataChainBase_IsItemEnded())
        return MKResult.MK_S_OK; // File ended .. shouldn't be any request to make. Guard against eof race cond.
      if (this.mRequest.MK_Signal_Get()) 
      {
        Log.MK_LOGDBG("trigger new request from evt ctrl");
        this.mRequest.MK_Signal_Reset();
        this.mCtrl.MK_EvtCtrl_PushCall(new MK_CallFunc(this.MK_DataChainHTTP_RequestFunc), 0);
      }
      Log.MK_LOGTRAC("MK_DataChainHTTP_EnableEvtCtrl Leave");
      return lRes;
    }

    /// <summary>
    /// Same cancellation as MK_DataChainHTTP_Free performs first, but the chain stays usable.
    /// </summary>
    public Int32 MK_DataChainHTTP_StopEvtCtrl()
    {
      this._MK_DataChainHTTP_StopAsync();
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Registers the callback and context object for the periodic statistics; a null callback is
    /// rejected and the previous registration is kept.
    /// </summary>
    public Int32 MK_DataChainHTTP_SetStatFunc(MK_StatFunc aFunc, Object aObj)
    {
      if (null != aFunc) {
        mBA.mStatFunc = aFunc;
        mBA.mStatObj = aObj;
        return MKResult.MK_S_OK;
      }
      return MKResult.MK_E_FAIL;
    }

    /// <summary>
    /// Takes the position from the first track that reports one successfully. When that track also
    /// returns a name, aUrl becomes that name plus "/", INIT_CMD and, if known, "/" plus the
    /// package id. Otherwise aUrl is left unchanged and the method still returns success.
    /// </summary>
    public Int32 MK_DataChainHTTP_GetPosition(ref Int64 aTime, ref Int64 aItemTime, ref String aUrl)
    {
      String aTS = null;
      String aCmd = null;
      UInt32 i = 0;
      MK_Track aTrack = null;
      for (i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++) 
      {
        if (null != (aTrack = mBase._MK_DataChainBase_GetTrack(i))) 
        {
          if (MKResult.MK_OK(aTrack.MK_Track_GetPosition(ref aTime, ref aItemTime, ref aTS))) 
            break;
        }
      }

      if (null != aTS) 
      {
        // For example, name "v1", init command "init" and package id "p" give "v1/init/p".
        aCmd = aTS + "/" + MK_Url.INIT_CMD;
        if (null != this.mBase.mDRM.mPackageId) 
        {
          aCmd = aCmd + "/" + this.mBase.mDRM.mPackageId;
        }
        aUrl = aCmd;
      }
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Parser callback at the end of a file. For live content the current URL is rewritten with the
    /// next file name and CONTINUE_CMD, and the item start is cleared. For other content
    /// mFileIsEnded is set and mLastReq cleared, so Play and the response path stop requesting.
    /// </summary>
    private Int32 MK_DataChainHTTP_FileBoxCallback_End(ref String aName)
    {
      Log.MK_LOGDBG("MK_DataChainHTTP_FileBoxCallback End, Next: {0}", aName);
      Int32 lRes = MKResult.MK_S_OK;
      String aTSName = null;
      MK_Url aUrl = null;
      if (MK_DataChainHTTP_IsLive())
      {
        if (null != aName) 
        {
          if (null != (aTSName = MK_DataChainHTTP_GetCurVariantName())) 
          {
            if (null != (aUrl = this._MK_DataChainHTTP_GetUrl())) 
            {
              // The package id goes where the fragment callback puts the fragment number.
              if (MKResult.MK_FAIL(lRes = aUrl.MK_Url_Update(aTSName, aName, MK_Url.CONTINUE_CMD, mBase.mDRM.mPackageId))) 
              {
                Log.MK_LOGERR("MK_Url_Update failed {0}", lRes);
                return lRes;
              }
            }
          }
        }
        MK_DataChainHTTP_GetCurItem().MK_FragItem_SetStart(0);
      }
      else
      {
        mLastReq = null;
        mFileIsEnded = true;
      }

      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Parser callback when a fragment is announced. It points the current URL at the following
    /// fragment of the current variant, resets and re-seeds the fragment statistics for the new
    /// fragment, and pushes fragment-start markers into every track.
    /// </summary>
    private Int32 MK_DataChainHTTP_FileBoxCallback_Fragment(ref String aName, UInt32 aSeqNo)
    {
      Log.MK_LOGDBG("MK_DataChainHTTP_FileBoxCallback File, Name: {0} Fragment: {1}", aName, aSeqNo);
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url aUrl = null;
      String aUrlStr = null;
      MK_Variant aVar = null;
      if (null == (aVar = MK_DataChainHTTP_GetCurVariant())) 
      {
        Log.MK_LOGERR("No variant available");
        return MKResult.MK_E_FAIL;
      }
      
      if (null != (aUrl = this._MK_DataChainHTTP_GetUrl()))
      {
        aUrlStr = aUrl.MK_Url_Write();
        // The next request targets the following fragment: sequence number 7 yields the URL
        // argument "8".
        UInt32 nFragmentNum = (aSeqNo + 1);
        String sFragmentNum = nFragmentNum.ToString();
        if (MKResult.MK_FAIL(lRes = aUrl.MK_Url_Update(aVar.mName, aName, MK_Url.FRAGMENT_CMD, sFragmentNum)))
        {
          Log.MK_LOGERR("MK_Url_Update failed {0:x}", lRes);
          return lRes;
        }
      }
      
      // The URL string captured before the update is the one stored, so mFragStat.mUrl names this
      // fragment's request, not the next.
      this.mFragStat.MK_FragStat_Destroy();
      this._MK_DataChainHTTP_GenerateStat(ref this.mFragStat.mStat);
      this.mFragStat.mNum = aSeqNo;
      this.mFragStat.mName = aName;
      this.mFragStat.mUrl = aUrlStr;
      
      this._MK_DataChainHTTP_AddFragStart();
      
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Parses "Major.Minor.Bugfix-Build" into three bytes. For example, "4.1.2-37" is cut at '-' to
    /// "4.1.2" and gives 4, 1 and 2. A string without '-', or without exactly three dot-separated
    /// parts, returns MK_E_FAIL.
    /// </summary>
    private Int32 _MK_DataChainHTTP_ParseFileVersion(String aVer, ref Byte aMajor, ref Byte aMinor, ref Byte aBugfix)
    {
      Int32 lRes = MKResult.MK_E_FAIL;

      // the string is on format Major.Minor.Bugfix-Build
      String ver_without_build = "";
      Int32 idx = aVer.IndexOf('-');
      if (-1 != idx) // if there was a build number, strip it away.
      {
        ver_without_build = aVer.Substring(0, idx);
        
        String[] splittedString = ver_without_build.Split(new Char[] { '.' });

        // Convert.ToByte throws for a part that is not a whole number from 0 to 255, and nothing
        // here catches it.
        if (3 == splittedString.Length) {
          aMajor = Convert.ToByte(splittedString[0]);
          aMinor = Convert.ToByte(splittedString[1]);
          aBugfix = Convert.ToByte(splittedString[2]);

          lRes = MKResult.MK_S_OK;
        }
      }

      return lRes;
    }
    
    /// <summary>
    /// Returns true only when the file carries a version box whose version parses and meets the
    /// minimum per component. With minor and bugfix minimums of 0, any parsed version whose major
    /// is 4 or more passes, such as 5.0.3. The result decides whether variants come from SUVA data.
    /// </summary>
    private Boolean _MK_DataChainHTTP_CheckFileVersion()
    {
      Boolean ret = false;
      Int32 lRes = MKResult.MK_S_OK;
      ContainerParser.ContainerParser.MK_VinfBox aVinfBox = null;
      String aVer = null;
      Byte aMajor = 0;
      Byte aMinor = 0;
      Byte aBugfix = 0;

      if(null != (aVinfBox = this.mBase.mContainerParser.MK_ContainerParser_GetVinfBox()))
      {
        if(null != (aVer = Elranex.MK_VinfBox_Version(aVinfBox)))
        {
          if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_ParseFileVersion(aVer, ref aMajor, ref aMinor, ref aBugfix)))
          {
            Log.MK_LOGERR("_MK_DataChainHTTP_ParseFileVersion failed %x", lRes);
            ret = MKResult.MK_FALSE;
          }
          else
          {
            // Each component is compared on its own, not as one ordered version number.
            if (aMajor >= MK_RES_SWITCH_FILE_VERSION_MAJOR && 
                aMinor >= MK_RES_SWITCH_FILE_VERSION_MINOR && 
                aBugfix >= MK_RES_SWITCH_FILE_VERSION_BUGFIX)
            {
              Log.MK_LOGDBG("File version ok ({0} >= {1}.{2}.{3})", aVer, 
                MK_RES_SWITCH_FILE_VERSION_MAJOR, MK_RES_SWITCH_FILE_VERSION_MINOR, MK_RES_SWITCH_FILE_VERSION_BUGFIX);
              ret = MKResult.MK_TRUE;
            }
            Log.MK_LOGWARNIF(false == ret, "File version not ok ({0} < {1}.{2}.{3})", aVer, 
              MK_RES_SWITCH_FILE_VERSION_MAJOR, MK_RES_SWITCH_FILE_VERSION_MINOR, MK_RES_SWITCH_FILE_VERSION_BUGFIX);
          }
        }
      }

      Log.MK_LOGWARNIF(null == aVinfBox, "No file version present, disabling resolution switching");
      return ret;
    }

    
    /// <summary>
    /// Finds the largest height and width over enabled variants, taken independently, so the pair
    /// may come from different variants. If either is 0, both are taken from the video tracks
    /// instead, and the last video track in the list wins.
    /// </summary>
    private void _MK_DataChainHTTP_GetMaxRes(out UInt32 aMaxWidth, out UInt32 aMaxHeight)
    {
      MK_Variant Var = null;
      aMaxWidth = 0;
      aMaxHeight = 0;
      for (UInt32 i = 0; i < mBA.mVar.MK_Variants_Cnt() && null != (Var = mBA.mVar.MK_Variants_GetVar(i)); i++)
      {
        if (Var.MK_Variant_IsEnabled())
        {
          aMaxHeight = (aMaxHeight < Var.MK_Variant_GetVideoHeight()) ? Var.MK_Variant_GetVideoHeight() : aMaxHeight;
          aMaxWidth = (aMaxWidth < Var.MK_Variant_GetVideoWidth()) ? Var.MK_Variant_GetVideoWidth() : aMaxWidth;
        }
      }

      // BNDW variants carry no resolution, so this fallback is what reports a size for them.
      if (0 == aMaxWidth || 0 == aMaxHeight)
      {
        Log.MK_LOGDBG("Height or Width is 0, get sizes from track info");
        foreach (MK_Track aTrack in mBase.mTracks)
        {
          if (aTrack.MK_Track_IsVideo())
          {
            aMaxWidth = (UInt32)aTrack.mTrackInfo.MK_TrackInfo_GetVideoWidth();
            aMaxHeight = (UInt32)aTrack.mTrackInfo.MK_TrackInfo_GetVideoHeight();
          }
        }
      }

      Log.MK_LOGDBG("Height: {0}, Width: {1}", aMaxHeight, aMaxWidth);
    }

    /// <summary>
    /// Parser callback that routes file-box events. End and Name events go to the end and fragment
    /// handlers. Start builds the variant list if needed and lets the base chain start the file.
    /// Mfex adjusts timing through the base chain. Moov creates tracks and fills a missing
    /// duration. Errors from the handlers are returned to the parser.
    /// </summary>
    private Int32 MK_DataChainHTTP_FileBoxCallback(Object aObj, MK_FileBoxType aType, Object aArg)
    {
      Int32 lRes = MKResult.MK_S_OK;
      MK_FileBox_Obj aFileObj = null;

      if (MK_FileBoxType.kFileBox_End == aType) 
      {
        if (null != (aFileObj = (MK_FileBox_Obj)aArg)) 
        {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_FileBoxCallback_End(ref aFileObj.Name))) 
          {
            Log.MK_LOGERR("MK_DataChainHTTP_FileBoxCallback_EOF failed {0:x}", lRes);
            return lRes;
          }
        }
      }
      else if (MK_FileBoxType.kFileBox_Name == aType) 
      {
        if (null != (aFileObj = (MK_FileBox_Obj)aArg)) 
        {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_FileBoxCallback_Fragment(ref aFileObj.Name, aFileObj.SeqNo))) 
          {
            Log.MK_LOGERR("MK_DataChainHTTP_FileBoxCallback_Fragment failed {0:x}", lRes);
            return lRes;
          }
        }
      }
      else if (MK_FileBoxType.kFileBox_Start == aType) 
      {
        MK_Url Url = null;
        // Variants are set up only for files that are not live continuations, and only when none
        // exist yet, so the list persists across continued files.
        if (null != (Url = _MK_DataChainHTTP_GetUrl()) && !MK_Url.CONTINUE_CMD.Equals(Url.MK_Url_GetCmd(), StringComparison.InvariantCultureIgnoreCase)) 
        {
          if (0 == mBA.mVar.MK_Variants_Cnt()) 
          {
            if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_SetupVariants())) 
            {
              Log.MK_LOGERR("MK_DataChainHTTP_SetupVariants {0:x}", lRes);
              return lRes;
            }
          }
        }
        if (null != (aFileObj = (MK_FileBox_Obj)aArg)) 
        {
          if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_FileBoxCallback_Start(aFileObj.Name, aFileObj.Time))) 
          {
            Log.MK_LOGERR("MK_DataChainBase_FileBoxCallback_Start failed {0:x}", lRes);
            return lRes;
          }
        }
      }
      else if (MK_FileBoxType.kFileBox_Bndw == aType)
      {
        Log.MK_LOGDBG("Got BNDW box");
      }
      else if (MK_FileBoxType.kFileBox_Suva == aType) // Status and Variant Announcement
      {
        Log.MK_LOGDBG("Got SUVA box");
      }
      else if (MK_FileBoxType.kFileBox_Mfex == aType) 
      {
        ContainerParser.ContainerParser.MfexBox aMfex = (ContainerParser.ContainerParser.MfexBox)aArg;
        this.mBase.MK_DataChainBase_MfexCompensate(aMfex);
      }
      else if (MK_FileBoxType.kFileBox_Moov == aType) {
        lRes = MKResult.MK_S_OK;
        // Tracks are created only once, from the first moov box; later moov boxes do not recreate
        // them.
        if (0 == mBase._MK_DataChainBase_GetTrackCnt()) 
        {
          if (MKResult.MK_FAIL(lRes = this.MK_DataChainHTTP_SetupTracks(mBase.mTracks))) 
          {
            Log.MK_LOGERR("MK_DataChainHTTP_SetupTracks {0:x}", lRes);
            return lRes;
          }

          MK_FragItem aItem = this.MK_DataChainHTTP_GetCurItem();
          if (!MK_DataChainHTTP_IsLive() && 0 == aItem.MK_FragItem_GetDur()) {
            // Duration is container duration minus the item start, kept only when positive.
            // Example: 600 s file duration and a 100 s start give 500 s.
            Int64 aDur = this.mBase.mContainerParser.MK_ContainerParser_GetDuration() -
                          aItem.MK_FragItem_GetStart();
            if (0 < aDur) {
              aItem.MK_FragItem_SetDur(aDur);
            }
          }
        }
      }
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Looks up the variant at the list's current index; returns whatever the list returns for an
    /// empty list.
    /// </summary>
    private MK_Variant MK_DataChainHTTP_GetCurVariant()
    {
      return mBA.mVar.MK_Variants_GetVar(mBA.mVar.MK_Variants_Idx());
    }

    /// <summary>
    /// Falls back to the variant name in the current URL when no variant is selected.
    /// </summary>
    private String MK_DataChainHTTP_GetCurVariantName()
    {
      MK_Variant aVar = null;
      if (null != (aVar = MK_DataChainHTTP_GetCurVariant())) {
        return aVar.MK_Variant_GetName();
      }
      return _MK_DataChainHTTP_GetUrl().MK_Url_GetVariant();
    }

    /// <summary>
    /// Moves to the next item without a full open. It resets the seek position, stops statistics
    /// and the client, installs the new item, clears each track source's ended flag, resets the
    /// parser and queues the item's URL with the callback that resumes playback when done.
    /// </summary>
    public Int32 MK_DataChainHTTP_Step(MK_Item aItem)
    {
      Log.MK_LOGTRAC("MK_DataChainHTTP_Step Enter");
      Int32 lRes = MKResult.MK_S_OK;
      MK_Url Url = null;

      mBase.mSeekPos = 0;

      // Statistics stop here and restart in MK_DataChainHTTP_Play, called when the new item's
      // response completes.
      mBA.mStatTmr.Change(Timeout.Infinite, Timeout.Infinite);

      if (null != mHTTPClient)
        mHTTPClient.Reset();

      mBase.MK_DataChainBase_SetCurItem(new MK_FragItem(aItem));

      for (UInt32 i = 0; i < mBase._MK_DataChainBase_GetTrackCnt(); i++)
      {
        MK_Track aTrack = null;
        MK_FileSrc aSrc = null;

        if (null != (aTrack = mBase._MK_DataChainBase_GetTrack(i)))
        {
          if (null != (aSrc = aTrack.MK_Track_GetSrc()))
          {
            // Sources are marked active again so they accept samples from the new item.
            aSrc.MK_FileSrc_SetEnded(false);
          }
        }
      }

      if (MKResult.MK_FAIL(lRes = mBase.MK_DataChainBase_ResetContainerParser(new MK_FileBoxFunc(this.MK_DataChainHTTP_FileBoxCallback), this)))
      {
        Log.MK_LOGERR("MK_DataChainHTTP_ResetContainerParser failed {0:x}", lRes);
        return lRes;
      }

      if (null != (Url = _MK_DataChainHTTP_GetUrl()))
      {
        if (MKResult.MK_FAIL(lRes = _MK_DataChainHTTP_QueueReq(Url, new MKNet.HTTP.Request.EntityInDelegate(this.MK_DataChainHTTP_ResFunc_OpenInternal), this)))
        {
          Log.MK_LOGERR("_MK_DataChainHTTP_QueueReq failed {0:x}", lRes);
          return lRes;
        }
      }

      Log.MK_LOGTRAC("MK_DataChainHTTP_Step Leave");
      return MKResult.MK_S_OK;
    }

    /// <summary>
    /// Delegates to the base chain; live content changes how duration, end-of-file and URL updates
    /// are handled.
    /// </summary>
    public Boolean MK_DataChainHTTP_IsLive()
    {
      return mBase.MK_DataChainBase_IsLive();
    }

    /// <summary>
    /// Case-insensitive lookup of a variant by name, returning the first match or null.
    /// </summary>
    private MK_Variant _MK_DataChainHTTP_GetVar(MK_Variants aVars, String aVarName)
    {
      MK_Variant aVar = null;
      UInt32 i = 0;

      for (i = 0; i < aVars.MK_Variants_Cnt(); i++)
      {
        if (null != (aVar = aVars.MK_Variants_GetVar(i)))
        {
          if (aVar.MK_Variant_GetName().Equals(aVarName, StringComparison.InvariantCultureIgnoreCase))
            return aVar;
        }
      }
      
      return null;
    }

    /// <summary>
    /// Reads the dropped and total frame counts from aStat and stores aStat on the variant.
    /// _MK_DataChainHTTP_SwitchUp later reads the variant's total frame count to decide whether an
    /// upswitch is allowed.
    /// </summary>
    private void _MK_DataChainHTTP_CalcCurBAStat(MK_Variant aVar, MK_BAStat aStat, ref Double aTot, ref Double aDrop)
    {

      aDrop = aStat.MK_BAStat_GetDroppedFrames();
      aTot = aStat.MK_BAStat_GetTotalFrames();

      // apply the decoder stat to the variant .. this is always the same, even if the stat is old
      aVar.MK_Variant_SetDecStat(aStat);
    }

    /// <summary>
    /// Temporarily disables every variant with a higher rate, except those disabled by constraints,
    /// and counts a toggle for each. The given variant is disabled as well only while more than one
    /// variant is still enabled, so playback always keeps something to play.
    /// </summary>
    private void _MK_DataChainHTTP_DisableVar_Temp(MK_Variant aVar)
    {
      MK_Variant aOther = null;

      // disable this and all higher variants
      for (UInt32 i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        if (null != (aOther = mBA.mVar.MK_Variants_GetVar(i)))
        {
          // Constrained variants keep their status, so this never overwrites a constraint decision
          // with a temporary one.
          if (aVar.MK_Variant_GetRate() < aOther.MK_Variant_GetRate() &&
              aOther.MK_Variant_GetStatus() != MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Constrained)
          {
            Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Temporarily disabling higher variant {0}",
              aOther.MK_Variant_GetName());

            aOther.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Temp);
            aOther.MK_Variant_SetToggleCnt(aOther.MK_Variant_GetToggleCnt() + 1);
          }

        }
      }

      // Counted after the higher variants were disabled, so this checks what actually remains.
      if (1 < mBA.mVar.MK_Variants_CntEnabled())
      {
        Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Temporarily disabling current variant {0}",
          aVar.MK_Variant_GetName());

        aVar.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Temp);
        aVar.MK_Variant_SetToggleCnt(aVar.MK_Variant_GetToggleCnt() + 1);
      }
      else
      {
        Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Current variant {0} is not temporary disabled because it's the only one available",
          aVar.MK_Variant_GetName());
      }

    }

    /// <summary>
    /// Resets the disable counter of every variant whose rate is at least the given variant's,
    /// including itself, and re-enables those that were only temporarily disabled. Variants
    /// disabled for other reasons stay disabled.
    /// </summary>
    private void _MK_DataChainHTTP_EnableVar_Temp(MK_Variant aVar)
    {
      MK_Variant aOther = null;

      // Enable this and all lower variants
      for (UInt32 i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        if (null != (aOther = mBA.mVar.MK_Variants_GetVar(i)))
        {
          if (aVar.MK_Variant_GetRate() <= aOther.MK_Variant_GetRate())
          {
            Log.MK_LOGDBGIF(0 == aOther.MK_Variant_GetDisableCnt(),
              "<MK_DataChainHTTP_UpdateDecStat> Variant {0} - Resetting disable count {1}",
              aOther.MK_Variant_GetName(), aOther.MK_Variant_GetDisableCnt());

            aOther.MK_Variant_SetDisableCnt(0);
            if (aOther.MK_Variant_GetStatus() == MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_Temp)
            {
              aOther.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Enabled);

              Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Enabling variant {0} from temporary disabling",
                aOther.MK_Variant_GetName());
            }
          }
        }
      }
    }

    /// <summary>
    /// Disables all higher-rate variants for decoder statistics regardless of their previous
    /// status. The given variant is disabled too only while more than one remains enabled.
    /// </summary>
    private void _MK_DataChainHTTP_DisableVar(MK_Variant aVar)
    {
      MK_Variant aOther = null;

      // disable this and all higher variants
      for (UInt32 i = 0; i < mBA.mVar.MK_Variants_Cnt(); i++)
      {
        if (null != (aOther = mBA.mVar.MK_Variants_GetVar(i)))
        {
          if (aVar.MK_Variant_GetRate() < aOther.MK_Variant_GetRate())
          {
            Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Disabling higher variant {0}",
              aOther.MK_Variant_GetName());

            aOther.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_BAStat);            
          }

        }
      }

      if (1 < mBA.mVar.MK_Variants_CntEnabled())
      {
        Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Disabling current variant {0}",
          aVar.MK_Variant_GetName());

        aVar.MK_Variant_SetStatus(MK_Variant.MK_VariantStatus.MK_kVariantStatus_Disabled_BAStat);
      }
      else
      {
        Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Current variant {0} is not disable because it's the only one available",
          aVar.MK_Variant_GetName());
      }
    }

    /// <summary>
    /// Entry point for decoder statistics of one variant, named case-insensitively; unknown names
    /// are ignored. It computes the drop percentage and updates counters on enabled variants:
    /// repeated high drops disable the variant and those above it for a time, low drops re-enable,
    /// and too many toggles disable higher variants for good.
    /// </summary>
    public void MK_DataChainHTTP_UpdateDecStat(String aVarName, MK_BAStat aStat)
    {
      MK_Variant aVar = null;
      UInt32 aPerc = 0;
      Double aDrop = 0;
      Double aTot = 0;

      // get variant from name  
      if (null != (aVar = this._MK_DataChainHTTP_GetVar(mBA.mVar, aVarName)))
      {
        _MK_DataChainHTTP_CalcCurBAStat(aVar, aStat, ref aTot, ref aDrop);
        
        // Integer percentage truncated toward zero: 30 dropped of 600 total gives 5; no frames
        // gives 0.
        aPerc = (UInt32)((aTot != 0) ? (100.0f * aDrop / aTot) : 0);

        #region [ ElranexStreamingSample ]
        // Debugging info

        mBA.mDecStatLast.mTotal = aStat.mTotal;
        mBA.mDecStatLast.mDropped = aStat.mDropped;
        mBA.mDecStatLast.mTime = aStat.mTime;
        
        Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Variant: {0} Tot: {1}, Drop {2}, Percent: {3}",
          aVarName, aTot, aDrop, (aTot != 0) ? (100.0f * aDrop / aTot) : 0);
        #endregion [ ElranexStreamingSample ]
        
        

        // Disabled variants are not updated, so their counters do not change while disabled.
        if (aVar.MK_Variant_IsEnabled())
        {
          if (aPerc > mConfig.MK_FileConfig_Video_DecStatThs())
          {
            // increment disable cnt
            aVar.MK_Variant_SetDisableCnt(aVar.MK_Variant_GetDisableCnt() + 1);

             #region [ ElranexStreamingSample ]
             // Debugging info
             Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Variant {0} - Disable count {1}",
              aVar.MK_Variant_GetName(), aVar.MK_Variant_GetDisableCnt());
             #endregion [ ElranexStreamingSample ]

            // if we should disable sometimes
            if (0 < mConfig.MK_FileConfig_Video_DecStatDisableCnt() && 
                aVar.MK_Variant_GetDisableCnt() >= mConfig.MK_FileConfig_Video_DecStatDisableCnt())
            {
              // disable temp this and higher vars
              this._MK_DataChainHTTP_DisableVar_Temp(aVar);
            }
          }
          else // enable temp this and lower vars
          {
            // One measurement at or below the threshold clears the disable counters of this
            // variant and every variant with a rate at least as high.
            this._MK_DataChainHTTP_EnableVar_Temp(aVar);
          }

          // if the current var has been toggled many times .. disable the higher ones
          if ( 0 < mConfig.MK_FileConfig_Video_DecStatToggleCnt() &&
              aVar.MK_Variant_GetToggleCnt() > mConfig.MK_FileConfig_Video_DecStatToggleCnt() )
          {
            #region [ ElranexStreamingSample ]
            // Debugging info
            Log.MK_LOGDBG("<MK_DataChainHTTP_UpdateDecStat> Variant {0} - Toggle count {1}",
                       aVar.MK_Variant_GetName(), aVar.MK_Variant_GetToggleCnt());
             #endregion [ ElranexStreamingSample ]

            // disable all higher variants if possible
            this._MK_DataChainHTTP_DisableVar(aVar);
          }
        }
      }
    }
  }
}
