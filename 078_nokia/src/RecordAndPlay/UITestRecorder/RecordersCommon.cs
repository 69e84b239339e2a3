#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.MobileDevices.Ymtf;
using Nokia.MobileDevices.Ymtf.FrameworkElements;
using nokia.test.applicationtestlib;
using nokia.test.applicationtestlib.Playback;

#endregion

namespace Nokia.RecordAndPlay.UITestRecorder
{
    /// <summary>
    ///   This class includes common functions that are used by both ApplicationRecorder and ApplicationPlayBack classes. For example writing an recorded item to file etc.
    /// </summary>
    public class RecordersCommon
    {
        #region Constants - Filenames

        /// <summary>
        ///   File path to the management of recorded testcase. Recorder updates this file when a new recorded action is read.
        /// </summary>
        public const string TEST_CASES_FILE_PATH_ON_DEVICE = "recorder.data";

        /// <summary>
        ///   File path to the where test start time is saved. With this start time all recorded actions get their timestamp offset.
        /// </summary>
        public const string TEST_START_TIME_FILE_PATH_ON_DEVICE = "starttime.data";

        #endregion

        /// <summary>
        ///   Updates the RecordedItem.TimeOffset property to match with current test time offset.
        /// </summary>
        public static void UpdateTimeOffset(RecordedItem userAction, string testedAppGuid)
        {
            // Only UserActionBase items carry a time offset; any other RecordedItem is left
            // unchanged.
            if (userAction is UserActionBase)
            {
                // The value is 0 when no start-time file exists, so items recorded before a test
                // start get offset 0.
                double timeOffset = GetCurrentTestTime();
                (userAction as UserActionBase).TimeOffset = timeOffset;
            }
        }

        /// <summary>
        ///   Not closed tests (test start but not finished) should be cleared from the test cases file.
        /// </summary>
        public static void ClearNotFinishedTestCases()
        {
            // The file is read and deleted before filtering, so the rewrite below appends into a
            // fresh file rather than after the old contents.
            string path = GetApplicationTestCaseFilePath();
            string text = FileUtils.ReadTextFromFile(path);
            FileUtils.DeleteFile(path);
            List<BaseItem> recordedItems = BaseItem.GetBaseItemsFromString(text);

            /* keep only the items of test cases that were closed, ignore items after the last closed test case */
            var newRecordedItems = new List<BaseItem>(recordedItems.Count);
            // Holds the items of the test case currently being read; they are only copied out once
            // its finish item arrives.
            var testBuffer = new List<BaseItem>(recordedItems.Count);
            bool testStarted = false;
            foreach (var recordedItem in recordedItems)
            {
                // clear test case if not finished correctly
                if (recordedItem is UserActionTestStart)
                {
                    // A second start before any finish means the previous case was never closed,
                    // so its buffered items are thrown away.
                    if (testStarted) // not closed test item
                    {
                        testBuffer.Clear();
                    }
                    testStarted = true;
                }

                // add recorded item to test case list
                testBuffer.Add(recordedItem);

                // write items between test start and finish
                if (recordedItem is UserActionTestFinish)
                {
                    // Items buffered before the first start are also kept if a finish follows,
                    // because the buffer is only cleared on a repeated start or after a finish.
                    foreach (var buffer in testBuffer)
                    {
                        newRecordedItems.Add(buffer);
                    }

                    testBuffer.Clear();
                    testStarted = false;
                }
            }

            // Items still buffered at the end belong to an unfinished case and are not written.
            // With no finished case at all, an empty string is written.
            WriteRecordedItemsToFile(newRecordedItems);
        }

        /// <summary>
        ///   Deletes all static variables found from FileSystem.
        /// </summary>
        public static void DeleteFilesRelatedToRecording()
        {
            // The start time goes first so later offsets fall back to 0 even if deleting the case
            // file fails.
            FileUtils.DeleteFile(GetApplicationStartTimeFilePath());
            FileUtils.DeleteFile(GetApplicationTestCaseFilePath());
            CommonLogger.AddComment("Test case file deleted", CLLogLevel.Debug);
        }

        /// <summary>
        ///   Returns current time offset from the test start time. Test start time is read from "starttime.data" file.
        /// </summary>
        public static double GetCurrentTestTime()
        {
            var filePath = GetApplicationStartTimeFilePath();
            if (!FileUtils.FileExists(filePath))
            {
                // No recorded start means offset 0 rather than an error.
                return 0;
            }
            var s = FileUtils.ReadTextFromFile(filePath);
            // The file holds a Windows file time in 100 ns ticks; text that is not an integer
            // makes long.Parse throw.
            var fileTimestamp = long.Parse(s, CultureInfo.InvariantCulture);
            
            // FromFileTime converts to local time, matching DateTime.Now below; e.g. a start 2.5 s
            // ago gives 2500.0 ms.
            DateTime dateTime = DateTime.FromFileTime(fileTimestamp);

            CommonLogger.AddComment( 
                "GetCurrentTestTime: start:" + dateTime.TimeOfDay + ", now: " +
                DateTime.Now.TimeOfDay, CLLogLevel.Debug);

            // The result can be negative if the device clock was set back after the test started.
            double timeSpanInMilliSecondsFromTestStartTime = (DateTime.Now - dateTime).TotalMilliseconds ;

            CommonLogger.AddComment("GetCurrentTestTime return:" + timeSpanInMilliSecondsFromTestStartTime,
                                    CLLogLevel.Debug);

            return timeSpanInMilliSecondsFromTestStartTime;
        }

        /// <summary>
        ///   Returns the path of the file that holds the recorded test cases.
        /// </summary>
        public static string GetApplicationTestCaseFilePath()
        {
            return TEST_CASES_FILE_PATH_ON_DEVICE;
        }

        /// <summary>
        ///   Returns the path of the file that holds the test start time.
        /// </summary>
        public static string GetApplicationStartTimeFilePath()
        {
            return TEST_START_TIME_FILE_PATH_ON_DEVICE;
        }

        #region Textfile processing

        /// <summary>
        ///   Writes time stamp to file to enable the calculation of time offsets. Time offset is calculated: DateTime.Now - time stamp from file.
        /// </summary>
        public static void CreateTimeStampToFile(UserActionTestStart startUserAction)
        {
            CommonLogger.AddComment("CreateTimeStampToFileIfStart", CLLogLevel.Debug);
            string testStartTimeFilePathOnDevice = GetApplicationStartTimeFilePath();
            // The old stamp is removed so that each test start resets offsets to begin from zero.
            if (FileUtils.FileExists(testStartTimeFilePathOnDevice))
            {
				FileUtils.DeleteFile(testStartTimeFilePathOnDevice);
            }
			
			// Written with the current culture's ToString while read back with InvariantCulture; a
			// plain long has no separators, so both agree.
			FileUtils.WriteTextToFile(testStartTimeFilePathOnDevice, DateTime.Now.ToFileTime().ToString(), System.IO.FileMode.Create);
		}

        #endregion

        #region Message serialization

        // command
        private const string MESSAGE_COMMAND_NAME = "command";
        // parameterType, eg. dictionary
        private const string MESSAGE_PARAMETERTYPE_NAME = "parameterType";
        // parameterValue
        private const string MESSAGE_PARAMETERVALUE = "parameterValue";

        /// <summary>
        ///   Serializes message by command name and parameter type.
        /// </summary>
        /// <param name="command"> command, e.g. create symbian view </param>
        /// <param name="parameterType"> parameter type, e.g. dictionary </param>
        /// <param name="parameterValue"> parameter value, e.g. view id (serialized other type first) </param>
        /// <returns> serialized message </returns>
        public static string SerializeMessage(string command, string parameterType, string parameterValue)
        {
            var dictionary = new Dictionary<string, string>();
            dictionary.Add(MESSAGE_COMMAND_NAME, command);
            dictionary.Add(MESSAGE_PARAMETERTYPE_NAME, parameterType);
            dictionary.Add(MESSAGE_PARAMETERVALUE, parameterValue);

            return StringUtils.SerializeDictionary(dictionary);
        }

        /// <summary>
        ///   Deserialize message by command name and parameter type.
        /// </summary>
        /// <param name="message"> serialized message </param>
        /// <param name="command"> command, e.g. create symbian view </param>
        /// <param name="parameterType"> parameter type, e.g. dictionary </param>
        /// <param name="parameterValue"> parameter value, e.g. view id (serialized other type first) </param>
        public static void DeserializeMessage(string message, out string command, out string parameterType,
                                              out string parameterValue)
        {
            var dictionary = StringUtils.DeserializeDictionary(message);

            // The command key is required; a message without it throws KeyNotFoundException.
            command = dictionary[MESSAGE_COMMAND_NAME];

            // message might contain only a command
            if (dictionary.ContainsKey(MESSAGE_PARAMETERTYPE_NAME))
            {
                // A parameter type without a parameter value also throws, since both keys are
                // expected together.
                parameterType = dictionary[MESSAGE_PARAMETERTYPE_NAME];
                parameterValue = dictionary[MESSAGE_PARAMETERVALUE];
            }
            else
            {
                parameterType = parameterValue = null;
            }
        }

        #endregion

        #region Recorded item handling

        /// <summary>
        ///   Writes recorded item in text format to a file.
        /// </summary>
        public static void WriteRecordedItemToFile(string recordedItemAsText)
        {
            string filePath = GetApplicationTestCaseFilePath();

            // Appends, so repeated writes accumulate; the retry helper waits out another writer
            // holding the file.
            WriteTextToSharedFile(filePath, recordedItemAsText, Encoding.UTF8, System.IO.FileMode.Append);

            CommonLogger.AddComment("Recorded item:" + recordedItemAsText, CLLogLevel.Debug);
        }

        /// <summary>
        ///   Reads all recorded items from file and returns them as a collection.
        /// </summary>
        public static ICollection<BaseItem> ReadRecordedItemsFromFile()
        {
            var readRecordedItems = new List<BaseItem>();

            string filePath = GetApplicationTestCaseFilePath();
            // Missing file gives an empty collection, not an exception.
            if (!System.IO.File.Exists(filePath))
            {
                return readRecordedItems;
            }

            string recordedItemsAsText = FileUtils.ReadTextFromFile(filePath);

            var recordedItems = BaseItem.ReadAllActions(new System.IO.StringReader(recordedItemsAsText));
            // Only the keys of the parsed map are returned, so their order follows that
            // collection, not necessarily the file order.
            return recordedItems.Keys;
        }

        /// <summary>
        ///   Writes recorded items to file as plain text format.
        /// </summary>
        public static void WriteRecordedItemToFile(BaseItem recordedItem)
        {
            var sb = new StringBuilder();
            recordedItem.WriteAsText(sb);
            WriteRecordedItemToFile(sb.ToString());
        }

        /// <summary>
        ///   Writes recorded items to file as plain text format.
        /// </summary>
        public static void WriteRecordedItemsToFile(IEnumerable<BaseItem> recordedItems)
        {
            var sb = new StringBuilder();
            // Each item must be a RecordedItem; a BaseItem of another type makes the cast throw.
            foreach (RecordedItem recordedItem in recordedItems)
            {
                recordedItem.WriteAsText(sb);

                // add new line after test case finish
                if (recordedItem is UserActionTestFinish)
                {
                    // A blank line after each finish separates test cases in the file.
                    sb.AppendLine();
                }
            }

            WriteRecordedItemToFile(sb.ToString());
        }

        #endregion

        #region Internal helper methods

        /// <summary>
        /// Retries the write up to 10 times, sleeping 100 to 149 ms between attempts, i.e. at most
        /// about 1.5 s, then throws InvalidOperationException.
        /// </summary>
        private static void WriteTextToSharedFile(string fileNamePath, string textToWrite, Encoding encoding, System.IO.FileMode mode)
		{
            // Every exception counts as a failed attempt, not only a locked file.
            int c = 0;
            while (c < 10)
            {
                try
                {
                    FileUtils.WriteTextToFile(fileNamePath, textToWrite, encoding, mode);
                }
                catch
                {
					// Wait a random interval of 100...150 ms and try again
                    System.Threading.Thread.Sleep(new Random(DateTime.Now.Millisecond).Next(100, 150));
                    c++;
                    continue;
                }
                return;
            }
            throw new InvalidOperationException(string.Format("File {0} is locked for too long duration",
                                                               fileNamePath));
        }

        #endregion
    }
}
