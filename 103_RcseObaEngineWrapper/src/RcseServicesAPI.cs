using System;
using System.Collections.Generic;
using RcseObaEngineWrapper;

namespace RcseServicesAPI
{
    public enum RcsDeliveryStates { New, Sent, Delivered, Read, Failed }

    public enum RcsSessionType { FT, GroupChat, VS, VideoShare = VS, GroupChatFile }

    public enum RcsSessionStates { SessionInvitation, SessionStarted, SessionTerminated, SessionFailed }

    public enum RcsEventTypes { InCallService }

    public enum RcsNoteTypes { Info, Confirmation, MsisdnRequired }

    public enum RcsEUCError { USER_ACCEPT = 0, USER_DECLINE = 1 }

    /// <summary>The engine's commands and events that the decoders name, by their ITC numbers.</summary>
    public enum CMD_NAME
    {
        RCSE_SERVICE_READY = RcseIpcData.KRcseIpcCmdQueryServiceReady,
        HOST_OK = RcseIpcData.KRcseIpcCmdHubOpened,
        RCSE_GROUPCHAT_INIT = RcseIpcData.KRcseIpcEvtIncomingGroupChat
    }

    public static class RcseGroupChatConfig
    {
        public const int ResumeError = RcseIpcData.KRcseGroupChatResume;
    }

    public class RcsChatArgs : EventArgs
    {
        public string remote;
        public string remoteDisplayName;
        public string message;
        public int localId;
        public string networkId;
        public MsgType type;
        public RcsDeliveryStates deliveryState;
        public DateTime time;
        public bool isDeferred;
    }

    public class RcsSessionArgs : EventArgs
    {
        public RcsSessionType sessionType;
        public RcsSessionStates sessionState;
        public string remote;
        public List<string> remotes;
        public int localId;
        public string networkId;
        public string message;
        public string fileName;
        public int fileSize;
        public bool isGroupChatResume;
        public string groupChatFtGroupChatSessionId;
    }

    public class RcsTransferArgs : EventArgs
    {
        public string remote;
        public int localId;
        public string networkId;
        public int progress;
    }

    public class RcsEventArgs : EventArgs
    {
        public RcsEventTypes eventType;
        public string remote;
    }

    public class RcsNoteArgs : EventArgs
    {
        public RcsNoteTypes type;
        public string messageId;
        public string caption;
        public string message;
        public string acceptButtonText;
        public string rejectButtonText;
        public bool hideRejectButton;
    }
}

namespace RcseObaEngineWrapper
{
    using global::RcseServicesAPI;

    /// <summary>
    /// The engine's session API: turns the ITC messages that the engine sends into chat, session, event and note
    /// events for the client.
    /// </summary>
    public sealed class RcseServicesAPI
    {
        private readonly RcseEngine engine;

        public event EventHandler<RcsChatArgs> rcsChatHandler;
        public event EventHandler<RcsSessionArgs> rcsSessionHandler;
        public event EventHandler<RcsTransferArgs> rcsTransferHandler;
        public event EventHandler<RcsEventArgs> rcsEventHandler;
        public event EventHandler<RcsNoteArgs> rcsNoteHandler;
        public event EventHandler rcsObaShutdownHandler;

        public RcseServicesAPI(RcseEngine engine)
        {
            this.engine = engine;
        }

        public void RcsItcReceived(object sender, ItcObserver.ItcObserverArgs e)
        {
            if (e.commandName == RcseIpcData.KRcseObaShutdownCommandName)
            {
                Raise(rcsObaShutdownHandler, EventArgs.Empty);
                return;
            }
            RcseIpcData ipc = new RcseIpcData();
            ipc.SetBuffer(e.data);
            if (!ipc.Decode()) return;
            switch (ipc.CommandEventName())
            {
                case RcseIpcData.KRcseIpcEvtMessageReceived:
                    RcsChatArgs chat = new RcsChatArgs();
                    if (RcseEngineUtil.itcDecodeChatMessage(ipc, ref chat))
                    {
                        // A message that reaches the phone is delivered to it.
                        chat.deliveryState = RcsDeliveryStates.Delivered;
                        Raise(rcsChatHandler, chat);
                    }
                    break;
                case RcseIpcData.KRcseIpcEvtIncomingGroupChat:
                    Session(ipc, (i, a) => RcseEngineUtil.itcDecodeGroupChat(i, ref a, RcsSessionStates.SessionInvitation));
                    break;
                case RcseIpcData.KRcseIpcEvtFileTransferRequest:
                case RcseIpcData.KRcseIpcEvtDeferredFileShareRequest:
                    Session(ipc, (i, a) => RcseEngineUtil.itcDecodeFileTransfer(i, ref a, RcsSessionStates.SessionInvitation));
                    break;
                case RcseIpcData.KRcseIpcEvtVideoShareRequest:
                    Session(ipc, (i, a) => RcseEngineUtil.itcDecodeVideoSharing(i, ref a, RcsSessionStates.SessionInvitation));
                    break;
                case RcseIpcData.KRcseIpcEvtTransferProgress:
                    RcsTransferArgs transfer = new RcsTransferArgs();
                    if (RcseEngineUtil.itcDecodeFileTransfer(ipc, ref transfer)) Raise(rcsTransferHandler, transfer);
                    break;
                case RcseIpcData.KRcseIpcEvtInCallServices:
                    RcsEventArgs inCall = new RcsEventArgs();
                    if (RcseEngineUtil.itcDecodeInCallServiceEvent(ipc, ref inCall)) Raise(rcsEventHandler, inCall);
                    break;
                case RcseIpcData.KRcseIpcEvtEndUserConfirmation:
                    Note(ipc, (i, a) => RcseEngineUtil.itcDecodeEUC(i, ref a));
                    break;
                case RcseIpcData.KRcseIpcEvtEndUserAgreementRequired:
                    Note(ipc, (i, a) => RcseEngineUtil.itcDecodeEUA(i, ref a));
                    break;
                case RcseIpcData.KRcseIpcEvtMsisdnRequired:
                    Note(ipc, (i, a) => RcseEngineUtil.itcDecodeMsisdnRequired(i, ref a));
                    break;
            }
        }

        private void Session(RcseIpcData ipc, Func<RcseIpcData, RcsSessionArgs, bool> decode)
        {
            RcsSessionArgs args = new RcsSessionArgs();
            if (decode(ipc, args)) Raise(rcsSessionHandler, args);
        }

        private void Note(RcseIpcData ipc, Func<RcseIpcData, RcsNoteArgs, bool> decode)
        {
            RcsNoteArgs args = new RcsNoteArgs();
            if (decode(ipc, args)) Raise(rcsNoteHandler, args);
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null) handler(this, args);
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null) handler(this, args);
        }
    }
}
