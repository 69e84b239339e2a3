/*
 * Stores the spam filter's data in one folder through the CWin32Prt native layer: blocked calls
 * and messages, blacklist, whitelist and allowlist numbers, settings, a last-update time and tile
 * counts. New blocked items are appended to pairs of record files, and the pair switches files
 * when one holds 1000 records. The PrepareToRead methods rename a pair to Tmp names, the GetNew
 * methods drain and merge those files by creation time, and AddList appends the result to an XML
 * history capped at 1000 items. Construct must succeed first. Most rewrites write a temporary
 * file, delete the target and move the temporary into its place.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nokia.SpamFilter.Win32Prt;
using System.IO.IsolatedStorage;

namespace Nokia.SpamFilter.DataAccess
{
    /// <summary>
    /// The instance holds only the storage folder, the two record sizes and the construct flag; all
    /// other state lives in files, so instances on the same folder see each other's writes.
    /// CloseFile and the native record readers and writers take a file type but no path, so
    /// CWin32Prt keeps the open file between calls. Each helper below therefore opens, works and
    /// closes within one method, and no other open of the same type may come in between.
    /// </summary>
    public class StorageAccessorEngine
    {
        /// <summary>
        /// XML histories for blocked calls and messages, reached through FileNames by FileType;
        /// SaveToFile rewrites them whole.
        /// </summary>
        private const String BlockedCallFileName = "blockedcall.xml";
        private const String BlockedMessageFileName = "blockedMessage.xml";
        /// <summary>
        /// Number lists and settings are native record files, read and written only through
        /// CWin32Prt with a TxtFileType.
        /// </summary>
        private const String BlacklistFileName = "Blacklist.txt";
        private const String WhitelistFileName = "Whitelist.txt";
        private const String SettingsFileName = "Settings.txt";
        private const String LastUpdateFileName = "LastUpdate.txt";
        private const String TileCountFileName = "TileCount.txt";
        private const String AllowlistFileName = "Allowlist.txt";
        /// <summary>
        /// RenameFileName puts this in front of a live record file name, so NewCall_A.txt becomes
        /// TmpNewCall_A.txt, which is exactly TmpNewCallAFileName; the Tmp constants below must
        /// stay in step with this prefix.
        /// </summary>
        private const String TmpFilePrefix = "Tmp";

        /// <summary>
        /// Live pair for blocked-call records; GetNewFileName picks which one receives new records,
        /// and IsHasNewBlockedCall looks only at these two.
        /// </summary>
        private const String NewCallAFileName = "NewCall_A.txt";
        private const String NewCallBFileName = "NewCall_B.txt";
        /// <summary>
        /// Drain names produced by RenameFileName; GetNewBlockedCall reads these files and deletes
        /// them.
        /// </summary>
        private const String TmpNewCallAFileName = "TmpNewCall_A.txt";
        private const String TmpNewCallBFileName = "TmpNewCall_B.txt";
        /// <summary>
        /// Scratch name that GetNewBlockedCall moves each Tmp file to before reading it; a copy
        /// still present when a drain starts is read first and merged by its creation time.
        /// </summary>
        private const String UINewCallFileName = "UINewCall.txt";
        
        /// <summary>
        /// Live, drain and scratch names with the same roles as the call files, for blocked
        /// messages.
        /// </summary>
        private const String NewSMSAFileName = "NewSMS_A.txt";
        private const String NewSMSBFileName = "NewSMS_B.txt";
        private const String TmpNewSMSAFileName = "TmpNewSMS_A.txt";
        private const String TmpNewSMSBFileName = "TmpNewSMS_B.txt";
        private const String UINewSMSFileName = "UINewSMS.txt";

        /// <summary>
        /// Shared temporary for SaveToFile; every XML save passes through this one name before it
        /// is moved over the target.
        /// </summary>
        private const String TempFileName = "tmp.xml";
        /// <summary>
        /// Shared temporary for rewriting the number lists in the Add and Remove list methods.
        /// </summary>
        private const String TempTxtFileName = "tmp.txt";

        /// <summary>
        /// SetStorageDirecory combines this root with DefaultStorageFolderName to form the storage
        /// folder.
        /// </summary>
        private const String DefaultRootDirectoryName = @"\Data\SharedData\OEM\Public";
        private const String DefaultStorageFolderName = "SpamFilter";

        private const String ElementBlockedCallName = "BlockedCall";
        private const String ElementCallName = "Call";
        private const String ElementPhoneNumberName = "PhoneNumber";
        private const String ElementDateTimeName = "DateTime";
        private const String ElementBlockedMessageName = "BlockedMessage";
        private const String ElementMessageName = "Message";
        private const String ElementContentName = "Content";
        /// <summary>
        /// Root attribute that AddList and RemoveItems keep equal to the number of item elements
        /// after each change.
        /// </summary>
        private const String AttributeTotalItemsCount = "totalItemsCount";
        private const String AttributeNewData = "newData";
        private const String AttributeMessageIsRead = "isRead";
        /// <summary>
        /// Per-item id written by AddList from the idIndex counter; removal and read marking
        /// compare it as a string.
        /// </summary>
        private const String AttributeItemId = "id";
        /// <summary>
        /// Root attribute holding the next id to hand out; it only grows, except when RemoveItems
        /// clears all items and resets it to 0.
        /// </summary>
        private const String AttributeItemIdIndex = "idIndex";
        // For Blocked calls and SMS
        private const String AttributeCallType = "callType";
        /// <summary>
        /// Holds an opaque code such as "bl" for how an item was blocked; message items that lack
        /// it are given one by GetList and AddBlockedMessage.
        /// </summary>
        private const String AttributeBlockedBy = "blockedBy";

        /// <summary>
        /// Child element names in array order. GetList and AddList map array position i to name i,
        /// so for messages position 0 is DateTime, 1 is PhoneNumber and 2 is Content; reordering
        /// these changes the layout of every item array.
        /// </summary>
        static readonly String[] ElementCall = {ElementDateTimeName, ElementPhoneNumberName};
        static readonly String[] ElementMessage = {ElementDateTimeName, ElementPhoneNumberName, ElementContentName};

        /// <summary>
        /// The values index the parallel arrays below, so each new value needs an entry at the same
        /// position in all five arrays.
        /// </summary>
        enum FileType { BlockedCall, BlockedMessage };
        static readonly String[] FileNames = { BlockedCallFileName, BlockedMessageFileName };
        static readonly String[] RootElementNames = { ElementBlockedCallName, ElementBlockedMessageName };
        static readonly String[] ItemNames = { ElementCallName, ElementMessageName };
        /// <summary>
        /// Number of child elements per item, matching the lengths of ElementCall and
        /// ElementMessage; item arrays carry their attribute values right after this count.
        /// </summary>
        static readonly int[] ItemElemntsCounts = { CallElementsCount, MessageElementsCount };
        static readonly String[][] ItemElementsNames = { ElementCall, ElementMessage };
        
        /// <summary>
        /// Native record sizes read by Construct. A file size divided by one of these gives the
        /// record count, so a file the size of 40 records counts as 40.
        /// </summary>
        private int _blockedCallRecordeSize = 0;
        private int _blockedMessageRecordSize = 0;

        private const int CallElementsCount = 2;
        private const int MessageElementsCount = 3;

        /// <summary>
        /// Cap on records in one live file, on items kept in each XML history and on each drained
        /// list.
        /// </summary>
        private const int HistoryMaxCount = 1000;
        /// <summary>
        /// Set by SetStorageDirecory during Construct and combined with every file name.
        /// </summary>
        private String _storageDirectory = "";
        /// <summary>
        /// True only after Construct succeeded; the methods that check it return false or an empty
        /// list before then. Not every public method checks it.
        /// </summary>
        private Boolean _bConstruct = false;

        #region Public methods

        /// <summary>
        /// Record sizes are read before the folder check, so they are set even when the folder
        /// cannot be found or created; only the folder result sets the flag. Calling it again
        /// repeats both steps.
        /// </summary>
        public Boolean Construct()
        {
            Boolean bResult = false;
            _blockedCallRecordeSize = CWin32Prt.GetBlockedCallRecordSize();
            _blockedMessageRecordSize = CWin32Prt.GetBlockedMessageRecordSize();
            bResult = SetStorageDirecory(DefaultStorageFolderName);
            _bConstruct = bResult;
            return bResult;
        }

        public Boolean RemoveAllFiles()
        {
            // Deletes every file in the storage folder, settings and lists included, and returns
            // the native result.
            FileOperationResult oRet = CWin32Prt.DeleteAllFilesInFolder(_storageDirectory);
            return oRet.Success;
        }
        /// <summary>
        /// Moves the live call pair to their Tmp names, so GetNewBlockedCall reads a fixed snapshot
        /// while new blocks start a new NewCall_A.txt. Call it before GetNewBlockedCall. It returns
        /// true when there is nothing to rename.
        /// </summary>
        public bool PrepareToReadBlockedCall()
        {
            return RenameFileName(NewCallAFileName, NewCallBFileName);
        }
        /// <summary>
        /// Same snapshot step for blocked messages; call it before GetNewBlockedMessage.
        /// </summary>
        public bool PrepareToReadBlockedMessage()
        {
            return RenameFileName(NewSMSAFileName, NewSMSBFileName);
        }
        /// <summary>
        /// Appends calls to the live pair so that no file passes 1000 records. The calls it writes
        /// first are taken off the caller's list, so the list has changed on return. Example: the
        /// chosen file already holds 990 records and 25 calls arrive. The 10 free slots are filled
        /// from the front of the list, the other file of the pair is deleted, and the remaining 15
        /// calls start it.
        /// </summary>
        public Boolean AddNewBlockedCall(IList<Call> calls)
        {
            if (!_bConstruct)
            {
                return false;
            }
            Boolean bResult = false;
            int iCount = 0;
            // GetNewFileName may delete the older file of the pair when the newer one is full; it
            // returns only a name.
            String szFileName = GetNewFileName(NewCallAFileName, NewCallBFileName, _blockedCallRecordeSize);
            String szFilePath = System.IO.Path.Combine(_storageDirectory, szFileName);
            if (IsFileExist(szFilePath))
            {
                FileAttribute fa = GetFileInfomation(szFilePath);
                // Free slots in the chosen file: a file with 990 records gives 1000 - 990 = 10. If
                // the size cannot be read it counts as 0 records.
                iCount = HistoryMaxCount - (int)(fa.Filesize / _blockedCallRecordeSize);
            }
            else
            {
                iCount = HistoryMaxCount;
            }
            // The test is strictly greater. When the calls exactly fill the free slots they still
            // take the split branch, and the empty remainder recreates the other file with no
            // records.
            if (iCount > calls.Count())
            {
                // Everything fits, so all calls are appended to the chosen file and the caller's
                // list is left as it is.
                bResult = AddBlockedCallList(szFilePath, calls);
            }
            else
            {
                if (iCount > 0)
                {
                    // Takes iCount items off the front of the caller's list; what is left is the
                    // overflow for the other file.
                    IList<Call> lists = new List<Call>();
                    for (int i = 0; i < iCount; i++)
                    {
                        lists.Add(calls[0]);
                        calls.RemoveAt(0);
                    }
                    bResult = AddBlockedCallList(szFilePath, lists);
                }
                // Switches to the other file of the pair; it is deleted first so the overflow
                // starts it from empty.
                szFileName = szFileName.Equals(NewCallAFileName) ? NewCallBFileName : NewCallAFileName;
                szFilePath = System.IO.Path.Combine(_storageDirectory, szFileName);
                FileOperationResult removeResult = CWin32Prt.RemoveFile(szFilePath);
                // If the delete fails, the overflow is dropped and the result of the first write
                // is returned.
                if (removeResult.Success)
                {
                    bResult = AddBlockedCallList(szFilePath, calls);
                }
                //do nothing if removing failed
            }
            return bResult;
        }
        /// <summary>
        /// Wraps one call in a new list, so no caller list is changed.
        /// </summary>
        public Boolean AddNewBlockedCall(Call call)
        {
            IList<Call> oCalls = new List<Call>();
            oCalls.Add(call);
            return AddNewBlockedCall(oCalls);
        }
        /// <summary>
        /// Message version of AddNewBlockedCall, including the changes to the caller's list; see
        /// that method for a worked split.
        /// </summary>
        public Boolean AddNewBlockedSMS(IList<Message> messages)
        {
            if (!_bConstruct)
            {
                return false;
            }
            Boolean bResult = false;
            int iCount = 0;
            String szFileName = GetNewFileName(NewSMSAFileName, NewSMSBFileName, _blockedMessageRecordSize);
            String szFilePath = System.IO.Path.Combine(_storageDirectory, szFileName);
            if (IsFileExist(szFilePath))
            {
                FileAttribute fa = GetFileInfomation(szFilePath);
                // Free message slots in the chosen file, counted with the message record size.
                iCount = HistoryMaxCount - (int)(fa.Filesize / _blockedMessageRecordSize);
            }
            else
            {
                iCount = HistoryMaxCount;
            }
            if (iCount > messages.Count())
            {
                // Everything fits, so the caller's list is left as it is.
                bResult = AddBlockedMessageList(szFilePath, messages);
            }
            else
            {
                if (iCount > 0)
                {
                    IList<Message> lists = new List<Message>();
                    for (int i = 0; i < iCount; i++)
                    {
                        lists.Add(messages[0]);
                        messages.RemoveAt(0);
                    }
                    bResult = AddBlockedMessageList(szFilePath, lists);
                }
                // Other file of the pair, deleted so the overflow starts it from empty; if the
                // delete fails, the overflow is dropped.
                szFileName = szFileName.Equals(NewSMSAFileName) ? NewSMSBFileName : NewSMSAFileName;
                szFilePath = System.IO.Path.Combine(_storageDirectory, szFileName);
                FileOperationResult removeResult = CWin32Prt.RemoveFile(szFilePath);
                if (removeResult.Success)
                {
                    bResult = AddBlockedMessageList(szFilePath, messages);
                }
                //do nothing if removing failed
            }
            return bResult;
        }
        /// <summary>
        /// Wraps one message in a new list, so no caller list is changed.
        /// </summary>
        public Boolean AddNewBlockedSMS(Message message)
        {
            IList<Message> oMessages = new List<Message>();
            oMessages.Add(message);
            return AddNewBlockedSMS(oMessages);
        }
        /// <summary>
        /// Reads Blacklist.txt and adds each number to dataArray as a one-element array. It returns
        /// false and adds nothing when the file cannot be opened, for example when it does not
        /// exist.
        /// </summary>
        public Boolean GetBlacklist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            List<String> oNumberList = new List<String>();
            Boolean bResult = false;
            String szFilePath = System.IO.Path.Combine(_storageDirectory, BlacklistFileName);
            bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST);
            if (bResult)
            {
                // Reversal sets the display order: numbers appended later by AddBlacklist come
                // first.
                oNumberList.Reverse();
                for (int i = 0; i < oNumberList.Count; i++)
                {
                    String[] oTemp = { oNumberList[i] };
                    dataArray.AddItem(oTemp);
                }
            }
            return bResult;
        }
        /// <summary>
        /// Same read and reversed order as GetBlacklist, for Allowlist.txt.
        /// </summary>
        public Boolean GetAllowlist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            List<String> oNumberList = new List<String>();
            Boolean bResult = false;
            String szFilePath = System.IO.Path.Combine(_storageDirectory, AllowlistFileName);
            bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST);
            if (bResult)
            {
                oNumberList.Reverse();
                for (int i = 0; i < oNumberList.Count; i++)
                {
                    String[] oTemp = { oNumberList[i] };
                    dataArray.AddItem(oTemp);
                }
            }
            return bResult;
        }
        /// <summary>
        /// Same read and reversed order as GetBlacklist, for Whitelist.txt.
        /// </summary>
        public Boolean GetWhitelist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            Boolean bResult = false;
            List<String> oNumberList = new List<String>();
            String szFilePath = System.IO.Path.Combine(_storageDirectory, WhitelistFileName);

            bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_WHITELIST);
            if (bResult)
            {
                oNumberList.Reverse();
                for (int i = 0; i < oNumberList.Count; i++)
                {
                    String[] oTemp = { oNumberList[i] };
                    dataArray.AddItem(oTemp);
                }
            }
            return bResult;
        }
        /// <summary>
        /// Returns an empty dictionary when the settings file cannot be read and does not check the
        /// construct flag. Each call reads the file again, so per-item callers reread it every
        /// time.
        /// </summary>
        public Dictionary<String, Object> GetAllSettings()
        {
            Dictionary<String, Object> oSettings = new Dictionary<string, object>();
            String szFilePath = System.IO.Path.Combine(_storageDirectory, SettingsFileName);
            GetSettings(szFilePath, ref oSettings);
            return oSettings;
        }
        /// <summary>
        /// Looks only at the live pair; records that PrepareToReadBlockedCall has already renamed
        /// to Tmp names are not seen.
        /// </summary>
        public Boolean IsHasNewBlockedCall()
        {
            String szA = System.IO.Path.Combine(_storageDirectory, NewCallAFileName);
            String szB = System.IO.Path.Combine(_storageDirectory, NewCallBFileName);
            return IsFileExist(szA) || IsFileExist(szB);
        }
        public Boolean IsHasNewBlockedSMS()
        {
            String szA = System.IO.Path.Combine(_storageDirectory, NewSMSAFileName);
            String szB = System.IO.Path.Combine(_storageDirectory, NewSMSBFileName);
            return IsFileExist(szA) || IsFileExist(szB);
        }
        /// <summary>
        /// Drains the Tmp call files into one list ordered oldest first and capped at 1000. It
        /// merges three sources: a leftover UINewCall.txt, the newest Tmp file and the other Tmp
        /// file. Each is moved to the scratch name, read and deleted. The order comes from
        /// comparing file creation times. PrepareToReadBlockedCall is expected to have run first.
        /// </summary>
        public IList<Call> GetNewBlockedCall()
        {
            List<Call> lResult = new List<Call>();
            if (!_bConstruct)
            {
                return lResult;
            }
            FileOperationResult oRetTemp;

            List<Call> lTotal = new List<Call>();
            List<Call> lBefore = new List<Call>();
            List<Call> lAfter = new List<Call>();
            // Creation times of the leftover scratch file, the newest Tmp file and the other Tmp
            // file. A missing file keeps the default, but a default is only compared when its list
            // is non-empty.
            FileAttribute faBefore = new FileAttribute();
            FileAttribute faMiddle = new FileAttribute();
            FileAttribute faAfter = new FileAttribute();
            String szMidFileCall = System.IO.Path.Combine(_storageDirectory, UINewCallFileName);
            // A scratch file left from an earlier drain is read into lResult and deleted before
            // the scratch name is used again.
            if (IsFileExist(szMidFileCall))
            {
                faBefore = GetFileInfomation(szMidFileCall);
                GetBlockedCallList(szMidFileCall, lResult);
                oRetTemp = CWin32Prt.RemoveFile(szMidFileCall);
            }

            // Gives a bare file name, or the empty result when neither Tmp file exists; in that
            // case only the leftover calls are returned, without trimming.
            String szTmpFileCall = GetExistAndNewestFile(TmpNewCallAFileName, TmpNewCallBFileName);
            if (String.IsNullOrEmpty(szTmpFileCall))
            {
                return lResult;
            }
            String szOldFileCall = System.IO.Path.Combine(_storageDirectory, szTmpFileCall);
            // The time is read before the move, while the file still has its Tmp name.
            faMiddle = GetFileInfomation(szOldFileCall);
            // Reading goes through the scratch name. If the move fails, lBefore stays empty and
            // the Tmp file stays where it was.
            oRetTemp = CWin32Prt.MoveFile(szOldFileCall, szMidFileCall);
            if (oRetTemp.Success)
            {
                GetBlockedCallList(szMidFileCall, lBefore);
                oRetTemp = CWin32Prt.RemoveFile(szMidFileCall);
            }
            // The other Tmp file of the pair is read the same way into lAfter.
            szTmpFileCall = szTmpFileCall.Equals(TmpNewCallAFileName) ? TmpNewCallBFileName : TmpNewCallAFileName;
            String szNewFileCall = System.IO.Path.Combine(_storageDirectory, szTmpFileCall);
            if (IsFileExist(szNewFileCall))
            {
                faAfter = GetFileInfomation(szNewFileCall);
                oRetTemp = CWin32Prt.MoveFile(szNewFileCall, szMidFileCall);
                if (oRetTemp.Success)
                {
                    GetBlockedCallList(szMidFileCall, lAfter);
                }
                // Deleted whether or not the move succeeded.
                oRetTemp = CWin32Prt.RemoveFile(szMidFileCall);
            }

            int before = lBefore.Count;
            int after = lAfter.Count;
            // If the newest file gave nothing but the other one did, the other takes the before
            // role together with its time, so the rest only has to deal with an empty after list.
            if (before == 0 && after > 0)
            {
                lBefore = lAfter;
                faMiddle = faAfter;
                before = after;
                after = 0;
            }
            // Lists are joined oldest first by creation time. Example: the leftover file is
            // oldest, then the other Tmp file, then the newest Tmp file, giving lResult, lAfter,
            // lBefore. The newest Tmp file's list goes last in every three-way case except when
            // the leftover is newer than it.
            if (before > 0 && after > 0)
            {
                if (lResult.Count > 0)
                {
                    // The leftover is older than the newest Tmp file.
                    if (DateTime.Compare(faMiddle.CreateTime, faBefore.CreateTime) > 0)
                    {
                        // The leftover is also older than the other Tmp file, so it goes first.
                        if (DateTime.Compare(faAfter.CreateTime, faBefore.CreateTime) > 0)
                        {
                            lTotal.AddRange(lResult);
                            lTotal.AddRange(lAfter);
                            lTotal.AddRange(lBefore);
                        }
                        else
                        {
                            lTotal.AddRange(lAfter);
                            lTotal.AddRange(lResult);
                            lTotal.AddRange(lBefore);
                        }
                    }
                    else
                    {
                        // The leftover is not older than the newest Tmp file, so it goes last.
                        lTotal.AddRange(lAfter);
                        lTotal.AddRange(lBefore);
                        lTotal.AddRange(lResult);
                    }
                }
                else
                {
                    // No leftover: the other Tmp file comes before the newest one.
                    lTotal.AddRange(lAfter);
                    lTotal.AddRange(lBefore);
                }
            }
            else if (before > 0 && lResult.Count > 0)
            {
                // Only the newest Tmp file and the leftover: whichever was created earlier goes
                // first.
                if (DateTime.Compare(faMiddle.CreateTime, faBefore.CreateTime) > 0)
                {
                    lTotal.AddRange(lResult);
                    lTotal.AddRange(lBefore);
                }
                else
                {
                    lTotal.AddRange(lBefore);
                    lTotal.AddRange(lResult);
                }
            }
            else if (before > 0)
            {
                // Single source: that list is used as it is, without copying.
                lTotal = lBefore;
            }
            else if (lResult.Count > 0)
            {
                lTotal = lResult;
            }
            // Drops entries from the front, which are the oldest; 1200 merged calls lose the first
            // 200.
            if (lTotal.Count > HistoryMaxCount)
            {
                int iRemoveCount = lTotal.Count - HistoryMaxCount;
                for (int i = 0; i < iRemoveCount; ++i)
                {
                    lTotal.RemoveAt(0);
                }
            }
            return lTotal;
        }
        /// <summary>
        /// Same drain and merge as GetNewBlockedCall for the SMS Tmp files; see that method for the
        /// ordering. It also raises StorageAccessor.HasUnreadMsg when anything was drained.
        /// </summary>
        public IList<Message> GetNewBlockedMessage()
        {
            List<Message> lResult = new List<Message>();
            if (!_bConstruct)
            {
                return lResult;
            }
            FileOperationResult oRetTemp;

            List<Message> lTotal = new List<Message>();
            List<Message> lBefore = new List<Message>();
            List<Message> lAfter = new List<Message>();
            FileAttribute faBefore = new FileAttribute();
            FileAttribute faMiddle = new FileAttribute();
            FileAttribute faAfter = new FileAttribute();
            String szMidFileSms = System.IO.Path.Combine(_storageDirectory, UINewSMSFileName);
            if (IsFileExist(szMidFileSms))
            {
                faBefore = GetFileInfomation(szMidFileSms);
                GetBlockedMessageList(szMidFileSms, lResult);
                oRetTemp = CWin32Prt.RemoveFile(szMidFileSms);
            }

            String szTmpFileSms = GetExistAndNewestFile(TmpNewSMSAFileName, TmpNewSMSBFileName);
            if (String.IsNullOrEmpty(szTmpFileSms))
            {
                return lResult;
            }
            String szOldFileSms = System.IO.Path.Combine(_storageDirectory, szTmpFileSms);
            faMiddle = GetFileInfomation(szOldFileSms);
            oRetTemp = CWin32Prt.MoveFile(szOldFileSms, szMidFileSms);
            if (oRetTemp.Success)
            {
                GetBlockedMessageList(szMidFileSms, lBefore);
            }
            // Unlike the call version, the scratch file is deleted here even when the move failed.
            oRetTemp = CWin32Prt.RemoveFile(szMidFileSms);
            szTmpFileSms = szTmpFileSms.Equals(TmpNewSMSAFileName) ? TmpNewSMSBFileName : TmpNewSMSAFileName;
            String szNewFileSms = System.IO.Path.Combine(_storageDirectory, szTmpFileSms);
            if (IsFileExist(szNewFileSms))
            {
                faAfter = GetFileInfomation(szNewFileSms);
                oRetTemp = CWin32Prt.MoveFile(szNewFileSms, szMidFileSms);
                if (oRetTemp.Success)
                {
                    GetBlockedMessageList(szMidFileSms, lAfter);
                }
                oRetTemp = CWin32Prt.RemoveFile(szMidFileSms);
            }

            int before = lBefore.Count;
            int after = lAfter.Count;
            if (before == 0 && after > 0)
            {
                lBefore = lAfter;
                faMiddle = faAfter;
                before = after;
                after = 0;
            }
            if (before > 0 && after > 0)
            {
                if (lResult.Count > 0)
                {
                    if (DateTime.Compare(faMiddle.CreateTime, faBefore.CreateTime) > 0)
                    {
                        if (DateTime.Compare(faAfter.CreateTime, faBefore.CreateTime) > 0)
                        {
                            lTotal.AddRange(lResult);
                            lTotal.AddRange(lAfter);
                            lTotal.AddRange(lBefore);
                        }
                        else
                        {
                            lTotal.AddRange(lAfter);
                            lTotal.AddRange(lResult);
                            lTotal.AddRange(lBefore);
                        }
                    }
                    else
                    {
                        lTotal.AddRange(lAfter);
                        lTotal.AddRange(lBefore);
                        lTotal.AddRange(lResult);
                    }
                }
                else
                {
                    lTotal.AddRange(lAfter);
                    lTotal.AddRange(lBefore);
                }
            }
            else if (before > 0 && lResult.Count > 0)
            {
                if (DateTime.Compare(faMiddle.CreateTime, faBefore.CreateTime) > 0)
                {
                    lTotal.AddRange(lResult);
                    lTotal.AddRange(lBefore);
                }
                else
                {
                    lTotal.AddRange(lBefore);
                    lTotal.AddRange(lResult);
                }
            }
            else if (before > 0)
            {
                lTotal = lBefore;
            }
            else if (lResult.Count > 0)
            {
                lTotal = lResult;
            }
            if (lTotal.Count > HistoryMaxCount)
            {
                int iRemoveCount = lTotal.Count - HistoryMaxCount;
                for (int i = 0; i < iRemoveCount; ++i)
                {
                    lTotal.RemoveAt(0);
                }
            }
            // Set only when the result is non-empty; this method does not clear it.
            if (lTotal != null && lTotal.Count > 0)
            {
                StorageAccessor.HasUnreadMsg = true;
            }
            return lTotal;
        }
		
		/// <summary>
		/// Counts the entries read from Blacklist.txt, or 0 when the file cannot be read. Does not
		/// check the construct flag.
		/// </summary>
		public int GetBlacklistCount()
		{
            int iCount = 0;
            List<String> oNumberList = new List<String>();
            String szFilePath = System.IO.Path.Combine(_storageDirectory, BlacklistFileName);
			if (GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST))
			{
                iCount = oNumberList.Count;
			}
			return iCount;
		}
        /// <summary>
        /// Same count for Allowlist.txt.
        /// </summary>
        public int GetAllowlistCount()
        {
            int iCount = 0;
            List<String> oNumberList = new List<String>();
            String szFilePath = System.IO.Path.Combine(_storageDirectory, AllowlistFileName);
            if (GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST))
            {
                iCount = oNumberList.Count;
            }
            return iCount;
        }

        /// <summary>
        /// Loads the call history into dataArray, which must be a BlockedCall because of the cast.
        /// When calls were drained, they are added to the array, and AddBlockedCall appends every
        /// item the array then holds to the XML history and refills the array from the saved
        /// document. With nothing drained, GetList only reads the history.
        /// </summary>
        public void GetBlockedCall(IDataArray dataArray)
        {
            IList<Call> oCallList = GetNewBlockedCall();
            if (oCallList != null && oCallList.Count() > 0)
            {
                BlockedCall allCalls = (BlockedCall)dataArray;
                allCalls.AddCalls(oCallList);
                AddBlockedCall(dataArray);
            }
            else
            {
                GetList(dataArray, FileType.BlockedCall);
            }
        }

        /// <summary>
        /// Same flow for messages; dataArray must be a BlockedMessage.
        /// </summary>
        public void GetBlockedMessage(IDataArray dataArray)
        {
            IList<Message> oMessageList = GetNewBlockedMessage();
            if (oMessageList != null && oMessageList.Count() > 0)
            {
                BlockedMessage allMessages = (BlockedMessage)dataArray;
                allMessages.AddMessages(oMessageList);
                AddBlockedMessage(dataArray);
            }
            else
            {
                GetList(dataArray, FileType.BlockedMessage);
            }
        }

        /// <summary>
        /// Appends the numbers in dataArray, column 0 of each item, to Blacklist.txt with no
        /// duplicate check. Normally the file is copied to tmp.txt and the numbers are appended to
        /// the copy. If the copy fails, the old numbers are read, the new ones added after them,
        /// and the whole list written over tmp.txt. If the file is missing, only the new numbers
        /// are written. Then the original is deleted and tmp.txt is moved into its place.
        /// </summary>
        public Boolean AddBlacklist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            List<String> oNumberList = new List<String>();
            for (int i = 0; i < dataArray.GetItemsCount(); i++)
            {
                String[] oItem = dataArray.GetItemByIndex(i);
                oNumberList.Add(oItem[0]);
            }
            String szFilePath = System.IO.Path.Combine(_storageDirectory, BlacklistFileName);
            String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
            List<String> oAddNumberList = null;
            FileOperationResult oRet;
            Boolean bAddNew = true;
            Boolean bResult = true;

            if (IsFileExist(szFilePath))
            {
                // Set to false here, so a failed copy followed by a failed fallback read stops the
                // write.
                bResult = false;
                oRet = CWin32Prt.CopyFile(szFilePath, szTmpFilePath);
                if (oRet.Success)
                {
                    // The copy succeeded, so the numbers are appended to it rather than written
                    // over it.
                    bAddNew = false;
                    bResult = true;
                }
                else
                {
                    // Fallback: the old numbers are read and the new ones placed after them, so
                    // overwriting tmp.txt keeps both.
                    oAddNumberList = oNumberList;
                    oNumberList = new List<String>();
                    bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST);
                    if (bResult)
                    {
                        oNumberList.AddRange(oAddNumberList);
                    }
                }
            }
            // The returned value is the result of the write step; the delete and move that follow
            // do not change it.
            if (bResult)
            {
                bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST, bAddNew);
                if (bResult)
                {
                    // The delete comes before the move so the target name is free. If the delete
                    // fails, tmp.txt stays and the original keeps its old contents.
                    oRet = CWin32Prt.RemoveFile(szFilePath);
                    if (oRet.Success)
                    {
                        oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same append-through-tmp.txt flow as AddBlacklist, for Allowlist.txt.
        /// </summary>
        public Boolean AddAllowlist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            List<String> oNumberList = new List<String>();
            for (int i = 0; i < dataArray.GetItemsCount(); i++)
            {
                String[] oItem = dataArray.GetItemByIndex(i);
                oNumberList.Add(oItem[0]);
            }
            String szFilePath = System.IO.Path.Combine(_storageDirectory, AllowlistFileName);
            String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
            List<String> oAddNumberList = null;
            FileOperationResult oRet;
            Boolean bAddNew = true;
            Boolean bResult = true;

            if (IsFileExist(szFilePath))
            {
                bResult = false;
                oRet = CWin32Prt.CopyFile(szFilePath, szTmpFilePath);
                if (oRet.Success)
                {
                    bAddNew = false;
                    bResult = true;
                }
                else
                {
                    oAddNumberList = oNumberList;
                    oNumberList = new List<String>();
                    bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST);
                    if (bResult)
                    {
                        oNumberList.AddRange(oAddNumberList);
                    }
                }
            }
            if (bResult)
            {
                bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST, bAddNew);
                if (bResult)
                {
                    oRet = CWin32Prt.RemoveFile(szFilePath);
                    if (oRet.Success)
                    {
                        oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same flow as AddBlacklist for Whitelist.txt, except that the returned value also
        /// reflects the final move.
        /// </summary>
        public Boolean AddWhitelist(IDataArray dataArray)
        {
            if (!_bConstruct)
            {
                return false;
            }
            List<String> oNumberList = new List<String>();
            for (int i = 0; i < dataArray.GetItemsCount(); i++)
            {
                String[] oItem = dataArray.GetItemByIndex(i);
                oNumberList.Add(oItem[0]);
            }
            String szFilePath = System.IO.Path.Combine(_storageDirectory, WhitelistFileName);
            String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
            List<String> oAddNumberList = null;
            FileOperationResult oRet;
            Boolean bAddNew = true;
            Boolean bResult = true;

            if (IsFileExist(szFilePath))
            {
                bResult = false;
                oRet = CWin32Prt.CopyFile(szFilePath, szTmpFilePath);
                if (oRet.Success)
                {
                    bAddNew = false;
                    bResult = true;
                }
                else
                {
                    oAddNumberList = oNumberList;
                    oNumberList = new List<String>();
                    bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_WHITELIST);
                    if (bResult)
                    {
                        oNumberList.AddRange(oAddNumberList);
                        bResult = true;
                    }
                }
            }
            if (bResult)
            {
                bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_WHITELIST, bAddNew);
                if (bResult)
                {
                    oRet = CWin32Prt.RemoveFile(szFilePath);
                    if (oRet.Success)
                    {
                        oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                        // A failed move makes the method return false; if the delete fails, the
                        // write result stands.
                        bResult = oRet.Success;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// AddList appends every item of dataArray to blockedcall.xml and returns the saved
        /// document. The array is then cleared and refilled with one Call per element, in file
        /// order. dataArray must be a BlockedCall. Every element needs a callType attribute, which
        /// AddList writes, because Enum.Parse rejects a missing value.
        /// </summary>
        public void AddBlockedCall(IDataArray dataArray)
        {
            XDocument xDoc = AddList(dataArray, FileType.BlockedCall);
            XElement xRoot = xDoc.Root;
            IList<Call> lResult = new List<Call>();
            IEnumerable<XElement> items = xRoot.Elements(ElementCallName);
            foreach (XElement item in items)
            {
                Call call = new Call();
                call.DateTime = (string)item.Element(ElementDateTimeName);
                call.PhoneNumber = (string)item.Element(ElementPhoneNumberName);
                call.Type = (Call.PhoneNumberType)Enum.Parse(typeof(Call.PhoneNumberType), (string)item.Attribute(AttributeCallType));
                call.Id= (string)item.Attribute(AttributeItemId);
                // An element without blockedBy is read as "bl"; the file is not updated here.
                if (item.Attribute(AttributeBlockedBy) == null)
                {
                    call.BlockedBy = "bl";
                }
                else { call.BlockedBy = (string)item.Attribute(AttributeBlockedBy); }
                lResult.Add(call);
            }
            // The array is cleared only after the file work, so it still holds the input while
            // AddList reads it.
            BlockedCall result = (BlockedCall)dataArray;
            result.ClearAll();
            if (lResult.Count > 0)
            {
                result.AddCalls(lResult);
            }
        }

        /// <summary>
        /// Returns the blocked-by code for a message number. Where IsChinaVariant is false the code
        /// is "bl". Otherwise it is "bl" only when the blacklist filter setting is on and the
        /// number either matches a blacklist entry through IsSameNumber or is private with the
        /// private filter on; every other case gives "ky". When blacklistItems is null the
        /// blacklist is read here, so per-item callers pass it in.
        /// </summary>
        public string MessageBlockedReason(string phoneNumber, IList<BlacklistItem> blacklistItems)
        {
            if (blacklistItems == null)
            {
                var blacklist = new Blacklist();

                if (GetBlacklist(blacklist))
                {
                    blacklistItems = blacklist.GetBlacklist();
                }
            }

            // The private check sits inside the blacklist-filter condition, so with that setting
            // off a private number still gets "ky" when IsChinaVariant is true. Each
            // GetSettingValue call reads the settings file again.
            if (!SpamFilterFeatureManager.IsChinaVariant() ||
                (this.GetSettingValue(Setting.SettingItem.EnableBlacklistFilter).ToLower().Contains("true") &&
                                    ((blacklistItems != null && blacklistItems.Any(b => PhoneNumbersUtils.IsSameNumber(7, b.PhoneNumber, phoneNumber)))
                                        || (this.GetSettingValue(Setting.SettingItem.EnablePrivateFilter).ToLower().Contains("true")
                                            && PhoneNumbersUtils.IsPrivateNumber(phoneNumber)))))
            {
                return "bl";
            }

            return "ky";
        }

        /// <summary>
        /// Like AddBlockedCall, for messages. It also fills in blockedBy, through
        /// MessageBlockedReason, on elements that lack it, and then saves the file once if any were
        /// filled. The blacklist is read once up front and shared by every item. dataArray must be
        /// a BlockedMessage.
        /// </summary>
        public void AddBlockedMessage(IDataArray dataArray)
        {
            XDocument xDoc = AddList(dataArray, FileType.BlockedMessage);
            XElement xRoot = xDoc.Root;
            IList<Message> lResult = new List<Message>();
            bool blocked = false;

            IList<BlacklistItem> blacklistItems = null;
            var blacklist = new Blacklist();

            if (GetBlacklist(blacklist))
            {
                blacklistItems = blacklist.GetBlacklist();
            }

            IEnumerable<XElement> items = xRoot.Elements(ElementMessageName);
            foreach (XElement item in items)
            {
                Message message = new Message();
                message.DateTime = (string)item.Element(ElementDateTimeName);
                message.PhoneNumber = (string)item.Element(ElementPhoneNumberName);
                message.Content = (string)item.Element(ElementContentName);
                message.Type = (Call.PhoneNumberType)Enum.Parse(typeof(Call.PhoneNumberType), (string)item.Attribute(AttributeCallType));
                message.Id = (string)item.Attribute(AttributeItemId);
                message.HasBeenRead = (string)item.Attribute(AttributeMessageIsRead);
                message.BlockedBy = (string)item.Attribute(AttributeBlockedBy);
                if (item.Attribute(AttributeBlockedBy) == null)
                {
                    blocked = true;
                    message.BlockedBy = MessageBlockedReason(message.PhoneNumber, blacklistItems);
                    var iBlockedBy = new XAttribute(AttributeBlockedBy, message.BlockedBy);
                    item.Add(iBlockedBy);
                }
                else { message.BlockedBy = (string)item.Attribute(AttributeBlockedBy); }
                lResult.Add(message);
            }

            // A second save after the one inside AddList, needed because the attributes added in
            // the loop exist only in memory.
            if (blocked)
            {
                SaveToFile(xDoc, StorageAccessorEngine.FileNames[(int)FileType.BlockedMessage]);
            }

            BlockedMessage result = (BlockedMessage)dataArray;
            result.ClearAll();
            if (lResult.Count > 0)
            {
                result.AddMessages(lResult);
            }
        }

        /// <summary>
        /// Null deletes Blacklist.txt outright. Otherwise, numbers equal as strings to an item's
        /// PhoneNumber are removed, with no IsSameNumber matching. The file is rewritten through
        /// tmp.txt only when at least one entry was removed. Example: the file holds A, B, A and
        /// the list holds A; only B remains, since every copy goes.
        /// </summary>
        public void RemoveBlacklist(IList<BlacklistItem> blacklistItems)
        {
            if (blacklistItems != null)
            {
                List<String> toRemoveNumbers = new List<String>();

                foreach (var item in blacklistItems)
                {
                    toRemoveNumbers.Add(item.PhoneNumber);
                }

                List<String> oNumberList = new List<String>();
                String szFilePath = System.IO.Path.Combine(_storageDirectory, BlacklistFileName);
                Boolean bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST);
                // Counted after the read attempt, so a failed read gives 0 and nothing is
                // rewritten.
                int originalCount = oNumberList.Count;
                if (bResult)
                {
                    RemovePhoneNumbers(toRemoveNumbers, oNumberList);
                }
                if (originalCount > oNumberList.Count)
                {
                    // File changed.

                    String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
                    // Written with overwrite, since the remaining list is complete; the delete and
                    // move then replace the original as in AddBlacklist.
                    bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_BLACKLIST, true);
                    if (bResult)
                    {
                        FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
                        if (oRet.Success)
                        {
                            oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                        }
                    }
                }
            }
            else
            {
                String szFilePath = System.IO.Path.Combine(_storageDirectory, BlacklistFileName);
                FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
            }
        }

        /// <summary>
        /// Same removal rules as RemoveBlacklist, for Allowlist.txt; null deletes the file.
        /// </summary>
        public void RemoveAllowlist(IList<AllowListItem> allowlistItems)
        {
            if (allowlistItems != null)
            {
                List<String> toRemoveNumbers = new List<String>();

                foreach (var item in allowlistItems)
                {
                    toRemoveNumbers.Add(item.PhoneNumber);
                }

                List<String> oNumberList = new List<String>();
                String szFilePath = System.IO.Path.Combine(_storageDirectory, AllowlistFileName);
                Boolean bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST);
                int originalCount = oNumberList.Count;
                if (bResult)
                {
                    RemovePhoneNumbers(toRemoveNumbers, oNumberList);
                }
                if (originalCount > oNumberList.Count)
                {
                    // File changed.

                    String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
                    bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_ALLOWLIST, true);
                    if (bResult)
                    {
                        FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
                        if (oRet.Success)
                        {
                            oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                        }
                    }
                }
            }
            else
            {
                String szFilePath = System.IO.Path.Combine(_storageDirectory, AllowlistFileName);
                FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
            }
        }

        /// <summary>
        /// Same removal rules as RemoveBlacklist, for Whitelist.txt; null deletes the file.
        /// </summary>
        public void RemoveWhitelist(IList<WhitelistItem> whitelistItems)
        {
            if (whitelistItems != null)
            {
                List<String> toRemoveNumbers = new List<String>();

                foreach (var item in whitelistItems)
                {
                    toRemoveNumbers.Add(item.PhoneNumber);
                }

                List<String> oNumberList = new List<String>();
                String szFilePath = System.IO.Path.Combine(_storageDirectory, WhitelistFileName);
                Boolean bResult = GetPhoneNumberList(szFilePath, oNumberList, TxtFileType.TXTFILE_WHITELIST);
                int originalCount = oNumberList.Count;
                if (bResult)
                {
                    RemovePhoneNumbers(toRemoveNumbers, oNumberList);
                }
                if (originalCount > oNumberList.Count)
                {
                    // File changed.

                    String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempTxtFileName);
                    bResult = AddPhoneNumberList(szTmpFilePath, oNumberList, TxtFileType.TXTFILE_WHITELIST, true);
                    if (bResult)
                    {
                        FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
                        if (oRet.Success)
                        {
                            oRet = CWin32Prt.MoveFile(szTmpFilePath, szFilePath);
                        }
                    }
                }
            }
            else
            {
                String szFilePath = System.IO.Path.Combine(_storageDirectory, WhitelistFileName);
                FileOperationResult oRet = CWin32Prt.RemoveFile(szFilePath);
            }
        }

        /// <summary>
        /// Removes history items whose id matches a call's Id; calls without an Id are skipped.
        /// Null clears the whole call history and resets the id counter, provided it holds any
        /// items. An empty list removes nothing.
        /// </summary>
        public void RemoveBlockedCall(IList<Call> calls)
        {
            if (calls != null)
            {
                IList<string> ids = new List<string>();
                for (int i = 0; i < calls.Count; i++)
                {
                    if (calls[i].Id != null)
                        ids.Add(calls[i].Id.ToString());
                }
                RemoveItems(null, ids, FileType.BlockedCall);
            }
            else
            {
                RemoveItems(null, null, FileType.BlockedCall);
            }

        }

        /// <summary>
        /// Same as RemoveBlockedCall, for the message history.
        /// </summary>
        public void RemoveBlockedMessage(IList<Message> messages)
        {
            if (messages != null)
            {
                IList<String> ids = new List<String>();
                for (int i = 0; i < messages.Count; i++)
                {
                    if (messages[i].Id != null)
                        ids.Add(messages[i].Id.ToString());
                }
                RemoveItems(null, ids, FileType.BlockedMessage);
            }
            else
            {
                RemoveItems(null, null, FileType.BlockedMessage);
            }
            
        }

        /// <summary>
        /// Marks the messages with these ids as read in blockedMessage.xml. Every message must have
        /// a non-null Id, since ToString is called on each one.
        /// </summary>
        public void SetBlockedMessageToRead(IList<Message> messages)
        {
            IList<string> ids = new List<string>();
            for (int i = 0; i < messages.Count; i++)
            {
                ids.Add(messages[i].Id.ToString());
            }
            SetMessageToRead(FileType.BlockedMessage, ids);
        }

        public void SetSettingValue(Setting setting)
        {
            // Any value other than "true", in any letter case, is stored as false; SettingName
            // picks the field in SetSettings.
            bool bValue = setting.SettingValue.ToLower().Equals("true") ? true : false;
            string szFilePath = System.IO.Path.Combine(_storageDirectory, SettingsFileName);
            SetSettings(szFilePath, setting.SettingName, bValue);
       }
       
        /// <summary>
        /// items and values are parallel lists of the same length, and a repeated item makes
        /// Dictionary.Add throw. Values for Boolean items must be Boolean and schedule times must
        /// be strings, since SetAllSettings casts by key. Items not listed keep their stored
        /// values.
        /// </summary>
        public void SetSettingValue(IList<Setting.SettingItem> items, IList<object> values)
        {
            Dictionary<string, object> oSettings = new Dictionary<string, object>();
            for (int i = 0; i < items.Count; i++)
            {
                oSettings.Add(Setting.SettingsKeyStr[(int)items[i]], values[i]);
            }
            String szFilePath = System.IO.Path.Combine(_storageDirectory, SettingsFileName);
            SetAllSettings(szFilePath, oSettings);

        }

        /// <summary>
        /// Returns "True" or "False" for Boolean settings, the stored string for the schedule
        /// times, and "False" when the key is absent, which includes a missing settings file.
        /// Callers test the result with ToLower().Contains("true").
        /// </summary>
        public string GetSettingValue(Setting.SettingItem settingName)
        {
            string value = "";
            Dictionary<string, object> oSettings = GetAllSettings();
            if (oSettings != null)
            {
                string strKey = Setting.SettingsKeyStr[(int)settingName];
                Object objValue;
                oSettings.TryGetValue(strKey, out objValue);

                if (oSettings.TryGetValue(strKey, out objValue))
                {
                    if (objValue is Boolean)
                    {
                        bool bRet = (bool)objValue;
                        value = bRet.ToString();
                    }
                    else
                    {
                        value = objValue as string;
                    }
                }
                else
                {
                    value = false.ToString();
                }
            }
            return value;
        }

        #endregion

        #region Private methods


        /// <summary>
        /// Loads the XML history, sets isRead to "true" on unread items whose id is in ids, and
        /// saves. A missing file or a parse error ends the method without a change. The scan stops
        /// once as many items have changed as ids were given, so each id is expected to match once.
        /// </summary>
        private void SetMessageToRead(FileType type, IList<string> ids)
        {
            XDocument xDoc = null;
            XElement root = null;

            String szRootName = RootElementNames[(int)type];
            String szFileName = FileNames[(int)type];

            StreamReader reader = OpenReadStream(_storageDirectory, szFileName);

            if (reader != null)
            {
                try
                {
                    xDoc = XDocument.Load(reader);
                }
                catch (XmlException)
                {
                }

                reader.Close();

                if (xDoc != null)
                {
                    root = xDoc.Element(szRootName);
                }
            }

            if (root == null)
            {
                return;
            }
            
            var items = root.Elements(ItemNames[(int)type]);
            int toChange = ids.Count;
            foreach (var item in items)
            {
                // Every message element is expected to carry isRead; AddList writes it as "false".
                String szAttributeName = (String)item.Attribute(AttributeMessageIsRead);

                if (szAttributeName.Equals("true"))
                {
                    continue;
                }

                var id = (string)item.Attribute(AttributeItemId);

                if (ids.Any(i => i.Equals(id)))
                {
                    item.SetAttributeValue(AttributeMessageIsRead, "true");
                    toChange--;
                }

                if (toChange == 0)
                {
                    break;
                }
            }

            // Saved even when nothing changed.
            SaveToFile(xDoc, szFileName);
        }

        /// <summary>
        /// Fills dataArray with one string array per item element in the history. For calls the
        /// layout is DateTime, PhoneNumber, callType, id, blockedBy. For messages it is DateTime,
        /// PhoneNumber, Content, callType, id, isRead, blockedBy. A file that cannot be parsed is
        /// deleted, so the next AddList starts a new one.
        /// </summary>
        private void GetList(IDataArray dataArray, FileType type)
        {
            XDocument xDoc = null;

            String szFileName = FileNames[(int)type];

            StreamReader reader = OpenReadStream(_storageDirectory, szFileName);

            if (reader != null)
            {
                bool bRetComplete = true;

                try
                {
                    xDoc = XDocument.Load(reader);
                }
                catch (XmlException)
                {
                    bRetComplete = false;
                }

                reader.Close();

                // After a parse failure the file is deleted and the array is left unchanged.
                if (!bRetComplete)
                {
                    CWin32Prt.RemoveFile(System.IO.Path.Combine(_storageDirectory, szFileName));
                }
            }

            if (xDoc != null)
            {
                String szItemName = ItemNames[(int)type];
                int iElementCount = ItemElemntsCounts[(int)type];
                String[] ItemElementNames = ItemElementsNames[(int)type];
                // Descendants finds item elements at any depth, not only directly under the root.
                var query = from query2 in xDoc.Descendants(szItemName)
                            select query2;
                bool blocked = false;

                IList<BlacklistItem> blacklistItems = null;
                var blacklist = new Blacklist();

                // Read once per call; only the message branch uses it, to fill in missing
                // blockedBy values.
                if (GetBlacklist(blacklist))
                {
                    blacklistItems = blacklist.GetBlacklist();
                }

                foreach (XElement item in query)
                {
                    String[] strItems = null;
                    // Array lengths are 2 + 3 = 5 for calls and 3 + 4 = 7 for messages: the child
                    // values followed by the attribute values.
                    if (type == FileType.BlockedCall)
                    {
                        strItems = new String[iElementCount + 3];
                    }
                    else if (type == FileType.BlockedMessage)
                    {
                        strItems = new String[iElementCount + 4];
                    }
                    else
                    {
                        strItems = new String[iElementCount];
                    }
                    for (int i = 0; i < iElementCount; i++)
                    {
                        strItems[i] = (string)item.Element(ItemElementNames[i]);
                    }
                    if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                    {
                        String szCallType = (String)item.Attribute(AttributeCallType);
                        strItems[iElementCount] = szCallType;
                        String szId = (String)item.Attribute(AttributeItemId);
                        strItems[iElementCount + 1] = szId;
                        if (type == FileType.BlockedCall)
                        {
                            // Calls store blockedBy at position 4 and have no isRead slot.
                            strItems[iElementCount + 2] = (String)item.Attribute(AttributeBlockedBy);
                        }
                    }
                    if (type == FileType.BlockedMessage)
                    {
                        String szMessageRead = (String)item.Attribute(AttributeMessageIsRead);
                        // A missing isRead leaves position 5 null.
                        if (szMessageRead != null)
                        {
                            strItems[iElementCount + 2] = szMessageRead;
                        }
                        if (item.Attribute(AttributeBlockedBy) == null)
                        {
                            blocked = true;
                            // strItems[1] is the PhoneNumber child, by the order of
                            // ElementMessage. Position 6 receives the computed code, and the same
                            // code is added to the element so that the file can be saved below.
                            strItems[iElementCount + 3] = MessageBlockedReason(strItems[1], blacklistItems);
                            var iBlockedBy = new XAttribute(AttributeBlockedBy, strItems[iElementCount + 3]);
                            item.Add(iBlockedBy);
                        }
                        else
                        {
                            strItems[iElementCount + 3] = (string)item.Attribute(AttributeBlockedBy);
                        }
                    }
                    dataArray.AddItem(strItems);
                }

                if (blocked)
                {
                    // Saved only when a blockedBy value was filled in; only the message branch
                    // sets the flag, so the target is the message file.
                    SaveToFile(xDoc, FileNames[(int)FileType.BlockedMessage]);
                }
            }
        }

        /// <summary>
        /// Appends each item of dataArray to the XML history for type, saves it and returns the
        /// document. Counters come from the root attributes; a missing or unparsable file starts a
        /// new document with zeros. Each new item gets the next id, a callType from the array slot
        /// after its child values, its child elements and a blockedBy code. Then the oldest items
        /// are trimmed so at most 1000 remain. Messages also get their id, unread state and
        /// blockedBy written back to the Message at the same index; calls get their blockedBy.
        /// </summary>
        private XDocument AddList(IDataArray dataArray, FileType type)
        {
            XDocument xDoc = null;
            XElement xRoot = null;

            String szRootName = RootElementNames[(int)type];
            String szFileName = FileNames[(int)type];
            int iTotalItemCount = 0;
            long idIndex = 0;

            // Read file to combination.
            StreamReader reader = OpenReadStream(_storageDirectory, szFileName);

            if (reader != null)
            {
                try
                {
                    // A parse failure is ignored; xDoc stays null and a new document replaces the
                    // old file on save.
                    xDoc = XDocument.Load(reader);
                }
                catch (XmlException)
                {
                }

                reader.Close();

                if (xDoc != null)
                {
                    xRoot = xDoc.Element(szRootName);
                    // Explicit XAttribute casts: the existing root must carry totalItemsCount, and
                    // also idIndex for these two types.
                    iTotalItemCount = (int)xRoot.Attribute(AttributeTotalItemsCount);
                    if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                    {
                        idIndex = (long)xRoot.Attribute(AttributeItemIdIndex);
                    }
                }
            }
            if (xDoc == null)
            {
                // The declaration names UTF-8, the encoding SaveToFile uses.
                xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
                if (xDoc != null)
                {
                    if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                    {
                        xRoot = new XElement(szRootName,
                                        new XAttribute(AttributeTotalItemsCount, iTotalItemCount),
                                        new XAttribute(AttributeItemIdIndex, idIndex)
                                    );
                    }
                    else
                    {
                        xRoot = new XElement(szRootName,
                                        new XAttribute(AttributeTotalItemsCount, iTotalItemCount)
                                    );
                    }
                    xDoc.Add(xRoot);
                }
            }

            if (xDoc == null)
            {
                return xDoc;
            }

            String szItemName = ItemNames[(int)type];
            IList<BlacklistItem> blacklistItems = null;

            if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
            {
                var blacklist = new Blacklist();
                // Read once and shared by every new item; GetBlacklist returns false before
                // Construct, which leaves it null.
                if (GetBlacklist(blacklist))
                {
                    blacklistItems = blacklist.GetBlacklist();
                }
            }

            int iItemsCount = dataArray.GetItemsCount();

            // Create new item list.
            for (int i = 0; i < iItemsCount; i++)
            {
                // items content.
                String[] strItems = dataArray.GetItemByIndex(i);
                int itemElementsCount = ItemElemntsCounts[(int)type];

                // Items shorter than the child count are skipped but still added to the total
                // below.
                if (strItems.Length >= itemElementsCount)
                {
                    var xItem = new XElement(szItemName);
                    if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                    {
                        // The id is the counter value before the increment: idIndex 57 gives id
                        // "57" and leaves 58 for the next item.
                        var id = new XAttribute(AttributeItemId, idIndex.ToString());
                        xItem.Add(id);
                        if (type == FileType.BlockedMessage)
                        {
                            var isRead = new XAttribute(AttributeMessageIsRead, "false");
                            xItem.Add(isRead);

                            //write back id to message list which will be used to add tile.
                            Message m = (dataArray as BlockedMessage).GetMessages()[i];
                            if (m != null)
                            {
                                m.Id = idIndex.ToString();
                                m.HasBeenRead = "false";
                            }

                        }
                        idIndex++;
                        // callType sits right after the child values: slot 2 for calls, slot 3 for
                        // messages.
                        var xCallType = new XAttribute(AttributeCallType, strItems[itemElementsCount]);
                        xItem.Add(xCallType);
                    }

                    String[] ItemElements = ItemElementsNames[(int)type];
                    string phoneNumber = string.Empty;
                    for (int j = 0; j < itemElementsCount; j++)
                    {
                        xItem.Add(new XElement(ItemElements[j], strItems[j]));
                        if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                        {
                            // The phone number is captured by element name for the blockedBy
                            // decision below.
                            if (ItemElements[j].Equals(ElementPhoneNumberName, StringComparison.OrdinalIgnoreCase))
                            {
                                phoneNumber = strItems[j];
                            }
                        }
                    }

                    if (type == FileType.BlockedMessage || type == FileType.BlockedCall)
                    {
                        String blockedBy = string.Empty;

                        if (type == FileType.BlockedMessage)
                        {
                            blockedBy = MessageBlockedReason(phoneNumber, blacklistItems);

                            Message msg = (dataArray as BlockedMessage).GetMessages()[i];
                            if (msg != null)
                            {
                                msg.BlockedBy = blockedBy;
                            }
 
                        }

                        if (type == FileType.BlockedCall)
                        {
                            // With the allow-list feature, a call gets "bl" when the blacklist
                            // filter is on and the number matches a blacklist entry, or when it is
                            // a private number with the private filter on, or wherever
                            // IsChinaVariant is false; otherwise it gets "al". Without the feature
                            // every call gets "bl".
                            if (SpamFilterFeatureManager.IsFeatureSupported(SpamFilterFeature.FeatureAllowList))
                            {
                                if ((blacklistItems != null)
                                    &&
                                    !string.IsNullOrEmpty(phoneNumber)
                                    &&
                                    this.GetSettingValue(Setting.SettingItem.EnableBlacklistFilter).ToLower().Contains("true")
                                    &&
                                    blacklistItems.Any(b => PhoneNumbersUtils.IsSameNumber(7, b.PhoneNumber, phoneNumber))
                                    )
                                {
                                    blockedBy = "bl";
                                }
                                else if (
                                    (PhoneNumbersUtils.IsPrivateNumber(phoneNumber)
                                     && this.GetSettingValue(Setting.SettingItem.EnablePrivateFilter).ToLower().Contains("true"))
                                     || !SpamFilterFeatureManager.IsChinaVariant()
                                     )
                                {
                                    blockedBy = "bl";
                                }
                                else
                                {
                                    blockedBy = "al";
                                }
                            }
                            else
                            {
                                blockedBy = "bl";
                            }

                            // Writes the code back to the Call at the same index; dataArray must
                            // be a BlockedCall.
                            Call call = (dataArray as BlockedCall).GetCalls()[i];
                            if (call != null)
                            {
                                call.BlockedBy = blockedBy;
                            }
                        }

                        // The attribute is written only for a non-empty code; every branch above
                        // sets one.
                        if (!string.IsNullOrEmpty(blockedBy))
                        {
                            var Blocked = new XAttribute(AttributeBlockedBy, blockedBy);
                            xItem.Add(Blocked);
                        }
                    }
                    xRoot.Add(xItem);
                }
            }

            // Adds the input count, including any items skipped as too short.
            iTotalItemCount += iItemsCount;

            if (type == FileType.BlockedCall || type == FileType.BlockedMessage)
            {
                // New items were appended at the end, so removing from the front drops the oldest.
                // Example: 995 stored plus 10 new gives 1005, so the first 5 elements are removed
                // and the total is set to 1000.
                if (iTotalItemCount > HistoryMaxCount)
                {
                    int iSaveCount = iTotalItemCount - HistoryMaxCount;
                    iTotalItemCount = HistoryMaxCount;
                    IEnumerable<XElement> qItems = xRoot.Elements(szItemName);
                    // ToList takes a snapshot so that removing elements does not disturb the
                    // enumeration.
                    foreach(XElement item in qItems.ToList())
                    {
                        item.Remove();
                        --iSaveCount;
                        if (iSaveCount == 0)
                        {
                            break;
                        }
                    }
                }
                // Stores the next unused id so that ids keep increasing from one save to the next.
                xRoot.SetAttributeValue(AttributeItemIdIndex, idIndex);
            }
            xRoot.SetAttributeValue(AttributeTotalItemsCount, iTotalItemCount);

            // Save
            SaveToFile(xDoc, szFileName);

            return xDoc;
        }


        /// <summary>
        /// Exact string comparison: every entry equal to any number in toRemoveNumbers is removed,
        /// duplicates included.
        /// </summary>
        private static void RemovePhoneNumbers(List<String> toRemoveNumbers, List<String> allNumbers)
        {
            allNumbers.RemoveAll((x) =>
            {
                return toRemoveNumbers.Contains(x);
            });
        }

        /// <summary>
        /// Removes item elements from the history for type and saves when something changed. When
        /// both phones and ids are null, every item is removed and totalItemsCount and idIndex are
        /// reset to 0. Otherwise ids, when given, take precedence over phones. An absent,
        /// unparsable or empty file is left as it is.
        /// </summary>
        private void RemoveItems(IList<String> phones, IList<String> ids, FileType type)
        {
            XDocument xDoc = null;

            String szFileName = FileNames[(int)type];

            StreamReader reader = OpenReadStream(_storageDirectory, szFileName);

            if (reader != null)
            {
                try
                {
                    xDoc = XDocument.Load(reader);
                }
                catch (XmlException)
                {
                }

                reader.Close();
            }

            String szRootName = RootElementNames[(int)type];
            String szItemName = ItemNames[(int)type];

            IEnumerable<XElement> items = null;
            XElement xItem = null;
            int iTotalItemCount = 0;

            if (xDoc != null)
            {
                xItem = xDoc.Element(szRootName);
            }
            if (xItem != null)
            {
                // Elements returns a lazy query, so the later Count sees only the elements left
                // after removal.
                items = xItem.Elements(szItemName);
            }

            if (items != null)
            {
                iTotalItemCount = items.Count();
            }

            if (iTotalItemCount > 0)
            {
                if (phones == null && ids == null)
                {
                    // RemoveNodes drops the child nodes but keeps the root's attributes, which are
                    // then reset.
                    xItem.RemoveNodes();
                    xItem.SetAttributeValue(AttributeTotalItemsCount, 0);
                    if (type == FileType.BlockedCall || type == FileType.BlockedMessage)
                    {
                        xItem.SetAttributeValue(AttributeItemIdIndex, 0);
                    }
                    SaveToFile(xDoc, szFileName);
                    return;
                }
                else
                {
                    if (ids == null)
                    {
                        RemoveElementByPhone(phones, ref xItem, ref items);
                    }
                    else
                    {
                        RemoveElementById(ids, ref xItem, ref items);
                    }
                }
                        
                // Saved only when at least one item was removed; totalItemsCount becomes the
                // remaining count.
                if (iTotalItemCount > items.Count())
                {
                    xItem.SetAttributeValue(AttributeTotalItemsCount, items.Count());
                    SaveToFile(xDoc, szFileName);
                }
            }
        }


        /// <summary>
        /// Removes each element whose PhoneNumber child matches any of phones through IsSameNumber,
        /// and stops once phones.Count elements have gone. Example: phones holds A and two elements
        /// both match A; only the first is removed. Every element must have a PhoneNumber child.
        /// The ref parameters are not reassigned.
        /// </summary>
        private static void RemoveElementByPhone(
            IList<String> phones,
            ref XElement rootElement, 
            ref IEnumerable<XElement> elements)
        {
            int iTotalCount = phones.Count();

            foreach (var element in elements.ToList())
            {
                String szOriginal = element.Element(ElementPhoneNumberName).Value;

                foreach (String szPhone in phones)
                {
                    if (PhoneNumbersUtils.IsSameNumber(szPhone, szOriginal))
                    {
                        element.Remove();
                        iTotalCount--;
                        break;
                    }
                }

                if (iTotalCount == 0)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Removes elements whose id attribute equals one of ids as a string, and stops after
        /// ids.Count removals. With an empty ids list the scan stops after the first element,
        /// having removed nothing.
        /// </summary>
        private static void RemoveElementById(
            IList<String> ids,
            ref XElement rootElement,
            ref IEnumerable<XElement> elements)
        {
            int iTotalCount = ids.Count();

            foreach (var element in elements.ToList())
            {
                var id = (string)element.Attribute(AttributeItemId);

                if (ids.Any(i => i.Equals(id)))
                {
                    element.Remove();
                    iTotalCount--;
                }

                if (iTotalCount == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the folder path from the fixed root and folder, and creates the folder when the
        /// native file-information call fails for that path. Returns false for a null or empty
        /// folder and leaves the path unchanged.
        /// </summary>
        private Boolean SetStorageDirecory(String folder)
        {
            Boolean bResult = false;
            if (String.IsNullOrEmpty(folder) != true)
            {
                String szTempFullPath = DefaultRootDirectoryName;
                _storageDirectory = System.IO.Path.Combine(szTempFullPath, folder);
                FileAttributeResult oRet = CWin32Prt.GetFileInfomation(_storageDirectory);
                bResult = oRet.Success;
                if (!bResult)
                {
                    FileOperationResult oRet1 = CWin32Prt.CreateFolder(_storageDirectory);
                    bResult = oRet1.Success;
                }                
            }
            return bResult;
        }



        /// <summary>
        /// Reads the whole file through CWin32Prt as a string and wraps its UTF-8 bytes in an
        /// in-memory reader, so nothing stays open on disk. Returns null when the read fails.
        /// Callers close the reader.
        /// </summary>
        private static StreamReader OpenReadStream(String filePath, String fileName)
        {
            StreamReader result = null;
            String szFilePath = System.IO.Path.Combine(filePath, fileName);
            FileOperationResult oRet = CWin32Prt.ReadFile(szFilePath);
            if (oRet.Success)
            {
                Byte[] oArray = Encoding.UTF8.GetBytes(oRet.Content);
                System.IO.MemoryStream os = new System.IO.MemoryStream(oArray);
                result = new StreamReader(os, Encoding.UTF8);
            }
            return result;
        }

        /// <summary>
        /// Serializes the document to UTF-8 in memory, writes the text to tmp.xml, deletes the
        /// target and moves tmp.xml into its place. Returns true only when the move succeeds. The
        /// result of the delete is not checked, which also lets the first save create the file. An
        /// encoding failure leaves the content empty, and nothing is written.
        /// </summary>
        private Boolean SaveToFile(XDocument xDoc, String fileName)
        {
            Boolean bResult = false;
            String szSaveContent = null;
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms, Encoding.UTF8);
            try
            {
                xDoc.Save(sw);
                // Rewinds so the reader starts at the beginning of what was written.
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);
                szSaveContent = sr.ReadToEnd();
                sw.Close();
                sr.Close();
            }
            catch (System.Text.EncoderFallbackException)
            {
            }
            if (!String.IsNullOrEmpty(szSaveContent))
            {
                String szTmpFilePath = System.IO.Path.Combine(_storageDirectory, TempFileName);
                FileOperationResult oRet = CWin32Prt.WriteFile(szTmpFilePath, szSaveContent);
                if (oRet.Success)
                {
                    String szOriFilePath = System.IO.Path.Combine(_storageDirectory, fileName);
                    oRet = CWin32Prt.RemoveFile(szOriFilePath);
                    oRet = CWin32Prt.MoveFile(szTmpFilePath, szOriFilePath);
                    if (oRet.Success)
                    {
                        bResult = true;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Chooses which live file receives new records and returns its name. With both files
        /// present, the one created later is chosen, ties going to fileB. If that file is full,
        /// with at least 1000 records, the other file is chosen instead and deleted so it starts
        /// empty. With one file present, it is chosen unless full, in which case the missing one is
        /// chosen. With neither present, fileA is chosen.
        /// </summary>
        private String GetNewFileName(String fileA, String fileB, int recordSize)
        {
            String szResult = "";
            String szPathA = System.IO.Path.Combine(_storageDirectory, fileA);
            String szPathB = System.IO.Path.Combine(_storageDirectory, fileB);
            if (IsFileExist(szPathA) && IsFileExist(szPathB))
            {
                FileAttribute faA = GetFileInfomation(szPathA);
                FileAttribute faB = GetFileInfomation(szPathB);
                FileAttribute oFile;
                if (DateTime.Compare(faA.CreateTime, faB.CreateTime) > 0)
                {
                    oFile = faA;
                    szResult = fileA;
                }
                else
                {
                    oFile = faB;
                    szResult = fileB;
                }
                // Integer division, so a file holding exactly 1000 records counts as full.
                if ((oFile.Filesize / recordSize) >= HistoryMaxCount)
                {
                    String szRemovePath;
                    if (szResult.Equals(fileA))
                    {
                        szRemovePath = szPathB;
                        szResult = fileB;
                    }
                    else
                    {
                        szRemovePath = szPathA;
                        szResult = fileA;
                    }
                    // The older file is deleted, not emptied; AddBlockedCallList or
                    // AddBlockedMessageList creates it again.
                    CWin32Prt.RemoveFile(szRemovePath);
                }
            }
            else if (IsFileExist(szPathA))
            {
                szResult = fileA;
                FileAttribute fileInfo = GetFileInfomation(szPathA);
                if ((fileInfo.Filesize / recordSize) >= HistoryMaxCount)
                {
                    szResult = fileB;
                }
            }
            else if (IsFileExist(szPathB))
            {
                szResult = fileB;
                FileAttribute fileInfo = GetFileInfomation(szPathB);
                if ((fileInfo.Filesize / recordSize) >= HistoryMaxCount)
                {
                    szResult = fileA;
                }
            }
            else
            {
                szResult = fileA;
            }
            return szResult;
        }
        /// <summary>
        /// Returns the name of the file created later, with ties going to fileB; the single file
        /// that exists; or an empty string when neither exists. A file whose information cannot be
        /// read gets the current time and so counts as the newest.
        /// </summary>
        private String GetExistAndNewestFile(String fileA, String fileB)
        {
            String szResult = "";
            String szPathA = System.IO.Path.Combine(_storageDirectory, fileA);
            String szPathB = System.IO.Path.Combine(_storageDirectory, fileB);
            if (IsFileExist(szPathA) && IsFileExist(szPathB))
            {
                FileAttribute faA = GetFileInfomation(szPathA);
                FileAttribute faB = GetFileInfomation(szPathB);
                szResult = DateTime.Compare(faA.CreateTime, faB.CreateTime) > 0 ? fileA : fileB;
            }
            else if (IsFileExist(szPathA))
            {
                szResult = fileA;
            }
            else if (IsFileExist(szPathB))
            {
                szResult = fileB;
            }
            else
            {
                szResult = "";
            }
            return szResult;
        }
        /// <summary>
        /// Moves both files of a pair to their TmpFilePrefix names. Returns true when neither file
        /// exists; otherwise true when either move succeeded, so false means no file was moved.
        /// </summary>
        public bool RenameFileName(String fileA, String fileB)
        {
            bool bResult = false;
            FileOperationResult oRetMove;
            String szPathNew = GetExistAndNewestFile(fileA, fileB);
            if (String.IsNullOrEmpty(szPathNew))
            {
                return true;
            }
            String szNewFile = System.IO.Path.Combine(_storageDirectory, szPathNew);
            String szPathOld = null;
            szPathOld = szPathNew.Equals(fileA) ? fileB : fileA;
            String szOldFile = System.IO.Path.Combine(_storageDirectory, szPathOld);
            String szTmpPath;
            // The older file is moved first; it may be absent when only one file exists.
            if (IsFileExist(szOldFile))
            {
                szTmpPath = System.IO.Path.Combine(_storageDirectory, TmpFilePrefix + szPathOld);
                oRetMove = CWin32Prt.MoveFile(szOldFile, szTmpPath);
                bResult = oRetMove.Success;
            }
            szTmpPath = System.IO.Path.Combine(_storageDirectory, TmpFilePrefix + szPathNew);
            oRetMove = CWin32Prt.MoveFile(szNewFile, szTmpPath);
            bResult = bResult || oRetMove.Success;
            return bResult;
        }
        private static Boolean IsFileExist(String szFileName)
        {
            TxtFileOperationResult oRet = CWin32Prt.IsFileExist(szFileName);
            return oRet.Success;
        }

        /// <summary>
        /// When the native call fails, the size is 0 and the creation time is the current time, so
        /// a missing file counts as empty and as the newest.
        /// </summary>
        private static FileAttribute GetFileInfomation(String szFileName)
        {
            FileAttribute fileAttribute;
            fileAttribute.CreateTime = DateTime.Now;
            fileAttribute.Filesize = 0;
            FileAttributeResult oRet = CWin32Prt.GetFileInfomation(szFileName);
            if (oRet.Success)
            {
                fileAttribute.CreateTime = new DateTime(oRet.Year, oRet.Month, oRet.Day, oRet.Hour, oRet.Minute, oRet.Second, oRet.Millisecond);
                fileAttribute.Filesize = oRet.FileSize;
            }
            return fileAttribute;
        }

        /// <summary>
        /// Reads every record of a blocked-message file into oMessageList, storing each time as a
        /// DateTime tick-count string, and appends without clearing the list. Reading stops at the
        /// first failed read, and a failure flagged as end of file counts as success. Returns true
        /// if either the close or the final read succeeded.
        /// </summary>
        private static Boolean GetBlockedMessageList(String szFileName, List<Message> oMessageList)
        {
            Boolean bResult = false;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_BLOCKEDMESSAGE, true, false);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            BlockMessageFileResult oRet1;
            do
            {
                oRet1 = CWin32Prt.ReadOneBlockMessageRecord();
                if (oRet1.Success)
                {
                    Message msg = new Message();
                    msg.Content = oRet1.messageContent;
                    // Tick strings are the form AddBlockedMessageList parses back with
                    // Convert.ToInt64.
                    msg.DateTime = (new DateTime(oRet1.Year, oRet1.Month, oRet1.Day, oRet1.Hour, oRet1.Minute, oRet1.Second, oRet1.Millisecond)).Ticks.ToString();
                    msg.PhoneNumber = oRet1.callNumber;
                    msg.Type = (Call.PhoneNumberType)oRet1.CallType;
                    oMessageList.Add(msg);
                }
            }
            while (oRet1.Success);

            if (!oRet1.Success && oRet1.TXTEOF)
            {
                oRet1.Success = true;
            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_BLOCKEDMESSAGE);
            bResult = oRet.Success || oRet1.Success;
            return bResult;
        }

        /// <summary>
        /// Same record loop as GetBlockedMessageList, for calls, with no content field.
        /// </summary>
        private static Boolean GetBlockedCallList(String szFileName, IList<Call> oCallList)
        {
            Boolean bResult = false;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_BLOCKEDCALL, true, false);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            BlockCallFileResult oRet1;
            do
            {
                oRet1 = CWin32Prt.ReadOneBlockCallRecord();
                if (oRet1.Success)
                {
                    Call call = new Call();
                    call.DateTime = (new DateTime(oRet1.Year, oRet1.Month, oRet1.Day, oRet1.Hour, oRet1.Minute, oRet1.Second, oRet1.Millisecond)).Ticks.ToString();
                    call.PhoneNumber = oRet1.callNumber;
                    call.Type = (Call.PhoneNumberType)oRet1.CallType;
                    oCallList.Add(call);
                }
            }
            while (oRet1.Success);

            if (!oRet1.Success && oRet1.TXTEOF)
            {
                oRet1.Success = true;
            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_BLOCKEDCALL);
            bResult = oRet.Success || oRet1.Success;
            return bResult;
        }


        /// <summary>
        /// Writes each message as one native record; bOverWrite is true only when the file does not
        /// exist yet. Each DateTime must be a tick-count string, since Convert.ToInt64 throws
        /// otherwise. Writing stops at the first failed record, and the returned value is the close
        /// result. An empty list still opens and closes the file.
        /// </summary>
        private static Boolean AddBlockedMessageList(String szFileName, IList<Message> oMessageList)
        {
            Boolean bResult = false;
            Boolean bOverWrite = IsFileExist(szFileName) ? false : true;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_BLOCKEDMESSAGE, false, bOverWrite);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            // One record object is reused for every write; each field is assigned again for every
            // message.
            BlockMessageFileData blockMessage = new BlockMessageFileData();
            for (int i = 0; i < oMessageList.Count; i++)
            {
                var dateTime = new DateTime(System.Convert.ToInt64(oMessageList[i].DateTime));
                blockMessage.callNumber = oMessageList[i].PhoneNumber;
                blockMessage.messageContent = oMessageList[i].Content;
                blockMessage.CallType = (int)oMessageList[i].Type;
                blockMessage.Year = dateTime.Year;
                blockMessage.Month = dateTime.Month;
                blockMessage.Day = dateTime.Day;
                blockMessage.Hour = dateTime.Hour;
                blockMessage.Minute = dateTime.Minute;
                blockMessage.Second = dateTime.Second;
                blockMessage.Millisecond = dateTime.Millisecond;

                oRet = CWin32Prt.WriteOneBlockMessageRecord(blockMessage);
                bResult = oRet.Success;
                if (!bResult)
                {
                    break;
                }
            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_BLOCKEDMESSAGE);
            bResult = oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Same record writing as AddBlockedMessageList, for calls.
        /// </summary>
        private static Boolean AddBlockedCallList(String szFileName, IList<Call> oCallList)
        {
            Boolean bResult = false;
            Boolean bOverWrite = IsFileExist(szFileName) ? false : true;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_BLOCKEDCALL, false, bOverWrite);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            BlockCallFileData blockCall = new BlockCallFileData();
            for (int i = 0; i < oCallList.Count; i++)
            {
                var dateTime = new DateTime(System.Convert.ToInt64(oCallList[i].DateTime));
                blockCall.callNumber = oCallList[i].PhoneNumber;
                blockCall.CallType = (int)oCallList[i].Type;
                blockCall.Year = dateTime.Year;
                blockCall.Month = dateTime.Month;
                blockCall.Day = dateTime.Day;
                blockCall.Hour = dateTime.Hour;
                blockCall.Minute = dateTime.Minute;
                blockCall.Second = dateTime.Second;
                blockCall.Millisecond = dateTime.Millisecond;

                oRet = CWin32Prt.WriteOneBlockCallRecord(blockCall);
                bResult = oRet.Success;
                if (!bResult)
                {
                    break;
                }
            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_BLOCKEDCALL);
            bResult = oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Reads a number-list file; any type other than the three list types returns false. The
        /// native reader returns every number in one string separated by ';', and each piece goes
        /// through RemovePhoneNumberSoymol before it is appended. Example: "111;222" yields two
        /// entries. Returns the close result.
        /// </summary>
        private static Boolean GetPhoneNumberList(String szFileName, IList<String> oNumberList, TxtFileType enType)
        {
            if (enType != TxtFileType.TXTFILE_WHITELIST
                && enType != TxtFileType.TXTFILE_BLACKLIST
                && enType != TxtFileType.TXTFILE_ALLOWLIST)
            {
                return false;
            }
            Boolean bResult = false;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, enType, true, false);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            NumberListFileResult result = CWin32Prt.ReadAllNumberRecords(enType);
            if (result.Success)
            {
                if (result.callNumber != null && result.callNumber.Length > 0)
                {
                    String[] szNumberInfos = result.callNumber.Split(';');
                    foreach (String szNumberInfo in szNumberInfos)
                    {
                        oNumberList.Add(PhoneNumbersUtils.RemovePhoneNumberSoymol(szNumberInfo));
                    }
                }
            }
            else
            {
                oRet.Success = false;
            }
            oRet = CWin32Prt.CloseFile(enType);
            bResult = oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Writes each number as one record and stops at the first failure; bOverWrite goes
        /// straight to OpenFile. Types other than the three list types return false. The returned
        /// value is the close result.
        /// </summary>
        private static Boolean AddPhoneNumberList(String szFileName, IList<String> iNumberList, TxtFileType enType, Boolean bOverWrite)
        {
            if (enType != TxtFileType.TXTFILE_WHITELIST
                && enType != TxtFileType.TXTFILE_BLACKLIST
                && enType != TxtFileType.TXTFILE_ALLOWLIST)
            {
                return false;
            }
            Boolean bResult = false;
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, enType, false, bOverWrite);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            for (int i = 0; i < iNumberList.Count; i++)
            {
                oRet = CWin32Prt.WriteOneNumberRecord(iNumberList[i], enType);
                bResult = oRet.Success;
                if (!bResult)
                {
                    break;
                }
            }
            oRet = CWin32Prt.CloseFile(enType);
            bResult = oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Reads the single settings record into oSettings under the SettingsKeyStr names;
        /// LatestKeywordUpdateTime is not included. The dictionary must not hold those keys yet,
        /// since Dictionary.Add throws on a repeated key. Returns true when either the read or the
        /// close succeeded.
        /// </summary>
        private static Boolean GetSettings(String szFileName, ref Dictionary<String, Object> oSettings)
        {
            Boolean bResult = false;

            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_SETTINGS, true, false);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            SettingsFileResult oRet1 = CWin32Prt.ReadSettingRecord();
            if (oRet1.Success)
            {
                if (oSettings == null)
                {
                    oSettings = new Dictionary<string, Object>();
                }
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.ShowNotification], oRet1.ShowNotification);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableAutoUpdate], oRet1.EnableAutoUpdate);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableBlacklistFilter], oRet1.EnableBlacklistFilter);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableKeywordsFilter], oRet1.EnableKeywordsFilter);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnablePrivateFilter], oRet1.EnablePrivateFilter);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableUnknownFilter], oRet1.EnableUnknownFilter);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.PrivacyHasBeenRead], oRet1.PrivacyHasBeenRead);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableLivetile], oRet1.EnableLivetile);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableAllowlistFilter], oRet1.EnableAllowlistFilter);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.Enableschedule], oRet1.Enableschedule);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableScheduleRecurrence], oRet1.EnableScheduleRecurrence);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.ScheduleStartTime], oRet1.ScheduleStartTime);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.ScheduleEndTime], oRet1.ScheduleEndTime);
                oSettings.Add(Setting.SettingsKeyStr[(int)Setting.SettingItem.CheckBoxHasBeenChecked], oRet1.CheckBoxHasBeenChecked);
            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_SETTINGS);
            bResult = oRet1.Success || oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Read-modify-write of the settings record. Current values are read so that fields the
        /// dictionary does not name keep their values; when the file is missing, defaults of false
        /// and empty strings are used. The file is then reopened and overwritten with the merged
        /// record, in which only keys present in settings have changed. Returns true only when both
        /// the write and the close succeed.
        /// </summary>
        private static Boolean SetAllSettings(String szFileName, Dictionary<String, Object> settings)
        {
            Boolean bResult = false;
            TxtFileOperationResult oRet = null;
            SettingsFileData stSetting = new SettingsFileData();
            if (IsFileExist(szFileName))
            {
                oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_SETTINGS, true, false);
                bResult = oRet.Success;
                if (!bResult)
                {
                    return bResult;
                }
                SettingsFileResult stOldSetting = CWin32Prt.ReadSettingRecord();
                if (stOldSetting.Success)
                {
                    stSetting.EnableAutoUpdate = stOldSetting.EnableAutoUpdate;
                    stSetting.EnableBlacklistFilter = stOldSetting.EnableBlacklistFilter;
                    stSetting.EnableKeywordsFilter = stOldSetting.EnableKeywordsFilter;
                    stSetting.EnablePrivateFilter = stOldSetting.EnablePrivateFilter;
                    stSetting.EnableUnknownFilter = stOldSetting.EnableUnknownFilter;
                    stSetting.ShowNotification = stOldSetting.ShowNotification;
                    stSetting.LatestKeywordUpdateTime = stOldSetting.LatestKeywordUpdateTime;
                    stSetting.PrivacyHasBeenRead = stOldSetting.PrivacyHasBeenRead;
                    stSetting.EnableLivetile = stOldSetting.EnableLivetile;
                    stSetting.EnableAllowlistFilter = stOldSetting.EnableAllowlistFilter;
                    stSetting.Enableschedule = stOldSetting.Enableschedule;
                    stSetting.EnableScheduleRecurrence = stOldSetting.EnableScheduleRecurrence;
                    stSetting.ScheduleStartTime = stOldSetting.ScheduleStartTime;
                    stSetting.ScheduleEndTime = stOldSetting.ScheduleEndTime;
                    stSetting.CheckBoxHasBeenChecked = stOldSetting.CheckBoxHasBeenChecked;
                }
                oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_SETTINGS);
                bResult = oRet.Success;
                if (!bResult)
                {
                    return bResult;
                }
            }
            else
            {
                // EnableLivetile is not assigned here, so it keeps the value that new
                // SettingsFileData() gives it.
                stSetting.EnableAutoUpdate = false;
                stSetting.EnableBlacklistFilter = false;
                stSetting.EnableKeywordsFilter = false;
                stSetting.EnablePrivateFilter = false;
                stSetting.EnableUnknownFilter = false;
                stSetting.ShowNotification = false;
                stSetting.LatestKeywordUpdateTime = "";
                stSetting.PrivacyHasBeenRead = false;
                stSetting.EnableAllowlistFilter = false;
                stSetting.Enableschedule = false;
                stSetting.EnableScheduleRecurrence = false;
                stSetting.ScheduleStartTime = String.Empty;
                stSetting.ScheduleEndTime = String.Empty;
                stSetting.CheckBoxHasBeenChecked = false;
            }
            // Reopened only after the read handle is closed, since both use the same settings file
            // type.
            oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_SETTINGS, false, true);
            bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            Object value;
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableAutoUpdate], out value))
            {
                // Boolean keys are unboxed with a cast, so a value of another type throws
                // InvalidCastException.
                stSetting.EnableAutoUpdate = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableBlacklistFilter], out value))
            {
                stSetting.EnableBlacklistFilter = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableKeywordsFilter], out value))
            {
                stSetting.EnableKeywordsFilter = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnablePrivateFilter], out value))
            {
                stSetting.EnablePrivateFilter = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableUnknownFilter], out value))
            {
                stSetting.EnableUnknownFilter = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.ShowNotification], out value))
            {
                stSetting.ShowNotification = (Boolean)value;
            }
            if(settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.PrivacyHasBeenRead], out value))
            {
                stSetting.PrivacyHasBeenRead = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableLivetile], out value))
            {
                stSetting.EnableLivetile = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableAllowlistFilter], out value))
            {
                stSetting.EnableAllowlistFilter = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.Enableschedule], out value))
            {
                stSetting.Enableschedule = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.EnableScheduleRecurrence], out value))
            {
                stSetting.EnableScheduleRecurrence = (Boolean)value;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.ScheduleStartTime], out value))
            {
                // Schedule times use "as string", so a value that is not a string stores null.
                stSetting.ScheduleStartTime = value as string;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.ScheduleEndTime], out value))
            {
                stSetting.ScheduleEndTime = value as string;
            }
            if (settings.TryGetValue(Setting.SettingsKeyStr[(int)Setting.SettingItem.CheckBoxHasBeenChecked], out value))
            {
                stSetting.CheckBoxHasBeenChecked = (Boolean)value;
            }
            TxtFileOperationResult oRet1 = CWin32Prt.WriteSettingRecord(stSetting);
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_SETTINGS);
            bResult = oRet1.Success && oRet.Success;
            return bResult;
        }

        /// <summary>
        /// Same read-modify-write as SetAllSettings, for the one field chosen by enSettingName.
        /// Items with no case below, such as EnableLivetile, rewrite the record unchanged. Returns
        /// only the close result.
        /// </summary>
        private static Boolean SetSettings(String szFileName, Setting.SettingItem enSettingName, Object aSettingValue)
        {
            Boolean bResult = false;
            TxtFileOperationResult oRet = null;
            SettingsFileData stSetting = new SettingsFileData();
            if (IsFileExist(szFileName))
            {
                oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_SETTINGS, true, false);
                bResult = oRet.Success;
                if (!bResult)
                {
                    return bResult;
                }
                SettingsFileResult stOldSetting = CWin32Prt.ReadSettingRecord();
                if (stOldSetting.Success)
                {
                    stSetting.EnableAutoUpdate = stOldSetting.EnableAutoUpdate;
                    stSetting.EnableBlacklistFilter = stOldSetting.EnableBlacklistFilter;
                    stSetting.EnableKeywordsFilter = stOldSetting.EnableKeywordsFilter;
                    stSetting.EnablePrivateFilter = stOldSetting.EnablePrivateFilter;
                    stSetting.EnableUnknownFilter = stOldSetting.EnableUnknownFilter;
                    stSetting.ShowNotification = stOldSetting.ShowNotification;
                    stSetting.LatestKeywordUpdateTime = stOldSetting.LatestKeywordUpdateTime;
                    stSetting.PrivacyHasBeenRead = stOldSetting.PrivacyHasBeenRead;
                    stSetting.EnableLivetile = stOldSetting.EnableLivetile;
                    stSetting.EnableAllowlistFilter = stOldSetting.EnableAllowlistFilter;
                    stSetting.Enableschedule = stOldSetting.Enableschedule;
                    stSetting.EnableScheduleRecurrence = stOldSetting.EnableScheduleRecurrence;
                    stSetting.ScheduleStartTime = stOldSetting.ScheduleStartTime;
                    stSetting.ScheduleEndTime = stOldSetting.ScheduleEndTime;
                    stSetting.CheckBoxHasBeenChecked = stOldSetting.CheckBoxHasBeenChecked;
                }
                oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_SETTINGS);
                bResult = oRet.Success;
                if (!bResult)
                {
                    return bResult;
                }
            }
            else
            {
                // PrivacyHasBeenRead and EnableLivetile are not assigned here, so they keep the
                // values that new SettingsFileData() gives them.
                stSetting.EnableAutoUpdate = false;
                stSetting.EnableBlacklistFilter = false;
                stSetting.EnableKeywordsFilter = false;
                stSetting.EnablePrivateFilter = false;
                stSetting.EnableUnknownFilter = false;
                stSetting.ShowNotification = false;
                stSetting.LatestKeywordUpdateTime = "";
                stSetting.EnableAllowlistFilter = false;
                stSetting.Enableschedule = false;
                stSetting.EnableScheduleRecurrence = false;
                stSetting.ScheduleStartTime = String.Empty;
                stSetting.ScheduleEndTime = String.Empty;
                stSetting.CheckBoxHasBeenChecked = false;
            }
            switch (enSettingName)
            {
                case Setting.SettingItem.ShowNotification:
                    stSetting.ShowNotification = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableAutoUpdate:
                    stSetting.EnableAutoUpdate = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableBlacklistFilter:
                    stSetting.EnableBlacklistFilter = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableKeywordsFilter:
                    stSetting.EnableKeywordsFilter = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnablePrivateFilter:
                    stSetting.EnablePrivateFilter = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableUnknownFilter:
                    stSetting.EnableUnknownFilter = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.PrivacyHasBeenRead:
                    stSetting.PrivacyHasBeenRead = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableAllowlistFilter:
                    stSetting.EnableAllowlistFilter = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.Enableschedule:
                    stSetting.Enableschedule = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.EnableScheduleRecurrence:
                    stSetting.EnableScheduleRecurrence = (bool)aSettingValue;
                    break;
                case Setting.SettingItem.ScheduleStartTime:
                    stSetting.ScheduleStartTime = aSettingValue as string;
                    break;
                case Setting.SettingItem.ScheduleEndTime:
                    stSetting.ScheduleEndTime = aSettingValue as string;
                    break;
                case Setting.SettingItem.CheckBoxHasBeenChecked:
                    stSetting.CheckBoxHasBeenChecked = (bool)aSettingValue;
                    break;
            }
            // If opening for write fails, the close still runs and its result is returned.
            oRet = CWin32Prt.OpenFile(szFileName, TxtFileType.TXTFILE_SETTINGS, false, true);
            if (oRet.Success)
            {
                oRet = CWin32Prt.WriteSettingRecord(stSetting);

            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_SETTINGS);
            bResult = oRet.Success;
            return bResult;
        }

        // For getting and setting last db update time
        public void SetLastDBUpdateTime(DateTime updateTime)
        {
            String szFilePath = System.IO.Path.Combine(_storageDirectory, LastUpdateFileName);

            LastUpdateFileData oRet1 = new LastUpdateFileData();
            // The "u" pattern gives yyyy-MM-dd HH:mm:ssZ, which GetLastDBUpdateTime slices by
            // position; no result is reported to the caller.
            oRet1.LatestKeywordUpdateTime = updateTime.ToString("u");

            // Opened to overwrite, so the file holds only the latest time.
            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFilePath, TxtFileType.TXTFILE_LASTUPDATE, false, true);

            if (oRet.Success)
            {
                oRet = CWin32Prt.WriteLastUpdateFile(oRet1);

            }
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_LASTUPDATE);
        }
        // For getting and setting last db update time
        public Boolean GetLastDBUpdateTime(out DateTime lastUpdateTime)
        {
            // Defaults to the current time, which is what the caller gets when the file holds no
            // usable time.
            lastUpdateTime = DateTime.Now;
            String szFilePath = System.IO.Path.Combine(_storageDirectory, LastUpdateFileName);

            TxtFileOperationResult oRet = CWin32Prt.OpenFile(szFilePath, TxtFileType.TXTFILE_LASTUPDATE, true, false);

            // Returns false only when the file cannot be opened; after that it returns true
            // whether or not a time was read.
            var bResult = oRet.Success;
            if (!bResult)
            {
                return bResult;
            }

            LastUpdateFileResult oRet1 = CWin32Prt.ReadLastUpdateFile();
            if (oRet1.Success == true)
            {
                String szTemp = oRet1.LatestKeywordUpdateTime;
                if (!String.IsNullOrEmpty(szTemp))
                {
                    Int16 year, month, day;
                    // Slices the "u" pattern written by SetLastDBUpdateTime: characters 0-3 are
                    // the year, 5-6 the month and 8-9 the day. The time of day is dropped, giving
                    // midnight.
                    year = System.Convert.ToInt16(szTemp.Substring(0, 4));
                    month = System.Convert.ToInt16(szTemp.Substring(5, 2));
                    day = System.Convert.ToInt16(szTemp.Substring(8, 2));
                    lastUpdateTime = new DateTime(year, month, day);

                }
            }
            
            oRet = CWin32Prt.CloseFile(TxtFileType.TXTFILE_LASTUPDATE);
            return true;
        }

        // For saving count to file for other process using
        public Boolean SaveTileCount(int blockedCallCount, int blockedMessageCount)
        {
            // The tile counts have a file of their own, written and read whole through the native
            // layer; LoadTileCount reads it back.
            String szFilePath = System.IO.Path.Combine(_storageDirectory, TileCountFileName);
            Boolean bResult = false;

            TileFileOperationResult oRet = CWin32Prt.WriteTileCountFile(szFilePath, 
                blockedCallCount, 
                blockedMessageCount);
            bResult = oRet.Success;

            return bResult;
        }
        // For loading count from file
        public Boolean LoadTileCount(out int blockedCallCount, out int blockedMessageCount)
        {
            String szFilePath = System.IO.Path.Combine(_storageDirectory, TileCountFileName);
            TileFileOperationResult oRet = CWin32Prt.ReadTileCountFile(szFilePath);
            // On failure both counts are 0 and the result is false.
            if (oRet.Success)
            {
                blockedCallCount = oRet.BlockedCallCount;
                blockedMessageCount = oRet.BlockedMessageCount;
                return true;
            }
            else
            {
                // default to 0
                blockedCallCount = 0;
                blockedMessageCount = 0;
                return false;
            }
        }
        #endregion
    }
}
