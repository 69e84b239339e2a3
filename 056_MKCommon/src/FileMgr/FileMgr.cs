/*
 * Declares the callback signatures that wire a file manager to its data chains: opening, queueing,
 * playing, stopping, seeking, moving to the next item, per-item start and end, track setup,
 * statistics, buffering and event-control toggles. It also declares, in the DRM namespace, a plain
 * value struct for an 'mbdc' metadata header. Most callbacks return an int result code, and ref
 * parameters let the callee hand values back.
 */
using System.Collections.Generic;
using MKCommon;
using ElvaZo;

namespace FileMgr
{
public delegate int MK_AddSrcNodeFunc(MK_Node aNode);
public delegate int MK_ConstraintsFunc();
public delegate int MK_DataChainBase_ItemEndFunc(MK_ItemStat aStat);
public delegate int MK_DataChainBase_ItemStartFunc(string aName);
public delegate int MK_DataChainBase_NewInfoFunc(MK_Track aTrack, MK_TrackInfo aInfo);
public delegate int MK_DataChainBase_OpenFunc(MK_Item aItem, MK_MaxRes aMaxRes);
public delegate int MK_DataChainBase_SetupTrackFunc(ref MK_Track aTrack);
public delegate void MK_DecStatFunc(string aVarName, MK_BAStat aStat);
public delegate int MK_DisableEvtCtrlFunc();
public delegate int MK_EnableEvtCtrlFunc();
public delegate void MK_FreeFunc();
public delegate int MK_GetUrlFunc(ref long aTime, ref long aItemTime, ref string aUrl);
public delegate int MK_NextFunc(MK_Item aItem);
public delegate int MK_NotifyBufferingEndFunc();
/// <summary>
/// Both aTracks and aItem are ref, so the callee may replace the caller's list and item, not only
/// fill them.
/// </summary>
public delegate int MK_OpenFunc(MK_EvtCtrl aCtrl, ref LinkedList<object> aTracks, ref MK_Item aItem);
public delegate int MK_PlayFunc();
public delegate int MK_QueueFunc(MK_Item aItem);
public delegate int MK_SeekFunc(MK_Item aItem, long aTime, ref long aActualTime);
public delegate void MK_StatFunc(object aObj, object aArg);
public delegate int MK_StopFunc();


}


namespace DRM
{

/*
* Structure for storing ElranexDRM Broadcast Encryption Metadata Blocks ('mbdc').
*/
public struct MK_ElranexDrmMbdcHeader 
{
	public uint		mBoxLen;
	public uint		mBoxType;			/* Fixed: ('mbdc') */
	public byte		mMajorVersion;
	public byte		mMinorVersion;
	public ulong	mInventoryID;
	public uint		mContentExpiry;
	public uint		mBroadcastID;
	public ushort	mEncryptAlgorithm;
	public uint		mEncryptOffset;
	public uint		mEncryptSize;
}
}
