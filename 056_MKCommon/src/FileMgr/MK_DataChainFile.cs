/*
 * Streams a local MP4 file into the shared data chain, reading it in 10000-byte chunks on a
 * self-rescheduling event-control callback. Opening, stepping or seeking runs Setup, which opens
 * the file, checks the start for DRM encryption, probes the file's tail for an mfra box and then
 * walks top-level boxes to reach moov. The parser reports boxes back through FileBoxCallback,
 * which sets up tracks, derives the duration and handles the item's start offset. Read, Stop,
 * Enable and Disable all lock on the same mCtrl object, and mCtrl_enabled decides whether ReadFunc
 * reads or only re-queues itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using ContainerParser;
using DRM;
using ElvaZo;
using MKCommon;

namespace FileMgr
{
	/// <summary>
	/// Holds the state shared by the file data chain: the base chain and its buffer, the event
	/// controller with its enable flag, the open file and the configuration.
	/// </summary>
	public class _MK_DataChainFile
	{
		public MK_DataChainBase mBase;
		public MK_EvtCtrl mCtrl;
		/// <summary>
		/// When false, ReadFunc re-queues itself without reading until EnableEvtCtrl sets it again
		/// or the item ends.
		/// </summary>
		public Boolean mCtrl_enabled;
		public MK_File mFile;
		private MK_EvtCtrl mEvtCtrl;
		/// <summary>
		/// Set by Setup when ReadMfra returns anything other than MK_S_COND.
		/// </summary>
		public Boolean mIsFragmented;
		/// <summary>
		/// Last '/'-separated segment of the opened resource, used as the box-start name and as the
		/// URL reported by GetPosition.
		/// </summary>
		public String mFileName;
		public MK_Config mConfig;
	}
	
	/// <summary>
	/// Open must run before ReadFunc, Seek or Step, because those use mCtrl, which Open assigns.
	/// </summary>
	public class MK_DataChainFile : _MK_DataChainFile
	{
		private const uint READ_SIZE_MFRO = 16;
		private const uint READ_SIZE = 10000;
		private const uint MP4_BOX_TYPE_MDAT = 0x6D646174; // 'mdat'
		private const uint MP4_BOX_TYPE_MOOV = 0x6D6F6F76; // 'moov'
		
		public MK_DataChainFile(ref MK_Config aConfig, ref MK_ElranexDrmOptions aElranexDrmOptions)
		{
			int e = MKResult.MK_S_OK;
			MKType.MK_ASSERT(null != aElranexDrmOptions);
			
			if ((this.mBase = new MK_DataChainBase(ref aElranexDrmOptions)) == null)
			{
				Log.MK_LOGERR("MK_DataChainBase_Init failed");
				MK_DataChainFile_Free();
				return;
			}
			// Setup later sets this to true when the mfra probe finds a box.
			this.mIsFragmented = MKResult.MK_FALSE;
			this.mConfig = aConfig;
		}
		
		/// <summary>
		/// Runs as a queued event-control call under the mCtrl lock. Each run reads one chunk,
		/// parses it and processes samples, then queues itself again until the item ends or
		/// ProcessSample fails. The lock is re-entrant, so the nested Disable call from
		/// ProcessInternal on EOF does not deadlock.
		/// </summary>
		private int MK_DataChainFile_ReadFunc()
		{
			int e = MKResult.MK_E_FAIL;
			Log.MK_LOGTRAC("<FileMgr> Enter MK_DataChainFile_ReadFunc");
			MK_EvtCtrl evt = this.mCtrl;
			System.Threading.Monitor.Enter(evt);
			try {

			// While disabled, no data is read, but the loop is kept alive by re-queuing. Once the
			// item has ended, processing goes ahead even if disabled.
			if (!this.mCtrl_enabled && !this.mBase.MK_DataChainBase_IsItemEnded())
			{
				Log.MK_LOGTRAC("<FileMgr> Leave MK_DataChainFile_ReadFunc 0");
				this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 20);
				return MKResult.MK_S_OK;
			}
			
			if (MKResult.MK_OK(e = MK_DataChainFile_ProcessInternal()))
			{
				// Sample processing only happens after a successful parse. A failure here stops
				// the loop, because nothing is re-queued.
				if (MKResult.MK_FAIL(e = this.mBase.MK_DataChainBase_ProcessSample()))
				{
					Log.MK_LOGTRAC("<FileMgr> Leave MK_DataChainFile_ReadFunc 1");
					return e;
				}
				// MK_S_COND from ProcessSample means nothing more is available for now. The call
				// is re-queued with the longer value, unless the item has ended.
				if (MKResult.MK_S_COND == e)
				{
					Log.MK_LOGTRAC("<FileMgr> MK_DataChainFile_ReadFunc MK_S_COND");
					
					if (this.mBase.MK_DataChainBase_IsItemEnded())
					{
						this.mBase.MK_DataChainBase_NotifyEnd();
						return e;
					}
					this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 20);
					return e;
				}
				
				if (this.mBase.MK_DataChainBase_IsItemEnded())
				{
					this.mBase.MK_DataChainBase_NotifyEnd();
					Log.MK_LOGTRAC("<FileMgr> Leave MK_DataChainFile_ReadFunc 2");
					return e;
				}
				this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 10);
				Log.MK_LOGTRAC("<FileMgr> Leave MK_DataChainFile_ReadFunc 3");
				return e;
			}
			// A parse or read result that is not OK, including the EOF case MK_S_COND, still
			// re-queues the call.
			this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 10);
			Log.MK_LOGTRAC("<FileMgr> Leave MK_DataChainFile_ReadFunc 4");
			return e;
			
			}
			finally {
				Monitor.Exit(evt);
			}
		}
		
		/// <summary>
		/// Reads the first 32 bits at the current position as a big-endian box size and rejects
		/// sizes larger than the file. It then rewinds to offset 0, copies that many bytes into the
		/// base buffer and parses boxes until the parser fails or reports a moov box.
		/// </summary>
		private int MK_DataChainFile_ReadMoov()
		{
			int r = 0;
			int res = MKResult.MK_S_OK;
			RBuf _buf = new RBuf();
			byte[] moovSize_b = new byte[8];
			UInt32 moovSize = 0;
			
			Log.MK_LOGTRAC("<MK_DataChainFile_ReadMoov> Enter");
			
			if (this.mFile == null)
			{
				return MKResult.MK_E_FAIL;
			}
			
			// Find size of moov
			this.mFile.MK_File_Read(moovSize_b, 8);
			moovSize = Endian.MK_LdB_U32(moovSize_b, 0);
			if (moovSize > this.mFile.MK_File_Size())
			{
				Log.MK_LOGERR("<MK_DataChainFile_ReadMoov> Invalid moov box size {0}", moovSize);
				return MKResult.MK_E_FAIL;
			}
			// reset file read pointer to start of stream
			this.mFile.MK_File_Seek(0, SeekOrigin.Begin);
			
			byte[] moov_b = new byte[moovSize];
			r = this.mFile.MK_File_Read(moov_b, moovSize);
			// Reserves space for the bytes actually read, which may be fewer than moovSize at end
			// of file.
			this.mBase.mBuf.Reserve(r);
			r = this.mBase.mBuf.Write(moov_b, r);
			
			if (0 > r)
			{
				Log.MK_LOGERR("<MK_DataChainFile_ReadMoov> Failed to read moov box (error code = {0})", r);
				return r;
			}
			// An empty read disables the controller and returns MK_S_COND rather than an error.
			if (r == 0)
			{
				Log.MK_LOGDBG("<MK_DataChainFile_ReadMoov> EOF");
				MK_DataChainFile_DisableEvtCtrl();
				return MKResult.MK_S_COND;
			}
			
			_buf = this.mBase.mBuf;
			// Parse the box
			while (0 < (r = _buf.Readable()))
			{
				if (!MKResult.MK_OK(res = this.mBase.mContainerParser.MK_ContainerParser_ParseBox(_buf))
				    ||  this.mBase.mContainerParser.MK_ContainerParser_HasMoovBox() == true)
				{
					break;
				}
			}
			Log.MK_LOGTRAC("<MK_DataChainFile_ReadMoov> Leave - {0}", res);
			return res;
		}
		
		/// <summary>
		/// Walks top-level boxes by their 8-byte headers (32-bit size, 32-bit type). On finding
		/// moov, it leaves the file positioned for ReadMoov or ProcessInternal. Returns MK_E_FAIL
		/// if the file ends before a moov header.
		/// </summary>
		private int MK_DataChainFile_SkipToMoov(MK_File aFile)
		{
			byte[] s = new byte[8];
			uint size = 0;
			uint type = 0;
			Boolean foundMdat = MKResult.MK_FALSE;
			
			while (8 == this.mFile.MK_File_Read(s, 8))
			{
				size = Endian.MK_LdB_U32(s, 0);
				type = Endian.MK_LdB_U32(s, 4);
				
				if (type == MP4_BOX_TYPE_MDAT)
				{
					foundMdat = MKResult.MK_TRUE;
				}
				if (type == MP4_BOX_TYPE_MOOV)
				{
					// If mdat came first, the file is rewound 8 bytes so the moov header is read
					// again. Otherwise it restarts at offset 0 and the boxes are parsed in order.
					if (foundMdat)
					{
						this.mFile.MK_File_Seek(this.mFile.MK_File_Pos() - 8, SeekOrigin.Begin);
					}
					else
					{
						this.mFile.MK_File_Seek(0, SeekOrigin.Begin);
					}
					return MKResult.MK_S_OK;
				}
				// A size of 1 means a 64-bit size follows. Sixteen header bytes have been consumed
				// by then, so the skip is largeSize - 16.
				if (size == 1)
				{
					if (8 != this.mFile.MK_File_Read(s, 8))
					{
						break;
					}
					ulong largeSize = ((ulong)Endian.MK_LdB_U32(s, 0) << 32) | Endian.MK_LdB_U32(s, 4);
					this.mFile.MK_File_Seek((long)largeSize - 16, SeekOrigin.Current);
					continue;
				}
				// Regular box: for example, size 100 at offset 0 leaves the position at 8, and
				// seeking +92 lands on the next header at 100.
				this.mFile.MK_File_Seek(size - 8, SeekOrigin.Current);
			}
			return MKResult.MK_E_FAIL;
		}
		
		/// <summary>
		/// Returns the text after the last '/', so "dir/sub/clip.mp4" gives "clip.mp4". A string
		/// without '/' comes back whole.
		/// </summary>
		public string MK_DataChainFile_ParseResource(string aResource)
		{
			string[] res = aResource.Split('/');
			return res[res.Length - 1];
		}
		
		/// <summary>
		/// Prepares a new item: it sets the current item and a fresh parser, reopens the file and
		/// runs the DRM checks. It then probes for mfra and positions at or parses moov.
		/// aUseFastStart is accepted but not read.
		/// </summary>
		private int MK_DataChainFile_Setup(ref MK_Item aItem, ref Boolean aUseFastStart)
		{
			int res = MKResult.MK_E_FAIL;
			byte[] encHeader = new byte[8];
			MK_Common mkComm = new MK_Common();
			string r = null;
			
			// set the tracks new items
			this.mBase.MK_DataChainBase_SetCurItem(aItem.MK_Item_Copy());
			// create new container parser
			this.mBase.MK_DataChainBase_ResetContainerParser(MK_DataChainFile_FileBoxCallback, this);
			// remove the old file if there is one
			if (this.mFile != null)
			{
				this.mFile.MK_File_Close();
			}
			this.mFile = new MK_File();
			
			r = mkComm.MK_Common_GetResourceFromUrl(this.mBase.mCurItem.MK_Item_GetUrl());
			// An empty resource skips Open. The header read below then runs on a new MK_File that
			// was never opened.
			if (0 != System.String.Compare(r, ""))
			{
				if (MKResult.MK_FAIL(this.mFile.MK_File_Open(r, FileMode.Open, FileAccess.Read)))
				{
					Log.MK_LOGERR("Unable to open file %s", this.mBase.mCurItem.MK_Item_GetUrl());
					return MKResult.MK_E_FAIL;
				}
				this.mFileName = MK_DataChainFile_ParseResource(r);
			}
			
			// The first header read records whether the content is encrypted, then rewinds to the
			// start.
			if (DRM.DRM.MP4_BOX_HEADER_SIZE == this.mFile.MK_File_Read(encHeader, DRM.DRM.MP4_BOX_HEADER_SIZE))
			{
				this.mBase.mDRM.mDRMEncrypted = DRMExternalApi.MK_ElranexDrmContentIsEncrypted(encHeader, DRM.DRM.MP4_BOX_HEADER_SIZE);
				this.mFile.MK_File_Seek(0, SeekOrigin.Begin);
			}
			else
			{
				Log.MK_LOGERR("<FileMgr> Could not read start of file");
				return MKResult.MK_E_FAIL;
			}
			
			// The same header is read again to check the DRM parameters: encrypted content with no
			// parameters fails with MK_E_DRM_PCOND. Plain content with parameters set destroys the
			// decrypt context and continues.
			if (DRM.DRM.MP4_BOX_HEADER_SIZE == this.mFile.MK_File_Read(encHeader, DRM.DRM.MP4_BOX_HEADER_SIZE))
			{
				if (DRMExternalApi.MK_ElranexDrmContentIsEncrypted(encHeader, DRM.DRM.MP4_BOX_HEADER_SIZE))
				{
					if (this.mBase.mDRM.mDRMParams == null)
					{
						Log.MK_LOGERR("<FileMgr> File contains DRM header but no DRM-params have been configured");
						return DRMResult.MK_E_DRM_PCOND;
					}
				}
				else
				{
					if (this.mBase.mDRM.mDRMParams != null)
					{
						Log.MK_LOGWARN("<FileMgr> File is not DRM encrypted but DRM-params have been configured. Ignoring DRM-params");
						DRM.DRM.MK_ElranexDrmDestroyDecrypt(this.mBase.mDRM.mDRMParams);
					}
				}
				this.mFile.MK_File_Seek(0, SeekOrigin.Begin);
			}
			else
			{
				Log.MK_LOGERR("<FileMgr> Could not read start of file");
				return MKResult.MK_E_FAIL;
			}
			
			res = MK_DataChainFile_ReadMfra();
			// Any result other than MK_S_COND marks the file as fragmented, and Setup continues
			// whatever ReadMfra returned.
			if (MKResult.MK_S_COND != res)
			{
				this.mIsFragmented = MKResult.MK_TRUE;
			}
			
			if (MKResult.MK_FAIL(res = MK_DataChainFile_SkipToMoov(this.mFile)))
			{
				return res;
			}
			
			// Parsing the mfra region may already have reported moov, in which case ReadMoov is
			// not run.
			if (!this.mBase.mContainerParser.MK_ContainerParser_HasMoovBox())
			{
    			if (MKResult.MK_FAIL(MK_DataChainFile_ReadMoov()))
				{
					return MKResult.MK_E_FAIL;
				}
			}
			return res;
		}
		
		/// <summary>
		/// Removes the pending read call and clears the enable flag under the lock. With no
		/// controller yet, it returns OK and does nothing.
		/// </summary>
		public int MK_DataChainFile_Stop()
		{
			MK_EvtCtrl evt = this.mCtrl;
			if (null == evt)
			{
				return MKResult.MK_S_OK;
			}
			System.Threading.Monitor.Enter(evt);
			try {
			
    		if (null != this.mCtrl)
    		{
    			Log.MK_LOGDBG("<DataChainFile> MK_DataChainFile_Stop");
    			this.mCtrl.MK_EvtCtrl_PopCall();
    			this.mCtrl_enabled = false;
    		}
    		
    		} finally {
				Monitor.Exit(evt);
			}
    		return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Stores the controller and the caller's track list (shared by reference with the base
		/// chain), then runs Setup and queues the first ReadFunc. The flag is set before Setup
		/// because callbacks during Setup can seek, which pops and re-pushes calls.
		/// </summary>
		public int MK_DataChainFile_Open(MK_EvtCtrl aCtrl, ref LinkedList<object> aTracks, ref MK_Item aItem)
		{
			int res = MKResult.MK_E_FAIL;
			Boolean useFastStart = MKResult.MK_TRUE;
			
			MKType.MK_ASSERT(null != aCtrl);
			MKType.MK_ASSERT(null != aTracks);
			MKType.MK_ASSERT(null != aItem);
			
			this.mCtrl = aCtrl;
			this.mCtrl_enabled = true;
			this.mBase.mTracks = aTracks;
			
			// get container, fetch tracks and codec- , drm- params
			if (MKResult.MK_FAIL(res = MK_DataChainFile_Setup(ref aItem, ref useFastStart)))
			{
				Log.MK_LOGERR("MK_DataChainFile_Setup failed {0}", res);
				return res;
			}
			
			this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 10);

			return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Parser callback. Mfex boxes are passed to the base for compensation. Start boxes notify
		/// the base and fire the one-shot OpenFunc, and moov sets up tracks and applies the item's
		/// start time. Other types return MK_S_OK unchanged.
		/// </summary>
		private int MK_DataChainFile_FileBoxCallback(object aObj, MK_FileBoxType aType, object aArg)
		{
			int t = MKResult.MK_E_FAIL;
			if (ContainerParser.MK_FileBoxType.kFileBox_Mfex == aType)
			{
				this.mBase.MK_DataChainBase_MfexCompensate((ContainerParser.ContainerParser.MfexBox)aArg);
			}
			else if (ContainerParser.MK_FileBoxType.kFileBox_Start == aType)
			{
				MK_FileBox_Obj ctx;
				if (null != (ctx = (MK_FileBox_Obj)aArg))
				{
					if (MKResult.MK_FAIL((t = this.mBase.MK_DataChainBase_FileBoxCallback_Start(ctx.Name, ctx.Time))))
					{
						Log.MK_LOGERR("MK_DataChainBase_FileBoxCallback_Start failed %x", t);
						return t;
					}
				}
				else
				{
					// With no box context, the stored file name and time 0 are used.
					if (MKResult.MK_FAIL((t = this.mBase.MK_DataChainBase_FileBoxCallback_Start(this.mFileName, (long)0))))
					{
						Log.MK_LOGERR("MK_DataChainBase_FileBoxCallback_Start failed %x", t);
						return t;
					}
				}
				// OpenFunc receives the item and the video size, and is then cleared so it fires
				// only once per assignment.
				if (null != this.mBase.mFunc.OpenFunc)
				{
					MK_MaxRes maxres = default(MK_MaxRes);
					this._MK_DataChainFile_GetMaxRes(out maxres.mMaxWidth, out maxres.mMaxHeight);
					this.mBase.mFunc.OpenFunc.Invoke(this.mBase.mCurItem, maxres);
					this.mBase.mFunc.OpenFunc = null;
				}
			}
			else if (ContainerParser.MK_FileBoxType.kFileBox_Moov == aType)
			{
				// Tracks are created only when the list is empty, so a second moov report does not
				// duplicate them.
				if (0 == this.mBase._MK_DataChainBase_GetTrackCnt())
				{
					if (MKResult.MK_FAIL(t = this.mBase.MK_DataChainBase_SetupTracks(this.mConfig)))
					{
						return t;
					}
					
					if (0L == this.mBase.mCurItem.MK_Item_GetDur())
					{
						// For example, a parser duration of 60000 with an item start of 10000
						// gives 50000. Results of zero or less leave the duration unset.
						long dur = this.mBase.mContainerParser.MK_ContainerParser_GetDuration() - this.mBase.mCurItem.MK_Item_GetStart();
						if (dur > 0)
						{
							this.mBase.mCurItem.MK_Item_SetDur(dur);
						}
					}
				}
				// A nonzero start seeks without updating mSeekPos. The actual landing time becomes
				// mActualItemStart, which later seeks subtract.
				if (0L != this.mBase.mCurItem.mStart)
				{
					long aActualTime = 0;
					this._MK_DataChainFile_Seek(this.mBase.mCurItem, this.mBase.mCurItem.mStart, ref aActualTime, false);
					this.mBase.mActualItemStart = aActualTime;
				}
				
			}
				
			return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Reports the size of the last video track in the list, or 0x0 when there is none.
		/// </summary>
		private void _MK_DataChainFile_GetMaxRes(out uint aMaxWidth, out uint aMaxHeight)
		{
			aMaxWidth = 0;
			aMaxHeight = 0;
			
			Log.MK_LOGDBG("Height or Width is 0, get sizes from track info");
			foreach (MK_Track t in this.mBase.mTracks)
			{
				if (t.MK_Track_IsVideo())
				{
					aMaxWidth = (uint)t.mTrackInfo.MK_TrackInfo_GetVideoWidth();
					aMaxHeight = (uint)t.mTrackInfo.MK_TrackInfo_GetVideoHeight();
				}
			}
			Log.MK_LOGDBG("Height: {0}, Width: {1}", aMaxHeight, aMaxWidth);
		}		
		
		/// <summary>
		/// Reads the last 16 bytes of the file, and the parser turns them into an mfra size. For
		/// example, a 50000-byte file with an mfra size of 300 is read from offset 49700 into a
		/// temporary buffer and parsed there, leaving the streaming buffer untouched. Returns
		/// MK_S_COND when no mfra is found.
		/// </summary>
		private int MK_DataChainFile_ReadMfra()
		{
			uint numRead = 0;
			long offset = 0;
			long filesize = 0;
			long _res = 0;
			int res = MKResult.MK_E_FAIL;
			uint mfraSize = 0;
			
			filesize = this.mFile.MK_File_Size();
			offset = filesize - READ_SIZE_MFRO;
		
			_res = this.mFile.MK_File_Seek(offset, System.IO.SeekOrigin.Begin);
			if (_res < 0)
			{
				Log.MK_LOGERR("Failed to seek to {0}. Error {1}", offset, _res);
				return MKResult.MK_E_FAIL;
			}
			
			byte[] mfroBuff = new byte[READ_SIZE_MFRO];
			// A negative read result is passed back as the error code.
			if (MKResult.MK_FAIL((int)(numRead = (uint)this.mFile.MK_File_Read(mfroBuff, READ_SIZE_MFRO))))
			{
				Log.MK_LOGERR("<FileMgr> MK_File_Read return %d when trying to read MFRA from file",numRead);
				mfroBuff = null;
				return (int)numRead;
			}
			else if (numRead == 0)
			{
				Log.MK_LOGWARN("<FileMgr> MK_File_Read return 0 when trying to read MFRA from file");
				mfroBuff = null;
				return MKResult.MK_S_COND;
			}
			
			mfraSize = this.mBase.mContainerParser.MK_ContainerParser_GetMfraSize(mfroBuff, 0, numRead);
			
			// A size of 0 means the file has no mfra. The file is rewound, and MK_S_COND keeps
			// Setup from marking it fragmented.
			if (mfraSize == 0)
			{
				_res = this.mFile.MK_File_Seek(0, System.IO.SeekOrigin.Begin);
				mfroBuff = null;
				return MKResult.MK_S_COND;
			}
			
			if (mfraSize > filesize)
			{
				Log.MK_LOGERR("<FileMgr> Invalid MFRA size {0}", mfraSize);
				mfroBuff = null;
				return MKResult.MK_E_FAIL;
			}
			
			offset = filesize - mfraSize;
			mfroBuff = null;
			_res = this.mFile.MK_File_Seek(offset, System.IO.SeekOrigin.Begin);
			if (_res < 0)
			{
				Log.MK_LOGERR("Failed to seek to {0}. Error {1}", offset, _res);
				return MKResult.MK_E_FAIL;
			}

			byte[] mfraBuff = new byte[mfraSize];
			if (MKResult.MK_FAIL((int)(numRead = (uint)this.mFile.MK_File_Read(mfraBuff, mfraSize))))
			{
				Log.MK_LOGERR("<FileMgr> MK_File_Read return %d when trying to read MFRA from file",numRead);
				mfraBuff = null;
				return (int)numRead;
			}
			else if (numRead == 0)
			{
				Log.MK_LOGWARN("<FileMgr> MK_File_Read return 0 when trying to read MFRA from file");
				mfraBuff = null;
				_res = this.mFile.MK_File_Seek(0, System.IO.SeekOrigin.Begin);
				return MKResult.MK_S_COND;
			}

			RBuf tmpBuf = new RBuf();
			tmpBuf.Reserve((int)numRead);
			tmpBuf.Write(mfraBuff, (int)numRead);
			
			// The file is rewound to the start only when parsing succeeds.
			if (MKResult.MK_OK(res = this.mBase.mContainerParser.MK_ContainerParser_ParseBox((tmpBuf))))
			{
				_res = this.mFile.MK_File_Seek(0, System.IO.SeekOrigin.Begin);
			}
			else
			{
				Log.MK_LOGERR("<FileMgr> Failed to parse MFRA-box");
			}
			tmpBuf.Clear();
			tmpBuf = null;
			return res;
		}
		
		/// <summary>
		/// Resets the base chain and closes the file. The object needs Setup again before reading.
		/// </summary>
		public void MK_DataChainFile_Free()
		{
			this.mBase.MK_DataChainBase_Nullify();
			if (null != this.mFile)
			{
				this.mFile.MK_File_Close();
				this.mFile = null;
			}
			this.mFileName = null;
		}
		
		/// <summary>
		/// Appends up to READ_SIZE bytes to the base buffer, then decrypts and parses boxes while
		/// readable data remains. Returns the first result that is not OK, or MK_S_COND at end of
		/// file.
		/// </summary>
		private int MK_DataChainFile_ProcessInternal()
		{
			int r = 0;
			int res = MKResult.MK_S_OK;
			RBuf _buf = new RBuf();
			byte[] input = new byte[READ_SIZE];

			Log.MK_LOGTRAC("<MK_DataChainFile_ProcessInternal> Enter");

			if (this.mFile == null)
			{
				return MKResult.MK_E_FAIL;
			}
			
			r = this.mFile.MK_File_Read(input, READ_SIZE);
			this.mBase.mBuf.Reserve(r);
			r = this.mBase.mBuf.Write(input, r);
			if (0 > r)
			{
				Log.MK_LOGERR("<DataChainFile> Failed to read data (error code = {0})", r);
				return r;
			}
			// At end of file, the controller is disabled before the end is reported, so ReadFunc
			// stops reading.
			if (r == 0)
			{
				Log.MK_LOGDBG("<MK_DataChainFile_ProcessInternal> EOF");
				MK_DataChainFile_DisableEvtCtrl();
				this.mBase.MK_DataChainBase_NotifyEnd();
				return MKResult.MK_S_COND;
			}

			while (0 < (r = this.mBase.mBuf.Readable()))
			{
				_buf = this.mBase.mBuf;
				
				// Decryption runs only between boxes: while the parser holds an incomplete mdat,
				// the remaining bytes go straight to the parser.
				if (this.mBase.mDRM.mDRMEncrypted
				    && this.mBase.mContainerParser.MK_ContainerParser_HasIncompletMdat() == false
				    && !MKResult.MK_OK(res = DRM.DRM.MK_ElranexDrmDecryptBox(this.mBase.mDRM.mDRMParams, ref _buf)))
				{
					break;
				}
				
				if (!MKResult.MK_OK(res = this.mBase.mContainerParser.MK_ContainerParser_ParseBox(_buf)))
				{
					break;
				}
			}
			
			Log.MK_LOGTRAC("<MK_DataChainFile_ProcessInternal> Leave - {0}", res);
			return res;
		}

		public int MK_DataChainFile_Seek(MK_Item aItem, long aItemTime, ref long aActualTime)
		{
			return this._MK_DataChainFile_Seek(aItem, aItemTime, ref aActualTime, true);
		}

		/// <summary>
		/// Stops reading, discards buffered data and parser sources, and reinitialises when the
		/// item's URL differs. It then asks the parser for the byte offset of aItemTime and moves
		/// the file there before re-enabling reads. aUpdatePos is false only for the start-offset
		/// seek from the moov callback.
		/// </summary>
		private int _MK_DataChainFile_Seek(MK_Item aItem, long aItemTime, ref long aActualTime, Boolean aUpdatePos)
		{
			long a = 0;
			long filesize = 0;
			long _res = 0;
			int res = MKResult.MK_E_FAIL;
			uint flags = 0;
			Boolean useFastStart = false;

			this.mCtrl.MK_EvtCtrl_PopCall();
			this.MK_DataChainFile_DisableEvtCtrl();
			this.mBase.MK_DataChainBase_ResetSrcs();
			this.mBase.mBuf.Clear();

			if (0 != System.String.Compare(this.mBase.mCurItem.MK_Item_GetUrl(), aItem.MK_Item_GetUrl()))
			{
				if (MKResult.MK_FAIL(res = MK_DataChainFile_Setup(ref aItem, ref useFastStart)))
				{
					Log.MK_LOGERR("MK_DataChainFile_Setup failed {0}", res);
					return res;
				}
			}

			filesize = this.mFile.MK_File_Size();
			
			a = this.mBase.mContainerParser.MK_ContainerParser_Seek(aItemTime, ref aActualTime, ref flags);
			// Offsets past the end of the file, or negative values that are failure codes, end the
			// seek with MK_E_FILE_FAIL. The controller stays disabled in that case.
			if ((a > filesize) || MKResult.MK_FAIL((int)a))
			{
				return MKResult.MK_E_FILE_FAIL;
			}
			
			if (aUpdatePos)
			{
				// The position is stored relative to the item's actual start, so an actual time of
				// 12000 with an item start of 2000 gives 10000.
				this.mBase.mSeekPos = aActualTime - this.mBase.mActualItemStart;
			}
			
			if (this.mBase.mDRM.mDRMParams != null)
			{
				// With DRM parameters, the parser's offset is shifted by mFileSizeDiff before
				// seeking in the file.
				a += this.mBase.mDRM.mDRMParams.mFileSizeDiff;
			}
			
			if (0L > (_res = this.mFile.MK_File_Seek(a, SeekOrigin.Begin)))
			{
				Log.MK_LOGERR("Failed to seek to {0}. Error {1}", a, _res);
				return MKResult.MK_E_FAIL;
			}
	
			this.MK_DataChainFile_EnableEvtCtrl();
			this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 5);

			return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Sets the enable flag under the mCtrl lock. Once the item has ended, this call and
		/// Disable both return without touching the flag.
		/// </summary>
		public int MK_DataChainFile_EnableEvtCtrl()
		{
			if (this.mBase.MK_DataChainBase_IsItemEnded() == true)
			{
				return MKResult.MK_S_OK;
			}
			MK_EvtCtrl evt = this.mCtrl;
			System.Threading.Monitor.Enter(evt);
			try {
			if (!this.mCtrl_enabled)
			{
				Log.MK_LOGTRAC("<DataChainFile> - MK_DataChainFile_EnableEvtCtrl");
				this.mCtrl_enabled = true;
			}
			} finally {
				Monitor.Exit(evt);
			}
			return MKResult.MK_S_OK;
		}
		
		public int MK_DataChainFile_DisableEvtCtrl()
		{
			if (this.mBase.MK_DataChainBase_IsItemEnded() == true)
			{
				return MKResult.MK_S_OK;
			}
			MK_EvtCtrl evt = this.mCtrl;
			System.Threading.Monitor.Enter(evt);
			try {
			if (this.mCtrl_enabled)
			{
				Log.MK_LOGTRAC("<DataChainFile> - MK_DataChainFile_DisableEvtCtrl");
				this.mCtrl_enabled = false;
			}
			} finally {
				Monitor.Exit(evt);
			}
			return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Takes the time from the first track that reports a position, and leaves aTime and
		/// aItemTime as given if none does. The URL returned is always mFileName, not the track's
		/// URL, and the result is always MK_S_OK.
		/// </summary>
		public int MK_DataChainFile_GetPosition(ref long aTime, ref long aItemTime, ref string aUrl)
		{
			string url = null;
			uint count = 0;
			MK_Track track = null;
			
			count = 0;
			while (count < this.mBase._MK_DataChainBase_GetTrackCnt())
			{
				MK_Track t = this.mBase._MK_DataChainBase_GetTrack(count);
				track = t;
				if (null != t && MKResult.MK_OK(track.MK_Track_GetPosition(ref aTime, ref aItemTime, ref url)))
				{
					break;
				}
				count++;
			}
			aUrl = this.mFileName;
			url = null;
			return MKResult.MK_S_OK;
		}
		
		/// <summary>
		/// Moves to a new item without a time seek: it resets the seek position, stops and clears
		/// reading, runs Setup and restarts the read loop. A failed Setup leaves reading disabled.
		/// </summary>
		public int MK_DataChainFile_Step(MK_Item aItem)
		{
			Boolean useFastStart =  MKResult.MK_FALSE;
			int res = MKResult.MK_S_OK;

			MKType.MK_ASSERT(null != aItem);
			this.mBase.mSeekPos = 0;

			this.MK_DataChainFile_DisableEvtCtrl();
			this.mBase.mBuf.Clear();
			if (MKResult.MK_FAIL(res = MK_DataChainFile_Setup(ref aItem, ref useFastStart)))
			{
				Log.MK_LOGERR("MK_DataChainFile_Setup failed {0}", res);
				return res;
			}
			this.MK_DataChainFile_EnableEvtCtrl();
			this.mCtrl.MK_EvtCtrl_PushCall(MK_DataChainFile_ReadFunc, 5);

			return MKResult.MK_S_OK;
		}
		
	}
}
