/*
 * Converts between the string buffers carried by RcseIpcData and the argument objects used for
 * chat, file transfer, group chat, video sharing, in-call and note events. Incoming text goes
 * first through itcDecodeType, which loads and decodes the buffer. The decoded object is then
 * handed to one of the decoders, which copy its fields into a ref argument object. Outgoing
 * commands are built by setting fields on a new RcseIpcData, encoding it and returning its buffer,
 * which DoSendItc passes to the native services. Several accessors carry unrelated values
 * depending on the message, such as the IP address field holding a nickname, an agent version or a
 * button text.
 */
using RcseServicesAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace RcseObaEngineWrapper
{
    public class RcseEngineUtil
    {
        #region ITC Handlers

        /*
         * ***************** Section 1 ****************
         * Data decodor
         */
        public static RcseIpcData itcDecodeType(string data)
        {
            // SetBuffer must come before Decode, and the accessors read only the decoded fields.
            RcseIpcData ipc = new RcseIpcData();
            ipc.SetBuffer(data);
            ipc.Decode();
            return ipc;
        }

        /*
         * ***************** Section 2 ****************
         * Decodors
         */
        public static bool itcDecodeChatMessage(RcseIpcData ipc, ref RcsChatArgs args)
        {
            // Stays false only if a field read throws; the exception is swallowed and args may be
            // left partly filled.
            bool r = false;
            try
            {
                args.remote = ipc.Remote();
                args.message = ipc.Message();
                args.localId = ipc.LocalId();
                // A non-empty session id marks a group chat message and becomes the network id.
                // For example, a session id of "" with a message id of "m1" gives a networkId of
                // "m1" and a type of CHAT.
                args.networkId = (ipc.SessionId() != "") ? ipc.SessionId() : ipc.MessageId();
                args.type = (ipc.SessionId() != "") ? MsgType.GROUPCHAT : MsgType.CHAT;
                args.deliveryState = RcsDeliveryStates.New;
                args.time = DateTime.UtcNow;

                // Bit value 2 of the server port field flags a deferred message, so a value of 3
                // sets it and a value of 1 does not.
                bool isDeferred = (ipc.ServerPort() & 2) != 0;
                args.isDeferred = isDeferred;

                // Deferred messages get a null display name instead of the decoded nickname.
                if (isDeferred)
                {
                    args.remoteDisplayName = null;
                }
                else
                {
                    args.remoteDisplayName = RcseEngineUtil.itcDecodeNickName(ipc);
                }
                r = true;
            }
            catch (Exception) { }
            return r;
        }

        /// <summary>
        /// The nickname travels in the IP address field. A null or empty value is returned as is,
        /// and any other value is trimmed.
        /// </summary>
        public static string itcDecodeNickName(RcseIpcData ipc)
        {
            string nickName = ipc.IpAddress();
            if (!String.IsNullOrEmpty(nickName))
            {
                nickName = nickName.Trim();
            }
            return nickName;
        }

        /// <summary>
        /// Always returns true, because no field is validated.
        /// </summary>
        public static bool itcDecodeFileTransfer(RcseIpcData ipc, ref RcsSessionArgs args, RcsSessionStates state)
        {
            args.sessionType = RcsSessionType.FT;
            args.sessionState = state;
            args.remote = ipc.Remote();
            args.localId = ipc.LocalId();
            args.fileName = ipc.FileName();
            args.networkId = ipc.SessionId();
            args.fileSize = ipc.FileSize();
            return true;
        }

        /// <summary>
        /// This progress overload fills in only the identity fields and the progress, leaving the
        /// session type and state untouched.
        /// </summary>
        public static bool itcDecodeFileTransfer(RcseIpcData ipc, ref RcsTransferArgs args)
        {
            args.remote = ipc.Remote();
            args.localId = ipc.LocalId();
            args.networkId = ipc.SessionId();
            args.progress = ipc.Progress();
            return true;
        }

        public static bool itcDecodeGroupChat(RcseIpcData ipc, ref RcsSessionArgs args, RcsSessionStates state)
        {
            args.sessionType = RcsSessionType.GroupChat;
            args.sessionState = state;
            args.remote = ipc.Remote();
            args.localId = ipc.LocalId();
            args.networkId = ipc.SessionId();
            args.message = ipc.Message();
            args.remotes = ipc.GenericList();

            // Only the init event reads the error code. For any other event, isGroupChatResume
            // keeps whatever value args already had.
            if (ipc.CommandEventName() == (int)CMD_NAME.RCSE_GROUPCHAT_INIT)
            {
                int error = ipc.Error();
                RcseDebugger.Log("Incoming group chat, error code:" + error);
                args.isGroupChatResume = (error == (int)RcseGroupChatConfig.ResumeError);
            }

            return true;
        }

        public static bool itcDecodeVideoSharing(RcseIpcData ipc, ref RcsSessionArgs args, RcsSessionStates state)
        {
            args.sessionType = RcsSessionType.VS;
            args.sessionState = state;
            args.remote = ipc.Remote();
            args.networkId = ipc.SessionId();
            return true;
        }

        public static bool itcDecodeInCallServiceEvent(RcseIpcData ipc, ref RcsEventArgs args)
        {
            args.eventType = RcsEventTypes.InCallService;
            args.remote = ipc.Remote();
            return true;
        }

        internal static string EncodeGenericList(List<string> list)
        {
            // Encode generic list
            if (list != null && list.Count() > 0)
            {
                // ETX ( ascii 0x03 ) is used as the separator
                return string.Join(((char)3).ToString(), list.ToArray());
            }

            // A null or empty list encodes as an empty string, which DecodeGenericList turns back
            // into an empty list.
            return string.Empty;
        }

        /// <summary>
        /// DecodeGenericList
        /// </summary>
        /// <param name="listContent">The list content to be decoded</param>
        internal static List<string> DecodeGenericList(string listContent)
        {
            List<string> list = new List<string>();
            // The trailing ETX characters are trimmed first and the STX characters second, so
            // "a\x03\x02" becomes "a\x03" and then splits to just "a".
            listContent = listContent.TrimEnd((char)0x03);
            listContent = listContent.TrimEnd((char)0x02);
            listContent = listContent.Trim();

            if (listContent.Length > 0)
            {
                // RemoveEmptyEntries drops the empty items produced by consecutive separators, so
                // "a\x03\x03b" gives "a" and "b".
                list = listContent.Split(new char[] { (char)0x03 }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            return list;
        }

        public static string itcEncodeHubOpened(string appGuid, string twoLetterISOLanguageName, string agentVersion)
        {
            RcseDebugger.Log("Two letter iso language:" + twoLetterISOLanguageName + ", app guid:" + appGuid + ", agent version:" + agentVersion);
            RcseIpcData ipc = new RcseIpcData();
            // The description carries the app guid, the message carries the language and the IP
            // address field carries the agent version.
            ipc.SetCommandEventName((int)CMD_NAME.HOST_OK);
            ipc.SetCommandEventDescription(appGuid);
            ipc.SetMessage(twoLetterISOLanguageName);
            ipc.SetIpAddress(agentVersion);
            ipc.Encode();
            return ipc.Buffer();
        }

        public static string itcEncodeQueryServiceReady()
        {
            RcseIpcData ipc = new RcseIpcData();
            // A bare query with only the command name set.
            ipc.SetCommandEventName((int)CMD_NAME.RCSE_SERVICE_READY);
            ipc.Encode();
            return ipc.Buffer();
        }

        public static bool itcDecodeEUC(RcseIpcData ipc, ref RcsNoteArgs args)
        {
            int error = ipc.Error();

            // Only a USER_ACCEPT error yields an informational note, and every other error code
            // yields a confirmation.
            if (error == (int)RcsEUCError.USER_ACCEPT)
            {
                args.type = RcsNoteTypes.Info;
            }
            else
            {
                args.type = RcsNoteTypes.Confirmation;
            }

            args.messageId = ipc.MessageId();
            args.caption = ipc.SessionId();
            args.message = ipc.Message();
            // The button texts are carried in the primary and secondary IP address fields, and the
            // caption is carried in the session id.
            args.acceptButtonText = ipc.IpAddress();
            args.rejectButtonText = ipc.SecondaryIpAddress();
            return true;
        }

        public static bool itcDecodeEUA(RcseIpcData ipc, ref RcsNoteArgs args)
        {
            int error = ipc.Error();

            args.type = RcsNoteTypes.Confirmation;
            // The reject button is shown only when bit value 4 of the error is set, so an error of
            // 5 shows it and an error of 1 hides it.
            args.hideRejectButton = (error & 4) != 4;
            args.messageId = "";
            args.caption = ipc.SessionId();
            args.message = ipc.Message();
            return true;
        }

        /// <summary>
        /// Reads nothing from ipc, because the note type alone carries the request.
        /// </summary>
        public static bool itcDecodeMsisdnRequired(RcseIpcData ipc, ref RcsNoteArgs args)
        {
            args.type = RcsNoteTypes.MsisdnRequired;
            return true;
        }


        internal static void DoSendItc(IRcseServicesInterface nativeServices, string data, bool queueData = true)
        {
            // With no services, the data is silently dropped.
            if (nativeServices == null)
                return;

            // In test mode, the send runs synchronously on the caller's thread.
            if( RcseEngine.testMode == true )
            {
                nativeServices.SendItc(data, queueData);
                return;
            }

            // Otherwise the send runs on a thread-pool worker and the caller returns before it
            // happens. The lock on the services instance keeps concurrent workers from calling
            // SendItc at the same time.
            ThreadPool.QueueUserWorkItem((param) =>
            {
                RcseDebugger.Log();
                lock (nativeServices)
                {
                    nativeServices.SendItc(data, queueData);
                }
            });
        }        

        #endregion
    }
}
