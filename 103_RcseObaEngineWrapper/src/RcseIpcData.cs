/*
 * Holds one IPC record exchanged with the RCSE engine and converts it to and from a single text
 * line. Callers fill fields through the Set methods and then call Encode, which joins 25 fields in
 * a fixed order with the data separator and stores the line in buffer. A receiver calls SetBuffer
 * and then Decode, which splits that line and reads each field back by its position. The integer
 * constants are the codes carried in the command/event field and in the error, callStatus and
 * callDirection fields. Clear resets every field to an empty default, and the constructor calls it
 * so string fields start as empty strings rather than null.
 */
namespace RcseObaEngineWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Encode, Decode and Clear must all cover the same fields. Encode and Decode must also use the
    /// same order, so a new field has to be added at the same position in both.
    /// </summary>
    public class RcseIpcData
    {
        /// <summary>
        /// Marks an empty string field on the line, so no field is written as two adjacent
        /// separators. Decode turns a token that consists only of this character back into an empty
        /// string, so a real one-character string holding it also comes back empty.
        /// </summary>
        public const char KRcseNullPtr = '\u0002';
        /// <summary>
        /// Separates the 25 fields of an encoded line. Field text must not contain this character,
        /// because Decode splits on every occurrence and any extra one shifts the later fields to
        /// the wrong index.
        /// </summary>
        public const char KRcseDataSepar = '\u0001';
        public const char KRcseListSepar = '\u0003';
        /// <summary>
        /// SetGenericList keeps at most this many items, counted after over-long items have been
        /// dropped.
        /// </summary>
        public const int KRcseListMaxCount = 300;
        /// <summary>
        /// The longest item, in characters, that SetGenericList keeps: a 30-character item stays
        /// and a 31-character one is dropped.
        /// </summary>
        public const int KRcseListItemMaxLen = 30;

        public const int KRcseGroupChatResume = 3;

        // Commands
        public const int KRcseIpcCmdSendMsg = 1;
        public const int KRcseIpcCmdNotifyMsgReceived = 2;
        public const int KRcseIpcCmdNotifyMsgRead = 3;
        public const int KRcseIpcCmdGoOffline = 4;
        public const int KRcseIpcCmdNotifyTyping = 5;
        public const int KRcseIpcCmdTransferFile = 6;
        public const int KRcseIpcCmdCancelFileTransfer = 7;
        public const int KRcseIpcCmdAcceptFileTransfer = 8;
        public const int KRcseIpcCmdQueryCaps = 9;
        public const int KRcseIpcCmdShareImage = 10;
        public const int KRcseIpcCmdAcceptImageShare = 11;
        public const int KRcseIpcCmdCancelImageShare = 12;
        public const int KRcseIpcCmdContactsAdded = 13;
        public const int KRcseIpcCmdContactsDeleted = 14;
        public const int KRcseIpcCmdRejectFileTransfer   = 15;
        public const int KRcseIpcCmdEstablishGroupChat        = 16;
        public const int KRcseIpcCmdAcceptGroupChat           = 17;
        public const int KRcseIpcCmdAddParticipantsToGroupChat = 18;
        public const int KRcseIpcCmdTerminateGroupChatSession = 19;
        public const int KRcseIpcCmdRejectGroupChat           = 20;
        public const int KRcseIpcCmdAddToBlockedList          = 21;
        public const int KRcseIpcCmdRemoveFromBlockedList     = 22;
        public const int KRcseIpcCmdQueryLocalRegistration    = 23;
        public const int KRcseIpcCmdQueryCallState            = 24;
        public const int KRcseIpcCmdShareVideo                = 25;
        public const int KRcseIpcCmdAcceptVideoShare          = 26;
        public const int KRcseIpcCmdTerminateVideoShare       = 27;
        public const int KRcseIpcCmdRejectVideoShare          = 28;
        public const int KRcseIpcCmdStartApplication          = 29;
        public const int KRcseIpcCmdRejectImageShare          = 30;
        public const int KRcseIpcCmdAcceptEndUserConfirmation = 31;
        public const int KRcseIpcCmdDeclineEndUserConfirmation = 32;
        public const int KRcseIpcCmdDismissEndUserConfirmation = 33;
        /// <summary>
        /// Command codes jump from 33 to 42 here, so 34 to 41 are not assigned among these
        /// constants.
        /// </summary>
        public const int KRcseIpcCmdEndCsCall                 = 42;
        public const int KRcseIpcCmdQueryServiceReady         = 43;
        public const int KRcseIpcCmdAcceptEndUserAgreement    = 44;
        public const int KRcseIpcCmdRejectEndUserAgreement    = 45;
        public const int KRcseIpcCmdQueryRoaming              = 46;
        public const int KRcseIpcCmdRejoinGroupChat           = 47;
        public const int KRcseIpcCmdHubOpened                 = 48;
        public const int KRcseIpcCmdGetMuteState              = 103;
        public const int KRcseIpcCmdSetMuteState              = 104;
        public const int KRcseIpcCmdGetDevice                 = 105;
        public const int KRcseIpcCmdSetDevice                 = 106;
        /// <summary>
        /// Its value, 100, is also the value of KRcseIpcEvtServiceReady.
        /// </summary>
        public const int KRcseIpcCmdSetSettings               = 100;
        public const int KRcseIpcCmdNewSettings               = 110;

        // Events
        public const int KRcseIpcEvtMessageDelivered = 50;
        public const int KRcseIpcEvtMessageRead = 51;
        public const int KRcseIpcEvtTyping = 52;
        public const int KRcseIpcEvtMessageReceived = 53;
        public const int KRcseIpcEvtRemoteOffline = 54;
        public const int KRcseIpcEvtFileTransferRequest = 55;
        public const int KRcseIpcEvtFileTransferStarted = 56;
        public const int KRcseIpcEvtTransferProgress = 57;
        public const int KRcseIpcEvtImageShareRequest = 58;
        public const int KRcseIpcEvtImageShareStarted = 59;
        public const int KRcseIpcEvtImageShareProgress = 60;
        public const int KRcseIpcEvtVideoShareRequest = 61;
        public const int KRcseIpcEvtVideoShareStarted = 62;
        public const int KRcseIpcEvtCapaResponse = 64;
        public const int KRcseIpcEvtCapaChanged = 65;
        public const int KRcseIpcEvtMessageStored = 66;
        public const int KRcseIpcEvtTransferCompleted = 67;
        public const int KRcseIpcEvtTransferCanceled = 68;
        public const int KRcseIpcEvtRemoteOnline = 69;
        public const int KRcseIpcEvtFileQueued = 70;
        public const int KRcseIpcEvtLocalOnline = 71;
        public const int KRcseIpcEvtLocalOffline = 72;
        public const int KRcseIpcEvtGroupCreated = 73;
        public const int KRcseIpcEvtIncomingGroupChat = 74;
        public const int KRcseIpcEvtGroupChatEstablished = 75;
        public const int KRcseIpcEvtParticipantsAddedToGroupChat = 76;
        public const int KRcseIpcEvtGroupChatSessionTerminated = 77;
        public const int KRcseIpcEvtParticipantLeftFromGroupChat = 78;
        public const int KRcseIpcEvtGroupChatFailed = 79;
        public const int KRcseIpcEvtCapabilityLostOnBackground = 80;
        public const int KRcseIpcEvtCapabilityGainedOnBackground = 81;
        public const int KRcseIpcEvtExtendedToGroupChat = 82;
        public const int KRcseIpcEvtLocalRegistered = 83;
        public const int KRcseIpcEvtLocalUnRegistered = 84;
        public const int KRcseIpcEvtCallConnected = 85;
        public const int KRcseIpcEvtCallTerminated = 86;
        public const int KRcseIpcEvtInCallServices = 87;
        public const int KRcseIpcEvtVideoShareQueued = 88;
        public const int KRcseIpcEvtVideoShareTerminated = 89;
        public const int KRcseIpcEvtGroupChatParticipantTyping = 90;
        public const int KRcseIpcEvtImageShareCompleted = 91; 
        public const int KRcseIpcEvtImageShareCanceled = 92; 
        public const int KRcseIpcEvtImageShareFileQueued = 93; 
        public const int KRcseIpcEvtCapaReceived = 94;
        public const int KRcseIpcEvtEndUserConfirmation = 95;
        public const int KRcseIpcEvtPollStarted                  = 96;
        public const int KRcseIpcEvtPollEnded                    = 97;
        public const int KRcseIpcEvtVideoShareCallHealth         = 98;
        public const int KRcseIpcEvtEndUserAgreementRequired     = 99;
        public const int KRcseIpcEvtServiceReady                 = 100;
        /// <summary>
        /// From here the event codes are in the thousands, and each still fits the 16-bit range
        /// that Decode uses to read commandEventName.
        /// </summary>
        public const int KRcseIpcEvtRoaming                      = 1002;
        public const int KRcseIpcEvtNotRoaming                   = 1003;
        public const int KRcseIpcEvtGroupRejoining = 1004;
        public const int KRcseIpcEvtParticipantDisconnectedFromGroupChat = 1006;
        public const int KRcseIpcEvtDeferredFileShareRequest = 1024;
        public const int KRcseIpcEvtDeferredImageShareRequest = 1025;
        public const int KRcseIpcEvtMsisdnRequired = 1027;

        // Errors   
        public const int KRcseIpcStackErrorBase                 = -100;
        /// <summary>
        /// This is equal to KRcseIpcStackErrorBase, so the stack error codes run from -100 down to
        /// -106 with no separate base value.
        /// </summary>
        public const int KRcseIpcErrorLocalCanceled             = -100;
        public const int KRcseIpcErrorLocalEnded                = -101;
        public const int KRcseIpcErrorRemoteCanceled            = -102;
        public const int KRcseIpcErrorRemoteEnded               = -103;
        public const int KRcseIpcErrorDeclined                  = -104;
        public const int KRcseIpcErrorFailed                    = -105;
        public const int KRcseIpcErrorUnknown                   = -106;

        // File transfer interruption due to errors
        public const int KRcseIpcFtErrorBase                     = -200;
        /// <summary>
        /// Each reason is the base minus an offset, so NotSet is -201 and TooBig is -217.
        /// </summary>
        public const int KRcseIpcFtReasonNotset                  = KRcseIpcFtErrorBase - 1;
        public const int KRcseIpcFtReasonRemoteCanceled          = KRcseIpcFtErrorBase - 2;
        public const int KRcseIpcFtReasonLocalCanceled           = KRcseIpcFtErrorBase - 3;
        public const int KRcseIpcFtReasonRemoteDeclined          = KRcseIpcFtErrorBase - 4;
        public const int KRcseIpcFtReasonLocalDeclined           = KRcseIpcFtErrorBase - 5;
        public const int KRcseIpcFtReasonRemoteInterrupted       = KRcseIpcFtErrorBase - 6;
        public const int KRcseIpcFtReasonLocalInterrupted        = KRcseIpcFtErrorBase - 7;
        public const int KRcseIpcFtReasonMsrpError               = KRcseIpcFtErrorBase - 8;
        public const int KRcseIpcFtReasonNetworkError            = KRcseIpcFtErrorBase - 9;
        public const int KRcseIpcFtReasonIoError                 = KRcseIpcFtErrorBase - 10;
        public const int KRcseIpcFtReasonBlacklist               = KRcseIpcFtErrorBase - 11;
        public const int KRcseIpcFtReasonTimedOut                = KRcseIpcFtErrorBase - 12;
        public const int KRcseIpcFtReasonForbidden               = KRcseIpcFtErrorBase - 13;
        public const int KRcseIpcFtReasonSlowConnection          = KRcseIpcFtErrorBase - 14;
        public const int KRcseIpcFtReasonUnregistered            = KRcseIpcFtErrorBase - 15;
        public const int KRcseIpcFtReasonSimultaneousLimit       = KRcseIpcFtErrorBase - 16;
        public const int KRcseIpcFtReasonTooBig                  = KRcseIpcFtErrorBase - 17;
        /// <summary>
        /// This reason is a fixed -128 rather than an offset from KRcseIpcFtErrorBase.
        /// </summary>
        public const int KRcseIpcFtReasonRemoteOffline           = -128;

        // Automatic file transfer reject reason
        public const int KRcseIpcFtAutoRejectReasonNoSpace       = KRcseIpcFtErrorBase - 201;

        public const int KRcseIpcCallStatusBase                  = 200;
        /// <summary>
        /// Status codes are the base plus an offset, giving 201 for Active through 206 for Waiting.
        /// </summary>
        public const int KRcseIpcCallStatusActive                = KRcseIpcCallStatusBase+1;
        public const int KRcseIpcCallStatusOnHold                = KRcseIpcCallStatusBase+2;
        public const int KRcseIpcCallStatusDialing               = KRcseIpcCallStatusBase+3;
        public const int KRcseIpcCallStatusAlerting              = KRcseIpcCallStatusBase+4;
        public const int KRcseIpcCallStatusIncoming              = KRcseIpcCallStatusBase+5;
        public const int KRcseIpcCallStatusWaiting               = KRcseIpcCallStatusBase+6;

        public const int KRcseIpcCallDirectionBase               = 210;
        /// <summary>
        /// Directions are the base plus one or two, so incoming is 211 and outgoing is 212.
        /// </summary>
        public const int KRcseIpcCallDirectionIncoming           = KRcseIpcCallDirectionBase+1;
        public const int KRcseIpcCallDirectionOutgoing           = KRcseIpcCallDirectionBase+2;

        /// <summary>
        /// This is kept as a string, unlike the integer command codes above.
        /// </summary>
        public static readonly string KRcseObaShutdownCommandName = "19091";

        /// <summary>
        /// Each flag is a separate bit and they can be OR-ed together; for example, ShowMessage
        /// with AcceptDecline is 0x1 | 0x4 = 5.
        /// </summary>
        public enum RcseProvisionFlags
        {
            EProvisionFlagsShowMessage = 0x1,
            EProvisionFlagsNeverRetry = 0x2,
            EProvisionFlagsAcceptDecline = 0x4
        }

        /// <summary>
        /// ENone is 0 and the other values are single bits, so WaitForThumbnail together with
        /// CanResume is 0x1 | 0x4 = 5.
        /// </summary>
        public enum RcseInfoFlags
        {
            ENone = 0x0,
            EWaitForThumbnail = 0x1,
            EIsDeferred = 0x2,
            ECanResume = 0x4
        }

        /// <summary>
        /// Each type is its own bit, from 0x1 to 0x8, so one int can carry several types at once.
        /// </summary>
        public enum RcseEndUserConfirmationType
        {
            EEndUserConfirmationTypeRequest = 0x1,
            EEndUserConfirmationTypePersistent = 0x2,
            EEndUserConfirmationTypePin = 0x4,
            EEndUserConfirmationTypeNotify = 0x8
        }

        /// <summary>
        /// Holds the encoded line. Encode writes it, Decode reads it, and Buffer and SetBuffer
        /// expose it to callers.
        /// </summary>
        internal string buffer;
        /// <summary>
        /// Holds the command or event code from the constants above. It is -1 after Clear and 0
        /// after a failed Decode.
        /// </summary>
        internal int commandEventName;
        internal string commandEventDescription;
        internal string remote;
        internal string message;
        internal int localId;
        internal string messageId;
        internal string fileName;
        internal int error;
        internal int serverPort;
        internal int rcseEnabled;
        internal string ipAddress;
        internal string myPhoneNumber;
        internal string secondaryIpAddress;
        internal int secondaryServerPort;
        internal int enabledWlan;
        internal int localCaps;
        internal int remoteCaps; 
        internal int progress;
        internal int callId;
        internal int fileSize;
        internal int callStatus;
        internal int callDirection;
        internal string sessionId;
        internal string storedMsgId;
        /// <summary>
        /// Starts as null. Clear empties an existing list but does not create one, while
        /// SetGenericList and Decode replace the reference.
        /// </summary>
        internal List<string> genericList = null;

        /// <summary>
        /// Calling Clear here gives every string field an empty value, which Encode relies on
        /// because it reads .Length on each one.
        /// </summary>
        public RcseIpcData()
        {
            Clear();
        }

        /// <summary>
        /// As an example, take commandEventName 1 with every other field at its Clear default, and
        /// a list field that also comes out as one character. Each of the 25 fields is then one
        /// character, plus 24 separators, so the result is 49.
        /// </summary>
        public int Encode()
        {
            // If building the line throws, for example when a setter stored a null string and
            // .Length is called on it, the exception is swallowed. buffer is then emptied, and
            // the return value is 0.
            try
            {
                // The list is encoded first so its text can be checked for emptiness in the same
                // way as the other string fields.
                string genericListBuffer = RcseEngineUtil.EncodeGenericList(genericList);
                string nullPtr = RcseIpcData.KRcseNullPtr.ToString();

                // Empty strings become the null marker so no field is zero-length, and integers go
                // out through ToString, so an error of -105 is written as "-105". This order sets
                // the token indices Decode reads; localId, though declared earlier, is field 21.
                buffer = commandEventName.ToString() + RcseIpcData.KRcseDataSepar +
                    (commandEventDescription.Length > 0 ? commandEventDescription : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (remote.Length > 0 ? remote : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (message.Length > 0 ? message : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (messageId.Length > 0 ? messageId : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (fileName.Length > 0 ? fileName : nullPtr) + RcseIpcData.KRcseDataSepar +
                    error.ToString() + RcseIpcData.KRcseDataSepar +
                    serverPort.ToString() + RcseIpcData.KRcseDataSepar +
                    rcseEnabled.ToString() + RcseIpcData.KRcseDataSepar +
                    (ipAddress.Length > 0 ? ipAddress : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (myPhoneNumber.Length > 0 ? myPhoneNumber : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (secondaryIpAddress.Length > 0 ? secondaryIpAddress : nullPtr) + RcseIpcData.KRcseDataSepar +
                    secondaryServerPort.ToString() + RcseIpcData.KRcseDataSepar +
                    enabledWlan.ToString() + RcseIpcData.KRcseDataSepar +
                    localCaps.ToString() + RcseIpcData.KRcseDataSepar +
                    remoteCaps.ToString() + RcseIpcData.KRcseDataSepar +
                    progress.ToString() + RcseIpcData.KRcseDataSepar +
                    callId.ToString() + RcseIpcData.KRcseDataSepar +
                    fileSize.ToString() + RcseIpcData.KRcseDataSepar +
                    callStatus.ToString() + RcseIpcData.KRcseDataSepar +
                    callDirection.ToString() + RcseIpcData.KRcseDataSepar +
                    localId.ToString() + RcseIpcData.KRcseDataSepar +
                    (sessionId.Length > 0 ? sessionId : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (storedMsgId.Length > 0 ? storedMsgId : nullPtr) + RcseIpcData.KRcseDataSepar +
                    (genericListBuffer.Length > 0 ? genericListBuffer : nullPtr);
            }
            catch
            {
                // The fields keep their values here, so a caller can correct the offending field
                // and call Encode again.
                buffer = "";
            }

            // This is the length of the packed line in characters, or 0 if building it failed.
            return buffer.Length;
        }

        /// <summary>
        /// Rebuilds every field from buffer by position and returns true only when all 25 tokens
        /// parse. If parsing stops partway, the fields already assigned hold new values and the
        /// rest keep their old ones, so a false result leaves a mix.
        /// </summary>
        public bool Decode()
        {
            bool success = false;

            try
            {
                // Split keeps empty tokens, so adjacent separators still give a token at each
                // index. A line with fewer than 25 tokens makes a later index throw and Decode
                // return false, while any extra tokens are ignored.
                String[] tokens = buffer.Split(RcseIpcData.KRcseDataSepar);
                // This field is read as a 16-bit value, so a code outside -32768 to 32767 throws
                // and fails the decode. Every code defined above falls within that range.
                commandEventName        = Convert.ToInt16(tokens[0]);
                // Only a token that is exactly the null marker becomes an empty string; any other
                // text, including an empty token, is kept as it is.
                commandEventDescription = (tokens[1] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[1] : "";
                remote                  = (tokens[2] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[2] : "";
                message                 = (tokens[3] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[3] : "";
                messageId               = (tokens[4] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[4] : "";
                fileName                = (tokens[5] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[5] : "";
                // Non-numeric text throws a FormatException here, which ends decoding at this
                // field.
                error                   = Convert.ToInt32(tokens[6]);
                serverPort              = Convert.ToInt32(tokens[7]);
                rcseEnabled             = Convert.ToInt32(tokens[8]);
                ipAddress               = (tokens[9] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[9] : "";
                myPhoneNumber           = (tokens[10] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[10] : "";
                secondaryIpAddress      = (tokens[11] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[11] : "";
                secondaryServerPort     = Convert.ToInt32(tokens[12]);
                enabledWlan             = Convert.ToInt32(tokens[13]);
                localCaps               = Convert.ToInt32(tokens[14]);
                remoteCaps              = Convert.ToInt32(tokens[15]);
                
                progress                = Convert.ToInt32(tokens[16]);
                callId                  = Convert.ToInt32(tokens[17]);
                fileSize                = Convert.ToInt32(tokens[18]);
                callStatus              = Convert.ToInt32(tokens[19]);
                callDirection           = Convert.ToInt32(tokens[20]);
                localId                 = Convert.ToInt32(tokens[21]);
                sessionId               = (tokens[22] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[22] : "";
                storedMsgId             = (tokens[23] != RcseIpcData.KRcseNullPtr.ToString()) ? tokens[23] : "";

                // The last token goes to the list decoder as it is, including when it is the null
                // marker Encode writes for an empty list text.
                genericList = RcseEngineUtil.DecodeGenericList(tokens[24]);
                // This is reached only after every field above has been read without throwing.
                success = true;
            }
            catch
            {
                // Only the code is reset, not the other fields. A caller that ignores the return
                // value therefore sees code 0, which matches no command or event constant above.
                commandEventName = 0;
            }

            return success;
        }

        /// <summary>
        /// Restores the defaults so the object can be reused for another message. Strings become
        /// empty rather than null so Encode can read their lengths.
        /// </summary>
        internal void Clear()
        {
            buffer                  = "";
            // The value -1 marks that no code has been set, which is distinct from the 0 that a
            // failed Decode leaves.
            commandEventName        = -1;
            commandEventDescription = "";
            remote                  = "";
            message                 = "";
            messageId               = "";
            fileName                = "";
            error                   = 0;
            serverPort              = 0;
            rcseEnabled             = 0;
            ipAddress               = "";
            myPhoneNumber           = "";
            secondaryIpAddress      = "";
            secondaryServerPort     = 0;
            enabledWlan             = 0;
            localCaps               = 0;
            remoteCaps              = 0;
            progress                = 0;
            callId                  = 0;
            fileSize                = 0;
            callStatus              = 0;
            callDirection           = 0;
            localId                 = 0;
            sessionId               = "";
            storedMsgId             = "";

            // The list is emptied in place, so a reference returned earlier by GenericList also
            // becomes empty.
            if (genericList != null)
                genericList.Clear();
        }

        /// <summary>
        /// These accessors store and return values unchanged; only SetGenericList filters its
        /// input, so limits of the line format are up to the caller.
        /// </summary>
        public string  Buffer()                      { return buffer; }
        public void SetBuffer(string mBuffer)        { buffer = mBuffer;}
        public void SetCommandEventName(int nCommandEventName)   { commandEventName = nCommandEventName; }
        public int CommandEventName()                { return commandEventName; }
        public void SetCommandEventDescription(string nCommandEventDescription) { commandEventDescription = nCommandEventDescription; }
        public string CommandEventDescription()      { return commandEventDescription; }
        public void SetRemote(string nRemote)        { remote = nRemote; }
        public string Remote()                       { return remote; }
        public void SetMessage(string nMessage)      { message = nMessage; }
        public string Message()                      { return message; }
        public void SetLocalId(int nLocalId)         { localId = nLocalId; }
        public int LocalId()                         { return localId; }
        public void SetMessageId(string nMessageId)  { messageId = nMessageId; }
        public string MessageId()                    { return messageId; }
        public void SetFileName(string nFileName)    { fileName = nFileName; }
        public string FileName()                     { return fileName; }
        public void SetError(int nError)             { error = nError; }
        public int Error()                           { return error; }
        public void SetServerPort(int nServerPort)   { serverPort = nServerPort; }
        public int ServerPort()                      { return serverPort; }
        public void SetRcseEnabled(int nRcseEnabled) { rcseEnabled = nRcseEnabled; }
        public int RcseEnabled()                     { return rcseEnabled; }
        public void SetIpAddress(string nIpAddress)      { ipAddress = nIpAddress; }
        public string IpAddress()                        { return ipAddress; }
        public void SetMyPhoneNumber(string nMyPhoneNumber) { myPhoneNumber = nMyPhoneNumber; }
        public string MyPhoneNumber()                       { return myPhoneNumber; }
        public void SetSecondaryIpAddress(string nSecondaryIpAddress) { secondaryIpAddress = nSecondaryIpAddress; }
        public string SecondaryIpAddress()                            { return secondaryIpAddress; }
        public void SetSecondaryServerPort(int nSecondaryServerPort)  { secondaryServerPort = nSecondaryServerPort; }
        public int SecondaryServerPort()                              { return secondaryServerPort; }
        public void SetEnabledWlan(int nEnabledWlan) { enabledWlan = nEnabledWlan; }
        public int EnabledWlan()                     { return enabledWlan; }
        public void SetLocalCaps(int nLocalCaps)     { localCaps = nLocalCaps; }
        public int  LocalCaps()                      { return localCaps; }
        public void SetRemoteCaps(int nRemoteCaps)   { remoteCaps = nRemoteCaps; }
        public int  RemoteCaps()                     { return remoteCaps; }
        public void SetProgress(int nProgress)       { progress = nProgress; }
        public int Progress()                        { return progress; }
        public void SetCallId(int nCallId)           { callId = nCallId; }
        public int CallId()                          { return callId; }
        public void SetFileSize(int nSize)           { fileSize = nSize; }
        public int FileSize()                        { return fileSize; }
        public void SetCallStatus(int nStatus)       { callStatus = nStatus; }
        public int CallStatus()                      { return callStatus; }
        public void SetCallDirection(int nDirection) { callDirection = nDirection; }
        public int CallDirection()                   { return callDirection; }
        public void SetSessionId(string nSessionId)  { sessionId = nSessionId; }
        public string SessionId()                    { return sessionId; }
        public void SetStoredMsgId(string nStoredMsgId)   { storedMsgId = nStoredMsgId; }
        public string StoredMsgId()                  { return storedMsgId; }
        /// <summary>
        /// Needs a non-null list whose items are also non-null, because Where reads the Length of
        /// each item.
        /// </summary>
        public void SetGenericList(List<string> genericListInput)    
        { 
           // Filtering happens before Take, so dropped long items do not use up slots. With 305
           // items of which 10 exceed 30 characters, all 295 short ones are kept; with 400 short
           // items, the first 300 are kept in order.
           var keptItems=genericListInput.Where(n => n.Length <= KRcseListItemMaxLen).Take(KRcseListMaxCount);
           // ToList builds a new list, so later changes to the caller's list do not reach this
           // object.
           genericList=keptItems.ToList<string>();
        }
        /// <summary>
        /// Returns the stored list itself rather than a copy. On a new object it is null until
        /// SetGenericList or Decode sets it.
        /// </summary>
        public List<string> GenericList()            { return genericList; }

        public string GetCommandEventNameStringValue(int commandEventName)
        {
            string strValue="";
            return strValue;
        }
    }
}
