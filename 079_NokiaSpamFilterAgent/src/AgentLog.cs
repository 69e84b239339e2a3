/*
 * Sends agent log messages to two places: error and quick-info messages always go to the ETW trace
 * through SpamFilterDebugger, and when a marker file enabling retail logging exists, messages are
 * also timestamped and written to a text log file through CLogToFile. InitLogFile must run first,
 * since it sets the log file name and level and reads the marker; until then _retailLogging is
 * false, so file writes and renames do nothing. All file writes share _fileLocker. The rename
 * methods move the current log to a previous-log file, and that previous log to crash or update
 * copies.
 */
using Nokia.SpamFilter.Win32Prt;
using System;
using System.Globalization;
using System.IO;

namespace Nokia.SpamFilter.Agent
{
    using Windows.Phone.System.Memory;

    public static class AgentLog
    {
        /// <summary>
        /// Held by every file write and by ReadLog, so a timestamped line is written whole and a
        /// read never meets a partly written line.
        /// </summary>
        private static object _fileLocker = new object();
        private static readonly string _logFileName = "C:/Data/Users/Public/Pictures/__sflog.txt";
        private static readonly string _logFileNamePreviousLog = "C:/Data/Users/Public/Pictures/__sfprevious.txt";
        private static readonly string _logFileNameBeforeCrash = "C:/Data/Users/Public/Pictures/__sfcrash.txt";
        private static readonly string _logFileNameBeforeUpdate = "C:/Data/Users/Public/Pictures/__sfupdate.txt";
        private static readonly string _configFileForRetailLog = "C:/Data/Users/Public/Pictures/_sfretaillog.enable";

        /// <summary>
        /// Set only by InitLogFile, from whether the marker file exists; while false, file writes
        /// and log rotation are skipped, but ETW logging still happens.
        /// </summary>
        private static bool _retailLogging = false;

        #region File Log

        public static void InitLogFile()
        {
            // Takes effect once: after the first call LogFileName is non-empty, so later calls
            // keep the level and retail flag already set.
            if (CLogToFile.LogFileName == null || CLogToFile.LogFileName.Length == 0)
            {
                CLogToFile.LogFileName = _logFileName;
                // The level starts at Off, so nothing reaches the file unless the marker file
                // overrides it below.
                SetLogLevel(ELogLevel.Off);

                _retailLogging = File.Exists(_configFileForRetailLog);
                if (_retailLogging)
                {
                    // The marker file's trimmed content is read as a numeric ELogLevel; for
                    // example, content " 2\n" becomes level 2.
                    var readFromSds = CWin32Prt.ReadFile(_configFileForRetailLog);
                    ELogLevel loglevel = ELogLevel.Error;
                    // Empty or non-numeric content makes the conversion throw, and the exception
                    // is swallowed, so the level falls back to Error.
                    try
                    {
                        int val = Convert.ToInt32(readFromSds.Content.Trim());
                        loglevel = (ELogLevel)val;
                    }
                    catch (Exception)
                    { }

                    SetLogLevel(loglevel);
                }
            }
        }

        private static void SetLogLevel(ELogLevel logLevel)
        {
            CLogToFile.LogLevel = logLevel;
        }

        public static void DeleteLogFile()
        {
            CWin32Prt.RemoveFile(_logFileName);
        }

        public static void WriteLogError(string line)
        {
            WriteLogError(line, false);
        }

        /// <summary>
        /// Errors go to ETW first, whether or not retail logging is on; only the file write depends
        /// on the flag.
        /// </summary>
        public static void WriteLogError(string line, bool logMemStats)
        {
            SpamFilterDebugger.Log(line, logMemStats);
            WriteLogErrorToFile(line, logMemStats);
        }

        private static void WriteLogErrorToFile(string line, bool logMemStats)
        {
            if (_retailLogging)
            {
                lock (_fileLocker)
                {
                    // For example, "scan done" logged at 14:03:07.250 becomes "14:03:07.250: scan
                    // done\n"; the newline is added only if it is missing.
                    line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ": " + line;
                    if (!line.EndsWith("\n"))
                    {
                        line += "\n";
                    }
                    CLogToFile.WriteLogError(line);

                    if (logMemStats)
                    {
                        // Write memory usage if needed
                        ulong mem = MemoryManager.ProcessCommittedBytes;
                        // Integer division by 1024 truncates, so 1,049,000 committed bytes logs as
                        // "1024KB.". The line is written at quick-info level, not error level.
                        string memstats = "agent: mem usage: " + (mem / 1024).ToString() + "KB.";
                        CLogToFile.WriteLogQuickInfo(memstats + "\n");
                    }
                }
            }
        }

        public static void WriteLogQuickInfo(string line)
        {
            WriteLogQuickInfo(line, false);
        }

        public static void WriteLogQuickInfo(string line, bool logMemStats)
        {
            // Quick-info lines also reach ETW, where SpamFilterDebugger records them as error
            // entries.
            SpamFilterDebugger.Log(line, logMemStats);
            if (_retailLogging)
            {
                lock (_fileLocker)
                {
                    line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ": " + line;
                    if (!line.EndsWith("\n"))
                    {
                        line += "\n";
                    }
                    CLogToFile.WriteLogQuickInfo(line);

                    if (logMemStats)
                    {
                        // Write memory usage if needed
                        ulong mem = MemoryManager.ProcessCommittedBytes;
                        string memstats = "agent: mem usage: " + (mem / 1024).ToString() + "KB.";
                        CLogToFile.WriteLogQuickInfo(memstats + "\n");
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the error and quick-info writers, info and verbose lines go only to the file,
        /// never to ETW.
        /// </summary>
        public static void WriteLogInfo(string line)
        {
            if (_retailLogging)
            {
                lock (_fileLocker)
                {
                    line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ": " + line;
                    if (!line.EndsWith("\n"))
                    {
                        line += "\n";
                    }
                    CLogToFile.WriteLogInfo(line);
                }
            }
        }

        public static void WriteLogVerbose(string line)
        {
            if (_retailLogging)
            {
                lock (_fileLocker)
                {
                    line = DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ": " + line;
                    if (!line.EndsWith("\n"))
                    {
                        line += "\n";
                    }
                    CLogToFile.WriteLogVerbose(line);
                }
            }
        }

        /// <summary>
        /// The old previous log is deleted first, so the move has a free target; the current log
        /// then becomes the previous log.
        /// </summary>
        public static void RenameLogFileAfterBoot()
        {
            if (_retailLogging)
            {
                CWin32Prt.RemoveFile(_logFileNamePreviousLog);
                CWin32Prt.MoveFile(_logFileName, _logFileNamePreviousLog);
            }
        }

        /// <summary>
        /// Moves the previous-run log, not the current one, into the crash copy, replacing any
        /// earlier crash copy.
        /// </summary>
        public static void RenameLogFileAfterCrash()
        {
            if (_retailLogging)
            {
                CWin32Prt.RemoveFile(_logFileNameBeforeCrash);
                CWin32Prt.MoveFile(_logFileNamePreviousLog, _logFileNameBeforeCrash);
            }
        }

        /// <summary>
        /// Works like the crash rotation, but the previous-run log goes to the update copy.
        /// </summary>
        public static void RenameLogFileAfterUpdate()
        {
            if (_retailLogging)
            {
                CWin32Prt.RemoveFile(_logFileNameBeforeUpdate);
                CWin32Prt.MoveFile(_logFileNamePreviousLog, _logFileNameBeforeUpdate);
            }
        }

        /// <summary>
        /// Reads under the file lock. It returns the log text, "No log." when the file is absent,
        /// or the system error message when the read fails.
        /// </summary>
        public static string ReadLog()
        {
            lock (_fileLocker)
            {
                if (!File.Exists(_logFileName))
                {
                    return "No log.";
                }

                FileOperationResult file = CWin32Prt.ReadFile(_logFileName);

                return file.Success ? file.Content : CWin32Prt.GetLastErrorMessage(file.LastError);
            }
        }

        /// <summary>
        /// Returns "No previous log." when the file is absent; otherwise it returns the Content of
        /// the read result.
        /// </summary>
        public static string ReadPreviousLog()
        {
            if (!File.Exists(_logFileNamePreviousLog))
                return "No previous log.";

            FileOperationResult file = CWin32Prt.ReadFile(_logFileNamePreviousLog);
            return file.Content;
        }

        #endregion    

    }
}
