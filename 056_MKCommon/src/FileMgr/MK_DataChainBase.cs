/*
 * Feeds downloaded container data through a parser and hands the resulting samples to per-track
 * source and sink chains, applying DRM decryption on the way. The constructor may prepare a
 * decrypt context from the DRM options. MK_DataChainBase_ResetContainerParser creates the parser,
 * and MK_DataChainBase_ProcessData pushes buffered bytes into it. MK_DataChainBase_SetupTracks
 * builds one MK_Track with a linked sink and source per parsed track, and
 * MK_DataChainBase_ProcessSample drains parsed samples, rebases their times and adds them to the
 * tracks. The fields marked Current are shared by all of these, and the callbacks in mFunc report
 * item start, item end, new track info and track setup to the owner.
 */
using System.Collections.Generic;

using ElvaZo;
using MKCommon;
using ContainerParser;

using MK_U8 = System.Byte;
using MK_S8 = System.SByte;
using MK_U16 = System.UInt16;
using MK_S16 = System.Int16;
using MK_U32 = System.UInt32;
using MK_S32 = System.Int32;
using MK_U64 = System.UInt64;
using MK_S64 = System.Int64;
using MK_F = System.Single;
using MK_DF = System.Double;
using MK_WC = System.Char;

using MK_RES = System.Int32;

using MK_U32_Ptr = System.Object;

using MK_BOOL = System.Boolean;

namespace FileMgr
{
	public class MK_DataChainBase
	{
		/// <summary>
		/// Callback slots, each paired with a context object and filled by the matching
		/// MK_DataChainBase_Set...Func method. A slot left null is skipped wherever the code below
		/// calls it.
		/// </summary>
		public struct Func
		{
			public MK_DataChainBase_ItemStartFunc StartFunc;
			public object StartFuncObj;

			public MK_DataChainBase_ItemEndFunc EndFunc;
			public object EndFuncObj;

			public MK_DataChainBase_SetupTrackFunc SetupTrackFunc;
			public object SetupTrackFuncObj;

			public MK_DataChainBase_NewInfoFunc NewInfoFunc;
			public object NewInfoFuncObj;

			public MK_DataChainBase_OpenFunc OpenFunc;
			public object OpenFuncObj;
		};

		/// <summary>
		/// DRM state for the current data: the decrypt context, whether the content was detected as
		/// encrypted, the package id text taken from the context, and a flag that requests the
		/// one-time encryption check in _MK_DataChainBase_SetupDRM.
		/// </summary>
		public struct sDRM
		{
			public DRM.MK_ElranexDrmParams mDRMParams;
			public MK_BOOL mDRMEncrypted;
			public string mPackageId;
			public MK_BOOL mCheckForDrmContent;
		};

		public ContainerParser.ContainerParser mContainerParser;  /* Current */

		public RBuf mBuf;                        /* Current */

		/// <summary>
		/// Holds MK_Track objects appended by MK_DataChainBase_SetupTracks in parser track order.
		/// _MK_DataChainBase_GetTrack looks tracks up by list position, while
		/// MK_DataChainBase_GetTrackFromIndex matches the index stored in each track.
		/// </summary>
		public LinkedList<object> mTracks = new LinkedList<object>();              /* Current */

		/// <summary>
		/// Owned by this object: replacing it through MK_DataChainBase_SetCurItem, or calling
		/// MK_DataChainBase_Nullify, destroys the previous item. Sample processing and
		/// MK_DataChainBase_IsLive read it without a null check.
		/// </summary>
		public MK_Item mCurItem;                 /* Current */
		public MK_S64 mActualItemStart;          /* Current */

		/// <summary>
		/// Passed to EndFunc by MK_DataChainBase_NotifyEnd.
		/// </summary>
		public MK_ItemStat mItemStat = new MK_ItemStat();    /* Current */
		/// <summary>
		/// Subtracted from box start times in MK_DataChainBase_FileBoxCallback_Start, so source
		/// start times are measured from this position.
		/// </summary>
		public MK_S64 mSeekPos;                  /* Current */

		public Func mFunc;                       /* Current */
		public sDRM mDRM;                        /* Current */

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetItemEndFunc *
		 =======================================================================*/
		public void MK_DataChainBase_SetItemEndFunc(MK_DataChainBase_ItemEndFunc aFunc, object aObj)
		{
			mFunc.EndFunc = aFunc;
			mFunc.EndFuncObj = aObj;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetItemStartFunc *
		 =======================================================================*/
		public void MK_DataChainBase_SetItemStartFunc(MK_DataChainBase_ItemStartFunc aFunc, object aObj)
		{
			mFunc.StartFunc = aFunc;
			mFunc.StartFuncObj = aObj;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetSetupTrackFunc *
		 =======================================================================*/
		public void MK_DataChainBase_SetSetupTrackFunc(MK_DataChainBase_SetupTrackFunc aFunc, object aObj)
		{
			mFunc.SetupTrackFunc = aFunc;
			mFunc.SetupTrackFuncObj = aObj;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetOpenFunc *
		 =======================================================================*/
		public void MK_DataChainBase_SetOpenFunc(MK_DataChainBase_OpenFunc aFunc, object aObj)
		{
			mFunc.OpenFunc = aFunc;
			mFunc.OpenFuncObj = aObj;
		}


		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetNewInfoFunc *
		 =======================================================================*/
		public void MK_DataChainBase_SetNewInfoFunc(MK_DataChainBase_NewInfoFunc aFunc, object aObj)
		{
			mFunc.NewInfoFunc = aFunc;
			mFunc.NewInfoFuncObj = aObj;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_InitDRMParams *
		 =======================================================================*/
		MK_RES _MK_DataChainBase_InitDRMParams(ref DRM.MK_ElranexDrmParams aParams, ref DRM.MK_ElranexDrmOptions aOptions)
		{
			// Any existing context is destroyed first, so an old context is released before a new
			// one may be created.
			if(null != aParams)
			{
				DRM.DRM.MK_ElranexDrmDestroyDecrypt(aParams);
				aParams = null;
			}

			/* No need to init anything if the DRM options is not there or if device key is not there */
			if(null != aOptions && null!= aOptions.mDevicePrivateKey && 0 != aOptions.mLicenseInfo.mLicenseID)
			{
				// A decrypt context is created only when options exist, carry a device private key
				// and have a nonzero license id. Otherwise aParams stays null and MK_S_COND is
				// returned instead of MK_S_OK.
				DRM.DRM.MK_ElranexDrmCreateDecrypt(aOptions, ref aParams);
				return MKResult.MK_S_OK;
			}

			return MKResult.MK_S_COND;
		}


		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_Base *
		 =======================================================================*/
	    public MK_DataChainBase(ref DRM.MK_ElranexDrmOptions aElranexDrmOptions)
		{
			MK_RES res = MKResult.MK_S_OK;

			/**/

			mBuf = new RBuf();
			mContainerParser = null;

			/* Setup DRM header */
			if(MKResult.MK_FAIL(_MK_DataChainBase_InitDRMParams(ref mDRM.mDRMParams, ref aElranexDrmOptions)))
			{
				// On failure the constructor returns early; mBuf has already been created, but the
				// package id is not filled in.
				Log.MK_LOGERR("<FileMgr> Failed to init DRM parameters");
				return;
			}

			// The package id string is refreshed only when a decrypt context now exists; with no
			// context it keeps its default.
			if(null != mDRM.mDRMParams)
			{
				if(null != mDRM.mPackageId)
				{
					mDRM.mPackageId = null;
				}
				mDRM.mPackageId = mDRM.mDRMParams.mPackageID.ToString();
			}
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_Nullify *
		 =======================================================================*/
		public void MK_DataChainBase_Nullify()
		{
			/*
			 * Destroy stuff
			 */

			if(null != mContainerParser)
			{
				// The parser, buffer, DRM context and current item are released, but mTracks is
				// left as it is.
				mContainerParser.MK_ContainerParser_Destroy();
				mContainerParser = null;
			}
			mBuf = null;


			if(null != mDRM.mDRMParams)
			{
				DRM.DRM.MK_ElranexDrmDestroyDecrypt(mDRM.mDRMParams);
				mDRM.mDRMParams = null;
			}

			MK_DataChainBase_DestroyCurItem();
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_GetTrackFromIndex *
		 =======================================================================*/
		MK_Track MK_DataChainBase_GetTrackFromIndex(MK_U32 aIdx)
		{
			// Matches the index each MK_Track was given when it was created, not its position in
			// the list; returns null when no track carries that index.
			foreach (var n in mTracks )
			{
				if(((MK_Track)n).MK_Track_Idx() == aIdx)
				{
					return (MK_Track)n;
				}
			}

			return null;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_GetFileSrcFromTrackIndex *
		 =======================================================================*/
		MK_FileSrc MK_DataChainBase_GetFileSrcFromTrackIndex(MK_U32 aIdx)
		{
			MK_Track t;

			/**/

			if(null != (t = MK_DataChainBase_GetTrackFromIndex(aIdx)))
			{
				return t.MK_Track_GetSrc();
			}

			return null;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_GetFileSrcFromTrackId *
		 =======================================================================*/
		MK_FileSrc MK_DataChainBase_GetFileSrcFromTrackId(MK_U32 aTrackId)
		{
			MK_U32 i;
			MK_U32 id;

			/**/

			for(i = 0; i < _MK_DataChainBase_GetTrackCnt(); i ++)
			{
				// The parser is asked for the track id at each list position i, and the source is
				// taken from the track at that same position. This matches parser order as long as
				// MK_DataChainBase_SetupTracks appended every parser track.
				id = mContainerParser.MK_ContainerParser_GetTrackIdByIndex(i);

				if(id == aTrackId)
				{
					return MK_DataChainBase_GetFileSrc(i);
				}
			}

			return null;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_GetFileSrc *
		 =======================================================================*/
		MK_FileSrc MK_DataChainBase_GetFileSrc(MK_U32 aIdx)
		{
			MK_Track t;
			MK_FileSrc f = null;

			/**/

			if(null != (t = _MK_DataChainBase_GetTrack(aIdx)))
			{
				f = t.MK_Track_GetSrc();
			}

			return f;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_ResetSrcs *
		 =======================================================================*/
		public void MK_DataChainBase_ResetSrcs()
		{
			MK_FileSrc f;

			/**/

			foreach (MK_Track t in mTracks)
			{
				if(null != (f = t.MK_Track_GetSrc()))
				{
					// Resets the source of every track; tracks without a source are skipped.
					f.MK_FileSrc_Reset();
				}
			}
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_IsLive *
		 =======================================================================*/
		public MK_BOOL MK_DataChainBase_IsLive()
		{
			// Dereferences mCurItem, so a current item must be set before this is called.
			return (MK_AssetType.kAssetType_Live == mCurItem.MK_Item_GetAssetType());
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_SetupDRM *
		 =======================================================================*/
		MK_RES _MK_DataChainBase_SetupDRM(ref RBuf aBuf)
		{
			byte[] tmp = new byte[DRM.DRM.MP4_BOX_HEADER_SIZE];
			// The check runs only while mCheckForDrmContent is set and clears the flag afterwards,
			// so detection happens once each time the flag is raised.
			if (mDRM.mCheckForDrmContent)
			{
				// Peeks one box header's worth of bytes. If fewer are available, no decision is
				// made, mDRMEncrypted keeps its previous value, and the flag is still cleared
				// below.
				if (DRM.DRM.MP4_BOX_HEADER_SIZE == aBuf.Peek(tmp, 0, (int)DRM.DRM.MP4_BOX_HEADER_SIZE))
				{
					// The assignment records the detection result in mDRMEncrypted, which later
					// gates both box and sample decryption.
					if (mDRM.mDRMEncrypted = DRM.DRMExternalApi.MK_ElranexDrmContentIsEncrypted(tmp, DRM.DRM.MP4_BOX_HEADER_SIZE))
					{
						if (null == mDRM.mDRMParams)
						{
							Log.MK_LOGERR("<FileMgr> File contains DRM header but no DRM-params have been configured");
							// Encrypted content with no decrypt context stops processing with the
							// DRM precondition error.
							return DRM.DRMResult.MK_E_DRM_PCOND;
						}
					}
					else if (null != mDRM.mDRMParams)
					{
						Log.MK_LOGWARN("<FileMgr> File is not DRM encrypted but DRM-params have been configured. Ignoring DRM-params");
						// For unencrypted content, a configured context is released so that no
						// decryption is attempted.
						DRM.DRM.MK_ElranexDrmDestroyDecrypt(mDRM.mDRMParams);
						mDRM.mDRMParams = null;
					}
				}

				mDRM.mCheckForDrmContent = false;
			}

			return MKResult.MK_S_OK;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_ProcessData *
		 =======================================================================*/
		public MK_RES MK_DataChainBase_ProcessData(ref RBuf aBuf, ContainerParser.ContainerParser aCP)
		{
			MK_RES res = MKResult.MK_S_COND;

			/* Setup DRM */
			if( MKResult.MK_FAIL(res = _MK_DataChainBase_SetupDRM(ref aBuf)) )
			{
				Log.MK_LOGERR("MK_DataChainBase_SetupDRM failed {0:x}", res);
				return res;
			}

			// Loops while the buffer has readable bytes; each pass may decrypt and then parses a
			// box.
			while(0 != aBuf.Readable())
			{
				// b is what the parser receives; it starts as aBuf, and MK_ElranexDrmDecryptBox
				// may replace it through ref.
				RBuf b = aBuf;

				/* Decrypt, if needed */

				/* Wait until the full mdat box has arrived and then process it all at once.
				 * This way we will not need to decrypt the incomplete meta HTTP-boxes several times. */
				if( (mDRM.mDRMEncrypted && !aCP.MK_ContainerParser_HasIncompletMdat() && !MKResult.MK_OK(res = DRM.DRM.MK_ElranexDrmDecryptBox(mDRM.mDRMParams, ref b))) ||
					!MKResult.MK_OK(res = aCP.MK_ContainerParser_ParseBox(b)) )
				{
					// Decryption is tried only for encrypted content and only once the parser has
					// no incomplete mdat; otherwise, or after a successful decrypt, the box is
					// parsed. The first result for which MKResult.MK_OK is false ends the loop,
					// and that result is returned.
					break;
				}

			}

			return res;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_NotifyEnd *
		 =======================================================================*/
		public MK_RES MK_DataChainBase_NotifyEnd()
		{
			MK_RES res = MKResult.MK_S_OK;

			/**/

			if(null != mFunc.EndFunc)
			{
				// EndFunc receives the item statistics. A failure is logged and passed back; any
				// other result is returned as is, and MK_S_OK is returned when no EndFunc is set.
				if(MKResult.MK_FAIL(res = mFunc.EndFunc(mItemStat)))
				{
					Log.MK_LOGERR("EndFunc failed {0:x}", res);
					return res;
				}
			}

			return res;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_HandleInstreamParams *
		 =======================================================================*/
		MK_RES _MK_DataChainBase_HandleInstreamParams(MK_Track aTrack,  MK_Sample aSample)
		{
			MK_TrackInfo trackinfo = null;
			// Scans a sync video sample as a run of units, each preceded by a four-byte length
			// read with Endian.MK_LdB_U32. Units whose first byte is 103 are copied into sps and
			// those starting with 104 into pps, at most ten of each; further ones are skipped.
			MK_FBuf[] sps = new MK_FBuf[10];
			int sps_cnt = 0;
			MK_FBuf[] pps = new MK_FBuf[10];
			MK_U32 pps_cnt = 0;
			MK_U32 i = 0;
			MK_U32 len;
			byte[] data;
			MK_U32 k;

			data = aSample.MK_Sample_GetData();

			MK_U32 end = aSample.MK_Sample_GetDataLen();
			// end is clamped to the real array, so a stated length larger than the data, or a null
			// data array, cannot make the scan read past it.
			if(null == data)
			{
				end = 0;
			}
			else if(end > (MK_U32)data.Length)
			{
				end = (MK_U32)data.Length;
			}

			while(i < end)
			{
				// Fewer than four remaining bytes cannot hold a length prefix, so trailing bytes
				// are ignored.
				if(end - i < 4)
				{
					break;
				}

				len = Endian.MK_LdB_U32(data,i);
				i += 4;

				// A unit that claims more bytes than remain ends the scan, and units already
				// collected are still used. Example: with end 12, a length of 3 read at i 0 moves
				// i to 4; 3 fits in the 8 remaining bytes, so the unit is handled and i becomes 7.
				// The next length is read at 7, i becomes 11, and any length above 1 stops the
				// loop.
				if(len > end - i)
				{
					break;
				}

				// A zero length is skipped; i has already moved past the prefix, so the loop still
				// advances.
				if(0 == len)
				{
					continue;
				}

				if(103 == data[i] && sps_cnt < sps.Length)
				{
					sps[sps_cnt] = new MK_FBuf();
					sps[sps_cnt].Buf = new byte[len];
					System.Buffer.BlockCopy(data, (MK_S32)i, sps[sps_cnt].Buf, 0, (MK_S32)len);
					sps[sps_cnt].Sz = len;
					sps_cnt ++;
				}
				else if(104 == data[i] && pps_cnt < pps.Length)
				{
					pps[pps_cnt] = new MK_FBuf();
					pps[pps_cnt].Buf = new byte[len];
					System.Buffer.BlockCopy(data, (MK_S32)i, pps[pps_cnt].Buf, 0, (MK_S32)len);
					pps[pps_cnt].Sz = len;
					pps_cnt ++;
				}

				i += len;
			}

			// New track info is built only when both kinds of unit were found. It is copied into
			// the track's own info, passed to NewInfoFunc and then destroyed, so the callback must
			// not keep trackinfo.
			if(0 != sps_cnt && 0 != pps_cnt)
			{
				trackinfo = new MK_TrackInfo_H264(sps, (MK_U32)sps_cnt, pps, pps_cnt);

				if(null != trackinfo)
				{
					aTrack.MK_Track_GetInfo().MK_TrackInfo_Copy(trackinfo);

					if(null != mFunc.NewInfoFunc)
					{
						mFunc.NewInfoFunc(aTrack, trackinfo);
					}
					trackinfo.MK_TrackInfo_Destroy();
				}
			}

			// Drops the copied unit buffers. The method returns MK_S_OK in every case, including
			// when nothing was found.
			for(k = 0; k < sps_cnt; k++)
				sps[k].Buf = null;
			for(k = 0; k < pps_cnt; k++)
				pps[k].Buf = null;

			return MKResult.MK_S_OK;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_IsTrackEnded *
		 =======================================================================*/
		MK_BOOL _MK_DataChainBase_IsTrackEnded(MK_U32 aIdx)
		{
			MK_FileSrc s;

			/**/

			if(mContainerParser.MK_ContainerParser_IsTrackEnded(aIdx))
			{
				if(null != (s = MK_DataChainBase_GetFileSrc(aIdx)))
				{
					if(!s.MK_FileSrc_GetEnded() && s.MK_FileSrc_GetEnabled())
					{
						if(MK_DataChainBase_IsLive())
							return true;

						s.MK_FileSrc_SetEnded(true);

						return true;
					}
				}
			}

			return false;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_UpdateTotTime *
		 =======================================================================*/
		void _MK_DataChainBase_UpdateTotTime()
		{
			MK_FileSrc f;
			MK_FileSrc max;

			/**/

			max = null;

			// The first pass finds the enabled source with the largest next time, scaling each
			// candidate to the current maximum's time resolution before comparing. Example: A has
			// next 180000 at resolution 90000, and B has next 144000 at 48000; B scaled to 90000
			// is 270000, which is above 180000, so B becomes the maximum.
			foreach (MK_Track t in mTracks)
			{
				if(null != (f = t.MK_Track_GetSrc()))
				{
					if(f.MK_FileSrc_GetEnabled())
					{
						if(null == max || MK_FracS64.MK_FracS64_Scale(new MK_FracS64(f.MK_FileSrc_GetNext(), f.MK_FileSrc_GetTimeRes()), max.MK_FileSrc_GetTimeRes(), true).Num > max.MK_FileSrc_GetNext())
						{
							max = f;
						}
					}
				}
			}

			foreach (MK_Track t in mTracks)
			{
				if(null != (f = t.MK_Track_GetSrc()))
				{
					if(f.MK_FileSrc_GetEnabled())
					{
						// The second pass sets every enabled source's total time to that maximum
						// in its own resolution and sets its file base to 0; in the example A gets
						// 270000 and B gets 144000. ProcessSample adds total time minus file base
						// to later sample times, so new data continues after the longest track.
						MK_FracS64 fr = MK_FracS64.MK_FracS64_Scale(new MK_FracS64(max.MK_FileSrc_GetNext(), max.MK_FileSrc_GetTimeRes()), f.MK_FileSrc_GetTimeRes(), true);

						Log.MK_LOGDBG("Setting total time to {0}", fr.Num/(double)fr.Den);
						f.MK_FileSrc_SetTotTime(fr.Num);
						f.MK_FileSrc_SetFileBase(0);
					}
				}
			}
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::_MK_DataChainBase_SrcsEnded *
		 =======================================================================*/
		bool _MK_DataChainBase_SrcsEnded()
		{
			MK_FileSrc f;
			MK_U32 i;
	        // end starts true, so with no tracks, or no enabled sources, everything counts as
	        // ended.
	        MK_BOOL end = true;

			/**/

			for(i = 0; i < _MK_DataChainBase_GetTrackCnt(); i ++)
			{
				if((f = MK_DataChainBase_GetFileSrc(i)) != null)
				{
					if(f.MK_FileSrc_GetEnabled())
					{
						// Because _MK_DataChainBase_IsTrackEnded returns false for a source
						// already marked ended, a non-live item reports all ended only when every
						// enabled track ends within the same call.
						if(!_MK_DataChainBase_IsTrackEnded(i))
						{
							end = false;
						}
					}
				}
			}

			return end;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_ProcessSample *
		 =======================================================================*/
	    public MK_RES MK_DataChainBase_ProcessSample()
		{
			MK_RES  res = MKResult.MK_S_OK;
			MK_Sample  sample;
			MK_U32      tr_idx = 0;
			MK_FileSrc f;
			MK_BOOL    ok = true;

			MK_Track t = null;

			/**/

			while(null != (sample = mContainerParser.MK_ContainerParser_GetNextSample(ref tr_idx)))
			{
				if(null != (t = MK_DataChainBase_GetTrackFromIndex(tr_idx)))
				{
					if(null != (f = t.MK_Track_GetSrc()))
					{
						if(!f.MK_FileSrc_GetEnded() && f.MK_FileSrc_GetEnabled())
						{
							/* Time */
							sample.mTime += f.MK_FileSrc_GetTotTime() - f.MK_FileSrc_GetFileBase() + f.MK_FileSrc_GetMfex();
							// The line above moved the sample time onto the item timeline by
							// adding total time minus file base plus the mfex adjustment. Example:
							// a parser time of 1000, total time 270000, file base 0 and mfex 0
							// give 271000; with a duration of 3000, the source's next time becomes
							// 274000.
							f.MK_FileSrc_SetNext(sample.mTime + sample.mDur);
							/* Decrypt, if needed */
							if(mDRM.mDRMEncrypted && sample.MK_Sample_IsSyncSample() && t.MK_Track_IsVideo())
							{
								// Only sync samples of video tracks in encrypted content are
								// passed to the sample decryptor.
								DRM.DRM.MK_ElranexDrmDecryptSample(mDRM.mDRMParams, sample.mData, sample.mDataLen);
							}

							if(mCurItem.MK_Item_IsEnded(Time.MK_Time_Init(sample.mTime, f.MK_FileSrc_GetTimeRes(), false)))
							{
								// Once the current item reports it has ended at this sample's
								// time, the source is marked ended; this sample is not added, and
								// later samples for the source go to the destroy branch.
								f.MK_FileSrc_SetEnded(true);
							}
							else
							{
								/* Search for params */
								if(t.MK_Track_IsVideo() && sample.MK_Sample_IsSyncSample())
								{
									// Sync video samples are scanned for parameter units before
									// they are added, so new track info reaches NewInfoFunc ahead
									// of the sample.
									if(MKResult.MK_FAIL(res = _MK_DataChainBase_HandleInstreamParams(t, sample)))
									{
										Log.MK_LOGERR("_MK_DataChainBase_HandleInstreamParams failed {0:x}", res);
										return res;
									}
								}

								/* Add sample */

								if(MKResult.MK_FAIL(res = t.MK_Track_AddSample(sample)))
								{
									return res;
								}
								if(MKResult.MK_S_COND == res)
								{
									// MK_S_COND from a track marks the whole call as conditional,
									// though later samples are still added.
									ok = false;
								}
							}
						}
						else
						{
							// Samples for ended or disabled sources, for tracks without a source,
							// or for unknown track indexes are destroyed here.
							sample.MK_Sample_Destroy();
						}
					}
					else
					{
						sample.MK_Sample_Destroy();
					}
				}
				else
				{
					sample.MK_Sample_Destroy();
				}
			}

			/* Are all tracks done? */
			if(_MK_DataChainBase_SrcsEnded())
			{
				// When every enabled source has ended on a live item, total times are advanced so
				// that later samples are placed after the longest track's end.
				if(MK_DataChainBase_IsLive())
					_MK_DataChainBase_UpdateTotTime();
			}

			// A res that does not pass is returned as is. Otherwise the call returns MK_S_COND if
			// any add returned MK_S_COND, and else res, which is the last add result or MK_S_OK.
			if(!MKResult.MK_PASS(res) || ok)
			{
				return res;
			}

			return MKResult.MK_S_COND;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_IsItemEnded *
		 =======================================================================*/
		public bool MK_DataChainBase_IsItemEnded()
		{
			MK_FileSrc f;

			/**/

			foreach (MK_Track t in mTracks)
			{
				// Returns true when every enabled source is marked ended, and also when there are
				// no tracks or none of them are enabled.
				if(null != (f = t.MK_Track_GetSrc()))
				{
					if(f.MK_FileSrc_GetEnabled())
					{
						if(!f.MK_FileSrc_GetEnded())
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_FileBoxCallback_Start *
		 =======================================================================*/
		public MK_RES MK_DataChainBase_FileBoxCallback_Start(string aName, MK_S64 aTime)
		{
			MK_FileSrc s;

			/**/

			Log.MK_LOGDBG("MK_DataChainHTTP_FileBoxCallback Start, Name: {0}", aName);

			foreach (MK_Track t in mTracks)
			{
				if(null != (s = t.MK_Track_GetSrc()))
				{
					// Each source starts at the box time minus mSeekPos, converted to that
					// source's time resolution by Time.MK_Time_Scale.
					MK_S64 time = Time.MK_Time_Scale(aTime - mSeekPos, s.MK_FileSrc_GetTimeRes(), 1, true);
					s.MK_FileSrc_Start(time);

					/* Check for Start Func */
					if(mFunc.StartFunc != null)
					{
						mFunc.StartFunc(aName);
						// StartFunc is one-shot: it is cleared after its first call, which happens
						// at the first track with a source, and fires again only if it is set
						// again.
						mFunc.StartFunc = null;
					}
				}
			}

			return MKResult.MK_S_OK;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_DestroyCurItem *
		 =======================================================================*/
		public void MK_DataChainBase_DestroyCurItem()
		{
			if(null != mCurItem)
			{
				// Fragment items are destroyed through MK_FragItem_Destroy and any other item is
				// nullified; either way the reference is then dropped.
				if(mCurItem.MK_Item_GetType() == MK_ItemType.kItemType_Frag)
				{
					MK_FragItem f = (MK_FragItem)(object)mCurItem;
					f.MK_FragItem_Destroy();
				}
				else
				{
					mCurItem.MK_Item_Nullify();
				}
				mCurItem = null;
			}
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetCurItem *
		 =======================================================================*/
		public void MK_DataChainBase_SetCurItem(MK_Item aItem)
		{
			// The previous item is destroyed first, so passing the item that is already current
			// destroys it before it is stored.
			MK_DataChainBase_DestroyCurItem();

			mCurItem = aItem;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_ResetContainerParser *
		 =======================================================================*/
		public MK_RES MK_DataChainBase_ResetContainerParser(MK_FileBoxFunc aFunc,  object aObj)
		{
			// Any previous parser is destroyed, and the new one gets the file box callback before
			// any data reaches it.
			if(null != mContainerParser)
			{
				mContainerParser.MK_ContainerParser_Destroy();
				mContainerParser = null;
			}

			mContainerParser = new ContainerParser.ContainerParser();
			mContainerParser.MK_ContainerParser_SetFileBoxFunc(aFunc, aObj);

			return MKResult.MK_S_OK;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_SetupTracks *
		 =======================================================================*/
		public MK_RES MK_DataChainBase_SetupTracks(MK_Config aConfig)
		{
			MK_U32 num;
			MK_U32 t;

			MK_Track b;
			MK_TrackInfo inf;

			MK_S64 th;
			MK_S64 tm;

			/**/

			MKType.MK_ASSERT(null != mTracks);

			// Tracks are created only when the parser knows at least one track and has a moov box;
			// otherwise MK_S_COND is returned and nothing is added. mTracks is not cleared, so a
			// second call appends another set.
			if(0 !=(num = mContainerParser.MK_ContainerParser_GetNumberOfTracks()) &&
				mContainerParser.MK_ContainerParser_HasMoovBox())
			{
				for(t = 0; t < num; t ++)
				{
					// Each track keeps the parser index t, which
					// MK_DataChainBase_GetTrackFromIndex later matches. A track whose info is null
					// is not added, which shifts list positions relative to parser indexes.
					if(null != (b = new MK_Track(mContainerParser.MK_ContainerParser_GetTrackInfo(t), t)))
					{
						if(null != (inf = b.MK_Track_GetInfo()))
						{
							MK_FileSrc src;

							/* Copy track info */
							b.mTrackInfoInt = b.mTrackInfo.MK_TrackInfo_Copy();

							// The track is in mTracks from here on, even if creating its source
							// fails below.
							mTracks.AddLast(b);


							th = aConfig.MK_Config_GetBufferThs();
							tm = aConfig.MK_Config_GetBufferMin();

							// Each sink uses the configured buffer minimum and threshold together
							// with the track's own time resolution.
							b.MK_Track_SetSink(new MK_Sink(tm, th, b.MK_Track_GetTimeRes()));

							if(null == (b.mSrc = MK_FileSrc.MK_SrcNode_Create(inf.mTimeRes)))
							{
								Log.MK_LOGERR("Failed to create src node");
								return MKResult.MK_E_FAIL;
							}

							// Only tracks whose info type is nonzero get an enabled source;
							// disabled sources are skipped by sample processing and by the end
							// checks.
							if(0 != inf.mType)
							{
								if(null != (src = b.MK_Track_GetSrc()))
								{
									src.MK_FileSrc_SetEnabled(true);
								}
							}

							// Links the sink and the source in both directions.
							b.mSink.mDown = b.mSrc;
							b.mSrc.mUp = b.mSink;

							if(null != mFunc.SetupTrackFunc)
							{
								// The callback gets the track by ref, but assigning a new object
								// to it does not change the entry already in mTracks.
								mFunc.SetupTrackFunc(ref b);
							}
						}
					}
				}
				return MKResult.MK_S_OK;
			}

			return MKResult.MK_S_COND;
		}

		/*=======================================================================
		 * MK_DataChainBase_Base::MK_DataChainBase_MfexCompensate *
		 =======================================================================*/
		public void MK_DataChainBase_MfexCompensate(ContainerParser.ContainerParser.MfexBox  aMfexBox)
		{
			MK_U32 i;
			MK_FileSrc src;

			/**/
			if(null != aMfexBox)
			{
				// For each mfex entry, the source of the track with that id gets the adjustment
				// that MK_DataChainBase_ProcessSample adds to every later sample time; ids with no
				// matching source are ignored.
				for(i = 0; i < Elranex.MK_MfexBox_Cnt(aMfexBox); i ++)
				{
					if(null != (src = MK_DataChainBase_GetFileSrcFromTrackId(Elranex.MK_MfexBox_TrackId(aMfexBox, i))))
					{
						src.MK_FileSrc_SetMfex(Elranex.MK_MfexBox_Adjustment(aMfexBox, i));
						Log.MK_LOGDBG("Mfex compensating: {0}, track {1}", Elranex.MK_MfexBox_Adjustment(aMfexBox, i), Elranex.MK_MfexBox_TrackId(aMfexBox, i));
					}
				}
			}
		}

		/*
		 * Get the number of the tracks
		 */
		public MK_RES _MK_DataChainBase_GetTrackCnt()
		{
			return mTracks.Count;
		}

		/*
		 * Get the track from an index
		 */
		public MK_Track _MK_DataChainBase_GetTrack(MK_U32 aIdx)
		{
			MK_U32 i = 0;

			// Walks the list by position and returns null when aIdx is at or past the count.
			foreach(MK_Track t in mTracks)
			{
				if(i == aIdx)
				{
					return t;
				}

				i++;
			}

			return null;
		}
	};
}
