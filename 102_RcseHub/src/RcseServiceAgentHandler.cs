using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Phone.UserData;
using RcseObaEngineWrapper;
using RcseServicesAPI;
using RcseHub.Localization;
using RcseObaEngineWrapper.Utils;
using System.Windows.Threading;

namespace RcseHub
{
    public sealed class RcseServiceAgentHandler : IDisposable, IServiceAgentHandler
    {
        internal enum SupressNotificationOptions
        {
            AlwaysDisabled = 0,
            EnabledDuringCall = 1,
            AlwaysEnabled = 2,
            Unknown = 3
        }
        internal static string appFgFileName = "/Data/SharedData/OEM/Public/Rcse/rcse_app_fg.txt";
        internal static string appSubTileFileNamePrefix = "/Data/SharedData/OEM/Public/Rcse/subtile_count_";
        private static char[] validPhoneNumChars = new[] { '+', '(', ')', '-', ' ', '.' };
        private bool searchLock;
        private Queue<RcseOBAData> dataQueue;
        private Contacts contacts;
        private RcseEngine rcseEngine;
        private RcseServiceAgentDeferredHandler deferredHandler;

        public RcseServiceAgentHandler(RcseEngine engine)
        {
            rcseEngine = engine;
            dataQueue = new Queue<RcseOBAData>();
            contacts = new Contacts();
        }

        public void Dispose()
        {
            CleanUp();
        }

        public void HandleEvents(RcseOBAData obaData)
        {
            RcseDebugger.Log("HandleEvents");
            if (obaData.eventType == RcseOBAEventType.ActivationEvent)
            {
                Dispatcher uiDispatcher = Deployment.Current.Dispatcher;
                uiDispatcher.BeginInvoke(() =>
                {
                    RcseDebugger.Log("Asynch handling for activation event");
                    try
                    {
                        DoHandleEvent(obaData);
                    }
                    catch (Exception)
                    {
                        RcseDebugger.Log("Failed to handle event!!");
                    }
                });
            }
            //all other events: handled sequentially
            else
            {
                if (searchLock)
                {
                    RcseDebugger.Log("search locked, enqueue message");
                    dataQueue.Enqueue(obaData);
                }
                else
                {
                    try
                    {
                        SearchContactAndHandleMore(obaData);
                    }
                    catch (Exception e)
                    {
                        RcseDebugger.Log("SearchContactAndHandleMore exception:" + e.ToString());
                    }
                }
            }
        }

        private void SearchContactAndHandleMore(RcseOBAData obaData)
        {
            RcseDebugger.Log("search unlocked, handle message");
            if (IsValidNumber(obaData.remoteNumber) == false)
            {
                return;
            }

            searchLock = true;
            EventHandler<ContactsSearchEventArgs> searchHandler = null;
            searchHandler = (s, arg) =>
            {
                try
                {
                    contacts.SearchCompleted -= searchHandler;
                    RcseOBAData resultData = arg.State as RcseOBAData;
                    resultData.remoteName = CreateRemoteName(arg.Results, resultData.remoteNumber);

                    DoHandleEvent(resultData);
                    searchLock = false;
                    if (dataQueue.Count > 0)
                    {
                        RcseDebugger.Log("handle more messages");
                        HandleEvents(dataQueue.Dequeue());
                    }
                    else
                    {
                        RcseDebugger.Log("Call GC.Collect");
                        GC.Collect();
                    }
                }
                catch (Exception)
                {
                    RcseDebugger.Log("Exception while handling contact search completion!!");
                }
            };

            contacts.SearchCompleted += searchHandler;
            contacts.SearchAsync(obaData.remoteNumber, FilterKind.PhoneNumber, obaData);
        }
         
        /// <summary>
        /// returned TRUE, if all the characters in phoneNum are digitals or matching one element of validPhoneNumChars
        /// </summary>
        private bool IsValidNumber(string phoneNum)
        {
            if (string.IsNullOrEmpty(phoneNum))
                return false;
            foreach (char c in phoneNum)
            {
                if (false == (Char.IsDigit(c) || validPhoneNumChars.Contains(c)))
                    return false;
            }

            return true;
        }

        #region IEvents
        private void DoHandleEvent(RcseOBAData obaData)
        {
            RcseDebugger.Log("DoHandleEvent");
            if (rcseEngine == null)
            {
                RcseDebugger.Log("DoHandleEvent, no engine, ignore");
                return;
            }

            switch (obaData.eventType)
            {
                case RcseOBAEventType.Call:
                    HandleCall(obaData.remoteNumber);
                    break;
                case RcseOBAEventType.IncomingChatMessage:
                    if ((obaData.eventArg as RcsChatArgs).isDeferred)
                    {
                        RcseDebugger.Log("!! deferred chat message !!");
                        if (deferredHandler == null)
                        {
                            deferredHandler = new RcseServiceAgentDeferredHandler(rcseEngine);
                        }

                        if (deferredHandler.IsUniqueNumber(obaData))
                        {
                            deferredHandler.PostHandler(obaData);
                            DoShowChatMessageToast(obaData);
                        }
                    }
                    else
                    {
                        RcseDebugger.Log("!! real time chat message!!");
                        DoShowChatMessageToast(obaData);
                    }

                    HandleIncomingChat(obaData.remoteName, (obaData.eventArg as RcsChatArgs).message, obaData.remoteNumber);
                    break;
                case RcseOBAEventType.IncomingGroupChatMessage:
                    RcsChatArgs gcEvtArgs = obaData.eventArg as RcsChatArgs;
                    HandleIncomingGroupChatMessage(gcEvtArgs.networkId, gcEvtArgs.message, obaData.remoteName);
                    break;
                case RcseOBAEventType.FTSession:
                    HandleIncomingFT((obaData.eventArg as RcsSessionArgs).networkId, obaData.remoteName, obaData.fileName, obaData.remoteNumber);
                    break;
                case RcseOBAEventType.GroupChatFTSession:
                    RcsSessionArgs eventArgs = obaData.eventArg as RcsSessionArgs;
                    if (eventArgs != null)
                    {
                        HandleIncomingGroupChatFT(eventArgs.networkId, obaData.remoteName, obaData.fileName, eventArgs.groupChatFtGroupChatSessionId);
                    }
                    break;
                case RcseOBAEventType.VSSession:
                    HandleIncomingVideoSharing((obaData.eventArg as RcsSessionArgs).networkId, obaData.remoteName);
                    break;
                case RcseOBAEventType.GroupChatSession:
                    RcsSessionArgs chatEventArgs = obaData.eventArg as RcsSessionArgs;
                    HandleIncomingGroupChat(chatEventArgs.networkId, chatEventArgs.message, obaData.remoteName);
                    break;
                case RcseOBAEventType.ActivationEvent:
                    string activationString = AppResources.NwwpRcseWelcomeToJoynText;
                    if (RcseEngine.IsMSGPLUSOBA() && !RcseEngine.IsJoynBrandingOn())
                    {
                        activationString = AppResources.NLRcsWelcomeToMessagingText;
                    }
                    HandleActivationEvent(activationString);
                    break;
            }
        }

        private void HandleCall(string remoteNumber)
        {
            RcseDebugger.Log("HandleCall");
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled || options == SupressNotificationOptions.EnabledDuringCall)
            {
                RcseDebugger.Log("Ignored incall services toast");
                return;
            }

            string navigationUri = "/MainPage.xaml?RcseInCallServices=" + Uri.EscapeDataString(remoteNumber);
            string title = AppResources.NwwpRcseHubBackgroundAgentTapToShareVideoAndImagesNoteText;
            ShowToast(navigationUri, title, " ");
        }

        private void HandleIncomingChat(string remote, string chatMessage, string remoteNumber)
        {
            RcseDebugger.Log("HandleIncomingChat");

            AddUnreadEventToTile(remote, chatMessage);
            AddUnreadEventToSubTileFile(remoteNumber);
            UpdateSubTile(remoteNumber, remote, chatMessage);
        }

        private void DoShowChatMessageToast(RcseOBAData obaData)
        {
            string navigationUri = "/MainPage.xaml?RcseIncomingChat=" + Uri.EscapeDataString(obaData.remoteNumber);
            string title = String.Format(AppResources.NwwpRcseHubBackgroundAgentChatNoteText, obaData.remoteName);
            RcseDebugger.Log("navigationUri: " + navigationUri);
            RcseDebugger.Log("title: " + title);
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored chat toast");
                return;
            }

            ShowToast(navigationUri, title, (obaData.eventArg as RcsChatArgs).message);
        }

        private void HandleIncomingFT(string sessionId, string remote, string fileName, string remoteNumber)
        {
            RcseDebugger.Log("HandleIncomingFT");
            AddUnreadEventToTile();
            AddUnreadEventToSubTileFile(remoteNumber);

            if (!string.IsNullOrEmpty(fileName))
            {
                UpdateSubTile(remoteNumber, remote, fileName);
            }

            string navigationUri = "/MainPage.xaml?RcseIncomingFileTransfer=" + Uri.EscapeDataString(sessionId);
            string title = String.Format(AppResources.NwwpRcseHubBackgroundAgentFTNoteText, remote);
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored incoming FT");
                return;
            }
            ShowToast(navigationUri, title, " ");
        }

        private void HandleIncomingGroupChatFT(string ftSessionId, string remote, string fileName, string groupChatSessionId)
        {
            RcseDebugger.Log("HandleIncomingGroupChatFT");
            AddUnreadEventToTile(remote, fileName, true);
            AddUnreadEventToSubTileFile(Uri.EscapeDataString(groupChatSessionId));
            UpdateSubTile(Uri.EscapeDataString(groupChatSessionId), remote, fileName, true);

            string navigationUri = "/MainPage.xaml?RcseIncomingFileTransfer=" + Uri.EscapeDataString(ftSessionId);
            string title = String.Format(AppResources.NwwpRcseHubBackgroundAgentFTNoteText, remote);
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored incoming group chat FT");
                return;
            }
            ShowToast(navigationUri, title, " ");
        }

        private void HandleIncomingGroupChat(string sessionId, string chatMessage, string remote)
        {
            RcseDebugger.Log("HandleIncomingGroupChat");
            AddUnreadEventToTile();
            string navigationUri = "/MainPage.xaml?RcseIncomingGroupChat=" + Uri.EscapeDataString(sessionId);
            string title = String.Format(AppResources.NwwpRcseHubBackgroundAgentGroupChatNoteText, remote);
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored incoming group chat");
                return;
            }
            ShowToast(navigationUri, title, chatMessage);
        }

        private void HandleIncomingVideoSharing(string sessionId, string remote)
        {
            RcseDebugger.Log("HandleIncomingVideoSharing");
            AddUnreadEventToTile();

            string navigationUri = "/MainPage.xaml?RcseIncomingVideoSharing=" + Uri.EscapeDataString(sessionId);
            string title = String.Format(AppResources.NwwpRcseHubAcceptVideoTransferDialogTextText, remote);
            RcseDebugger.Log("VS test:" + navigationUri);

            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored incoming VS");
                return;
            }
            ShowToast(navigationUri, title, " ");
        }

        private void HandleIncomingGroupChatMessage(string sessionId, string chatMessage, string remote)
        {
            RcseDebugger.Log("HandleIncomingGroupChatMessage");

            AddUnreadEventToTile(remote, chatMessage, true);
            AddUnreadEventToSubTileFile(Uri.EscapeDataString(sessionId));
            string navigationUri = "/MainPage.xaml?RcseIncomingGroupChatMessage=" + Uri.EscapeDataString(sessionId);
            string title = String.Format(AppResources.NwwpRcseHubBackgroundAgentGroupChatNoteText, remote);
            UpdateSubTile(Uri.EscapeDataString(sessionId), remote, chatMessage, true);
            var options = CheckBeforeToasting();
            if (options == SupressNotificationOptions.AlwaysEnabled)
            {
                RcseDebugger.Log("Ignored gc message");
                return;
            }
            ShowToast(navigationUri, title, chatMessage);
        }

        private void HandleActivationEvent(string activationText)
        {
            RcseDebugger.Log();
            if (!string.IsNullOrEmpty(activationText))
            {
                var options = CheckBeforeToasting();
                if (options == SupressNotificationOptions.AlwaysEnabled)
                {
                    RcseDebugger.Log("Ignored activation message");
                    return;
                }
                string navigationUri = "/MainPage.xaml";
                ShowToast(navigationUri, activationText, AppResources.NLRcsWelcomeToMessagingTextBody);
            }
        }
        #endregion //IEvents

        #region Utility
        private SupressNotificationOptions CheckBeforeToasting()
        {
            if (RcseEngine.IsLegacyClient())
            {
                return SupressNotificationOptions.Unknown;
            }

            return GetSupressOption(RcseSharedFilesHandler.LoadSettings());
        }

        internal static SupressNotificationOptions GetSupressOption(string settingDataStr)
        {
            RcseDebugger.Log();
            if (string.IsNullOrEmpty(settingDataStr))
            {
                RcseDebugger.Log("settingDataStr is empty");
                return SupressNotificationOptions.Unknown;
            }

            const string target = "SupressNotificationOption";

            // Use # as separator
            string[] strArray = settingDataStr.Split('#');
            int indexOfItemBefore = Array.FindIndex(strArray, s => s.Equals(target));
            int size = strArray.Count();
            if (indexOfItemBefore >= 0)
            {
                int compareSize = --size, indexOfItem = ++indexOfItemBefore;
                if (compareSize >= indexOfItem)
                {
                    if (String.IsNullOrEmpty(strArray[indexOfItem]) == false)
                    {
                        int result = 0;
                        try
                        {
                            result = Convert.ToInt32(strArray[indexOfItem]);
                        }
                        catch (FormatException ex)
                        {
                            RcseDebugger.Log(ex.Message);
                            return SupressNotificationOptions.Unknown;
                        }

                        if (0 <= result && result <= 3)
                        {
                            return (SupressNotificationOptions)Convert.ToInt32(strArray[indexOfItem]);
                        }
                    }
                }
            }

            RcseDebugger.Log("index is out of boundry");
            return SupressNotificationOptions.Unknown;
        }

        private string CreateRemoteName(IEnumerable<global::Microsoft.Phone.UserData.Contact> results, string remoteNumber)
        {
            if (results == null)
            {
                RcseDebugger.Log("search result: null");
                return string.Empty;
            }
            if (results.Count() <= 0)
            {
                return remoteNumber;
            }

            // Only take the first contact that matches this number
            Contact match = results.FirstOrDefault();
            return match.DisplayName;
        }

        void IServiceAgentHandler.ShowToast(string title, string content, string navigationUri)
        {
            ShowToast(navigationUri, title, content);
        }

        public void ShowToast(string navigationUri = null, string title = "", string content = "")
        {
            if (rcseEngine != null)
            {
                rcseEngine.ShowToast(title, content, navigationUri);
            }
        }

        public void UpdateTile(int count)
        {
            RcseDebugger.Log();
            int tileCount = Math.Min(99, count);
            if (rcseEngine != null)
            {
                rcseEngine.UpdateTile(tileCount);
            }
        }

        public void UpdateTile(int count, string remoteName, string message, bool isGroupChat)
        {
            RcseDebugger.Log();
            int tileCount = Math.Min(99, count);
            if (rcseEngine != null)
            {
                rcseEngine.UpdateTile(tileCount, remoteName, message, isGroupChat);                
            }
        }

        public void UpdateSubTile(string remoteNumber, string remoteName, string message, bool isGroupChat = false)
        {
            int tileCount = NumberOfUnreadMessages(true, remoteNumber);
            if (tileCount == -1)
            {
                return;
            }

            tileCount = Math.Min(99, tileCount);
            if (rcseEngine != null)
            {
                rcseEngine.UpdateSubTile(remoteNumber, remoteName, message, tileCount, isGroupChat);
            }
        }

        public void CleanUp()
        {
            rcseEngine = null;
            if (contacts != null)
            {
                contacts = null;
            }
            if (dataQueue != null)
            {
                dataQueue = null;
            }
            
            if (deferredHandler != null)
            {
                deferredHandler.Dispose();
            }
        }
        #endregion

        #region unread counter
        private void AddUnreadEventToTile()
        {
            int unread = NumberOfUnreadMessages();
            RcseDebugger.Log("numUnread: " + unread.ToString());
            unread++;
            UpdateTile(unread);
            StoreNumOfUnreadMessages(unread);
        }

        private void AddUnreadEventToTile(string remoteName, string message, bool isGroupChat = false)
        {
            int unread = NumberOfUnreadMessages();
            RcseDebugger.Log("numUnread: " + unread.ToString());
            unread++;
            UpdateTile(unread, remoteName, message, isGroupChat);
            StoreNumOfUnreadMessages(unread);
        }

        private void AddUnreadEventToSubTileFile(string subTileID)
        {
            int unread = NumberOfUnreadMessages(true, subTileID);
            if (unread == -1)
            {
                return;
            }
            unread++;
            StoreNumOfUnreadMessages(unread, subTileID);
        }

        public int NumberOfUnreadMessages(bool subTileData = false, string fileID = "")
        {
            int count = 0;

            try
            {
                string filename = string.Empty;
                if (subTileData && !string.IsNullOrEmpty(fileID))
                {
                    filename = appSubTileFileNamePrefix + fileID;
                }
                else
                {
                    filename = appFgFileName;
                }
                if (File.Exists(filename))
                {
                    using (var sr = new StreamReader(filename))
                    {
                        string sCount = sr.ReadLine();
                        if (sCount.Length > 0)
                        {
                            try
                            {
                                count = Convert.ToInt32(sCount);
                            }
                            catch (Exception e)
                            {
                                RcseDebugger.Log("Failed to read count of new messages: " + e.ToString());
                            }
                        }
                    }
                }
                else if (subTileData)
                {
                    count = -1;
                }
            }
            catch (Exception e)
            {
                RcseDebugger.Log("Couldn't get num of unread messages: " + e.ToString());
            }

            count = Math.Max(count, 0);
            return count;
        }

        internal void StoreNumOfUnreadMessages(int count, string subTileID = "")
        {
            try
            {
                string filename = string.Empty;

                if (!string.IsNullOrEmpty(subTileID))
                {
                    filename = appSubTileFileNamePrefix + subTileID;
                }
                else
                {
                    filename = appFgFileName;
                }

                if (File.Exists(filename))
                {
                    using (var sw = new StreamWriter(filename, false))
                    {
                        sw.WriteLine("" + count);
                    }
                }
            }
            catch (Exception e)
            {
                RcseDebugger.Log("Couldn't set num of unread messages: " + e.ToString());
            }
        }
        #endregion //unread counter
    }

    public class RcseServiceAgentHandlerEmulation : IServiceAgentHandler
    {
        public bool IncomingCallHandlerFlag;
        public bool IncomingChatHandlerFlag;
        public bool IncomingGroupChatMessageHandlerFlag;
        public bool IncomingFTSessionHandlerFlag;
        public bool IncomingVSSessionHandlerFlag;
        public bool IncomingGroupChatSessionHandlerFlag;
        public bool IncomingGroupChatFTSessionHandlerFlag;
        public RcseOBAData finalObaData;
        public bool searchLock;
        //Mock data:
        public string mockContactName;
        public string mockContactPhoneNumber;
        public Queue<RcseOBAData> obaDataQueue;

        public RcseServiceAgentHandlerEmulation()
        {
            IncomingCallHandlerFlag = false;
            IncomingChatHandlerFlag = false;
            IncomingGroupChatMessageHandlerFlag = false;
            IncomingFTSessionHandlerFlag = false;
            IncomingVSSessionHandlerFlag = false;
            IncomingGroupChatSessionHandlerFlag = false;
            IncomingGroupChatFTSessionHandlerFlag = false;

            searchLock = false;
            finalObaData = null;
            mockContactName = null;
            mockContactPhoneNumber = null;
            obaDataQueue = new Queue<RcseOBAData>();
        }

        public void HandleEvents(RcseOBAData obaData)
        {
            if (searchLock)
            {
                obaDataQueue.Enqueue(obaData);
            }
            else
            {
                obaData.remoteName = FindContact(obaData.remoteNumber);
                finalObaData = obaData;
                DoHandleEvent(obaData);
                if (obaDataQueue.Count > 0 && !searchLock)
                {
                    HandleEvents(obaDataQueue.Dequeue());
                }
            }
        }
         
        #region IEvents
        private void DoHandleEvent(RcseOBAData obaData)
        {
            RcseDebugger.Log("DoHandleEvent");
            if (obaData.eventType == RcseOBAEventType.Call)
            {
                HandleCall();
            }
            else if (obaData.eventType == RcseOBAEventType.IncomingChatMessage)
            {
                HandleIncomingChat();
            }
            else if (obaData.eventType == RcseOBAEventType.IncomingGroupChatMessage)
            {
                HandleIncomingGroupChatMessage();
            }
            else if (obaData.eventType == RcseOBAEventType.FTSession)
            {
                HandleIncomingFT();
            }
            else if (obaData.eventType == RcseOBAEventType.GroupChatFTSession)
            {
                HandleIncomingGroupChatFT();
            }
            else if (obaData.eventType == RcseOBAEventType.VSSession)
            {
                HandleIncomingVideoSharing();
            }
            else if (obaData.eventType == RcseOBAEventType.GroupChatSession)
            {
                HandleIncomingGroupChat();
            }
        }

        private void HandleCall()
        {
            RcseDebugger.Log("HandleCall");
            IncomingCallHandlerFlag = true;
        }

        private void HandleIncomingChat()
        {
            RcseDebugger.Log("HandleIncomingChat");
            IncomingChatHandlerFlag = true;
        }

        private void HandleIncomingGroupChatMessage()
        {
            RcseDebugger.Log("HandleIncomingGroupChatMessage");
            IncomingGroupChatMessageHandlerFlag = true;
        }

        private void HandleIncomingFT()
        {
            RcseDebugger.Log("HandleIncomingFT");
            IncomingFTSessionHandlerFlag = true;
        }

        private void HandleIncomingGroupChatFT()
        {
            RcseDebugger.Log("HandleIncomingGroupChatFT");
            IncomingGroupChatFTSessionHandlerFlag = true;
        }

        private void HandleIncomingVideoSharing()
        {
            RcseDebugger.Log("HandleIncomingVideoSharing");
            IncomingVSSessionHandlerFlag = true;
        }

        private void HandleIncomingGroupChat()
        {
            RcseDebugger.Log("HandleIncomingGroupChat");
            IncomingGroupChatSessionHandlerFlag = true;
        }

        #endregion //IEvents

        #region mock utility

        public void Reset()
        {
            IncomingCallHandlerFlag = false;
            IncomingChatHandlerFlag = false;
            IncomingGroupChatMessageHandlerFlag = false;
            IncomingFTSessionHandlerFlag = false;
            IncomingVSSessionHandlerFlag = false;
            IncomingGroupChatSessionHandlerFlag = false;
            IncomingGroupChatFTSessionHandlerFlag = false;

            searchLock = false;
            finalObaData = null;
            mockContactName = null;
            mockContactPhoneNumber = null;
            obaDataQueue = new Queue<RcseOBAData>();
        }

        public string FindContact(string phoneNumber)
        {
            if (mockContactPhoneNumber != null && mockContactPhoneNumber == phoneNumber)
            {
                return mockContactName;
            }
            return phoneNumber;
        }

        public void CreateMockContact(string phoneNumber, string name)
        {
            mockContactPhoneNumber = phoneNumber;
            mockContactName = name;
        }

        public void SetSearchLock(bool value)
        {
            searchLock = value;
        }

        public void ShowToast(string title, string content, string navigationUri = null)
        {
            //nothing to do
        }

        public void CleanUp()
        {
            //nothing to do
        }

        public int NumberOfUnreadMessages(bool subTileData = false, string fileID = "")
        {
            //nothing to do
            return 0;
        }

        #endregion //mock utility
    }
}
