/*
 * Shared enums and a struct for the engine wrapper: app types, message status, message type and
 * direction, plus a remote party's number and name.
 */
namespace RcseObaEngineWrapper
{
    public enum AppType
    {
        Chat = 0,
        VideoShare = 1,
    }

    public struct RcseEngineRemoteInfo
    {
        public string remoteNumber;
        public string remoteName;
    };

    public enum MsgStatus
    {
        New,
        Notified,
        Read,
        Sent,
        Delivered,
        InProgress,
        Terminated,
        Canceled,
        Failed,
        Online,
        Offline,
        Rejected,
        FailedAndSentAsSMS
    };

    public enum MsgType
    {
        Chat = 0x1,
        Status,
        FT,
        Call,
        GroupChat,
        IS,
        VS,
        /// <summary>
        /// CHAT and GROUPCHAT alias Chat (1) and GroupChat (5), so they compare equal to them.
        /// </summary>
        CHAT = Chat,
        GROUPCHAT = GroupChat
    };

    public enum MsgDirection
    {
        Sent,
        Received
    };
}
