/*
 * Declares the callback shapes for buffer, event and request notifications and holds a
 * bandwidth-adaptation statistics object. It also maps event and request codes to readable names.
 */
namespace MKCommon {
  public class Event {
    public delegate void MK_BufferFunc(object aObj, bool aOn, uint aFill);
    public delegate void MK_EventFunc(object aObj, MK_Event aEvt, object aArg);
    public delegate void MK_RequestFunc(object aObj, MK_Request aReq, object aArg);

    /// <summary>
    /// Not initialised here, so it stays null until a caller assigns one.
    /// </summary>
    public MK_BAStat mBAStat;

    /// <summary>
    /// Any event value without its own case, including a value cast from an out-of-range integer,
    /// maps to "Unknown".
    /// </summary>
    private string MK_Event_ToCStr(MK_Event aEvt) {
      switch (aEvt) {
        case MK_Event.MK_kEvent_Reset: return "Reset";
        case MK_Event.MK_kEvent_Flush: return "Flush";
        case MK_Event.MK_kEvent_Start: return "Start";
        case MK_Event.MK_kEvent_End:   return "End";
        case MK_Event.MK_kEvent_Stat:  return "Stat";
        case MK_Event.MK_kEvent_FragStart:  return "Fragment Start";
        case MK_Event.MK_kEvent_FragEnd:    return "Fragment End";
        case MK_Event.MK_kEvent_ItemStart:  return "Item Start";
        case MK_Event.MK_kEvent_ItemEnd:    return "Item End";
        case MK_Event.MK_kEvent_PlaylistStart: return "Playlist Start";
        case MK_Event.MK_kEvent_PlaylistEnd:  return "Playlist End";
        default:      return "Unknown";
      }
    }
    /// <summary>
    /// Only the bandwidth-adaptation statistics request has a name; every other request value
    /// returns "Unknown".
    /// </summary>
    private string MK_Request_ToCStr(MK_Request aReq) {
      switch (aReq) {
        case MK_Request.MK_kRequest_BAStat: return "Bandwidth-Adaptation Statistics";
        default: return "Unknown";
      }
    }
  }
}
