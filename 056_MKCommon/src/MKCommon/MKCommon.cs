using ElvaZo;

namespace MKCommon
{
/// <summary>
/// aIdx is the index of the track that raised the event. aData is specific to each event.
/// </summary>
public delegate void MK_TrackEvtFunc(object aObj, uint aIdx, MK_TrackEvt aEvt, object aData);
public delegate void MK_SinkEvtFunc(object aObj, MK_TrackEvt aEvt, object aData);
/// <summary>
/// The callee writes at most aN bytes into aBuf starting at aWIdx and returns the number of bytes
/// written as an unsigned count.
/// </summary>
public delegate uint MK_RBuf_RFunc(object aObj, ref byte[] aBuf, uint aWIdx, uint aN);


/// <summary>
/// This enum has a different member set from TordaBex.MK_AssetType, which adds kAssetType_Cont, so
/// values must not be cast between the two blindly.
/// </summary>
public enum MK_AssetType
{
    kAssetType_Unknown,
    kAssetType_Live,
    kAssetType_Vod,
    kAssetType_Ad
};


public enum MK_Request
{
    MK_kRequest_BAStat
};

/// <summary>
/// The members keep their implicit order from 0. Inserting a member shifts every value after it.
/// </summary>
public enum MK_Event
{
    MK_kEvent_Open,
    MK_kEvent_Reset,
    MK_kEvent_Flush,
    MK_kEvent_Start,            
    MK_kEvent_End,              
    MK_kEvent_Stat,             
    MK_kEvent_FragStart,        
    MK_kEvent_FragEnd,          
    MK_kEvent_ItemStart,
    MK_kEvent_ItemEnd,
    MK_kEvent_PlaylistStart,    
    MK_kEvent_PlaylistEnd,
    // The names the scripted runtime's event handler uses: the same events, and the player
    // events this engine does not raise.
    MK_Event_Started = MK_kEvent_Start,
    MK_Event_FragStart = MK_kEvent_FragStart,
    MK_Event_FragEnd = MK_kEvent_FragEnd,
    MK_Event_ItemStart = MK_kEvent_ItemStart,
    MK_Event_ItemEnd = MK_kEvent_ItemEnd,
    MK_Event_Completed = MK_kEvent_PlaylistEnd,
    MP_Event_ItemChange = MK_kEvent_PlaylistEnd + 1,
    MK_Event_Close,
    MK_Event_Connected,
    MK_Event_Shutdown,
    MK_Event_Opening,
    MK_Event_Closed
};

public enum MK_ItemType
{   
    kItemType_Unknown,
    kItemType_Frag,
    // The names the item's constructor uses: an HTTP item is played by the HTTP chain, which takes
    // fragmented items only; a local one is a plain file.
    MK_kItemType_HTTP = kItemType_Frag,
    MK_kItemType_Local = kItemType_Unknown
};

/// <summary>
/// The limits are unsigned pixel sizes. The default value of the struct is 0 by 0.
/// </summary>
public struct MK_MaxRes
{
    public uint    mMaxWidth;     
    public uint   mMaxHeight;    
};


public enum MK_PlayType
{
   kPlayType_Unknown,
   kPlayType_AfterOpen,
   kPlayType_AfterStop,
   kPlayType_AfterSeek,
   kPlayType_AfterPlay
};

/// <summary>
/// Every value except Frame and NewInfo is a boundary marker around playlist items or fragments,
/// not media data.
/// </summary>
public enum MK_SampleType
{
    MK_kSampleType_Unknown,
    MK_kSampleType_Frame,          // A video frame
    MK_kSampleType_ItemStart,      // Start of a playlist item
    MK_kSampleType_ItemEnd,        // End of a playlist item
    MK_kSampleType_FragStart,      // Start of a playlist fragment
    MK_kSampleType_FragEnd,        // End of a playlist fragment
    MK_kSampleType_PlaylistStart,  // Spart of a playlist
    MK_kSampleType_PlaylistEnd,    // End of a playlist
    MK_kSampleType_NewInfo         // New track information
};

/// <summary>
/// The default value is Idle, which is 0.
/// </summary>
public enum MK_State
{
    MK_kState_Idle,		        // The media stream has not started (the stream is idle)
    MK_kState_Stopped,	        // The tracks are stopped (no data has been scheduled for playout)
    MK_kState_Playing	        // The tracks are playing
};

/// <summary>
/// The events are ordered from empty to full buffer, with End last.
/// </summary>
public enum MK_TrackEvt
{
    kTrackEvt_BufferingStart,   // The buffer is empty because the track is buffering.
    kTrackEvt_BufferingLevel,
    kTrackEvt_BufferingEnd,     // The buffer has reached the target level.
    kTrackEvt_BufferLow,	    // The buffer has low level. 
    kTrackEvt_BufferHigh,	    // The buffer has high level. 
    kTrackEvt_BufferMax,        // The maximum level. Indicates the buffer is almost full.
    kTrackEvt_End, 
};

/// <summary>
/// The default value is Unknown, which stands for an unconfigured track.
/// </summary>
public enum MK_TrackState
{ 
   kTrackState_Unknown,		/* The track has just been configured or has not been configured */
   kTrackState_WaitData,	/* Playout of the track was stopped because no */
			                /* data has been scheduled for playout */  
   kTrackState_Buffering,	/* Playout of the track was stopped because the */
			                /* amount of data scheduled for playout was not sufficient */  
   kTrackState_Playing		/* The track is playing */
};

/// <summary>
/// A single key/value pair of strings. Both fields are null by default.
/// </summary>
public struct MK_VariantParam
{
    public string  mKey;
    public string  mVal;
};

}
