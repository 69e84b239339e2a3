/*
 * Builds a plain-text diagnostic report for an unhandled exception and appends it to a file in the
 * application's isolated storage. The report holds the time, the app version, device data, memory
 * figures in megabytes, the current page and the exception details. The existence of that file
 * serves as the shared flag for an unsent report: HasUnsentCrashReportFile checks it.
 * PromptCrashReport then asks the user, opens an email composer with the file's text plus an
 * optional second log, and deletes the file afterwards. The deletion happens whether the user
 * accepts or cancels.
 */
namespace Drive.Utils
{
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using Microsoft.Phone.Info;
    using Microsoft.Phone.Tasks;
    using System.Windows;
    using Drive.FrameworkExtensions;

    public class CrashLogger
    {
        /// <summary>
        /// Reports are appended rather than overwritten, so several crashes before the next prompt
        /// pile up in this one file, each ending with a "------" line.
        /// </summary>
        private const string ERROR_LOG_FILE_PATH = "errorlog.txt";
        /// <summary>
        /// Relative path into a subfolder of the same isolated store; this log is only read and may
        /// be absent.
        /// </summary>
        private const string MYROUTE_CRASH_LOG_FILE_PATH = "MyRoute\\critical.log";
        /// <summary>
        /// Text of the prompt PromptCrashReport shows when a report from an earlier run is found.
        /// </summary>
        private const string PREVIOUS_CRASH_DETECTED_ERROR_MESSAGE = "A previous crash has been detected. To be able to fix it we have created an error report that you can send to us. We will treat this report confidentially. If you click [OK] an E-Mail will be created and you will be able to see what data this report contains.";
        private const string SEND_CRASH_ERROR_MESSAGE = "Application has crashed. To be able to fix it we have created an error report that you can send to us. We will treat this report confidentially. If you click [OK] an E-Mail will be created and you will be able to see what data this report contains.";
        private const string ERROR_CAPTION = "Please tell us about the problem.";

        // Logs the error to file and returns flow of control back to the OnApplicationUnhandledException method
        public static void LogErrorToFile(System.Windows.ApplicationUnhandledExceptionEventArgs e)
        {
            // Create new file to write too
            string filename = ERROR_LOG_FILE_PATH;
            // Every method opens its own store handle and disposes it, so no handle is kept
            // between calls.
            using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Makes sure the file exists before it is opened for appending; the created stream
                // is closed at once so the append stream below can open it.
                if (!appStorage.FileExists(filename))
                {
                    var tmpFileStream = appStorage.CreateFile(filename);
                    tmpFileStream.Close();
                }
                // Open file to append
                using (var fileStream = new IsolatedStorageFileStream(filename, FileMode.Append, appStorage))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        // The whole report is built in memory first and written in one call, so a
                        // failure while gathering device data leaves the file untouched.
                        var errorText = LogError(e);
                        writer.Write(errorText);
                    }
                }
            }
        }

        /// <summary>
        /// Only existence is checked, so an empty file also counts as an unsent report.
        /// </summary>
        public static bool HasUnsentCrashReportFile()
        {
            using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return appStorage.FileExists(ERROR_LOG_FILE_PATH);
            }
        }

        public static void PromptCrashReport()
        {
            // Modal dialog with OK and Cancel; only OK leads to the email composer.
            var result = MessageBox.Show(PREVIOUS_CRASH_DETECTED_ERROR_MESSAGE, ERROR_CAPTION, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                ComposeCrashReportFromFile();
            }
            // Runs for both answers, so after Cancel the report is gone and the prompt does not
            // return until a new crash writes the file again; after OK the body has already been
            // read into the email.
            DeleteCrashReportFile();
        }

        /// <summary>
        /// Sets fixed subject and recipient; Show only opens the composer, so sending is still up
        /// to the user.
        /// </summary>
        private static void ComposeCrashReport(string body)
        {
            var email = new EmailComposeTask
            {
                Subject = "Drive -=CrashLog=-",
                To = "drive-feedback@mapsapp.example",
                Body = body
            };

            email.Show();            
        }

        private static void ComposeCrashReportFromFile()
        {
            // A missing or unreadable second log yields null, which becomes empty text; the
            // heading for that section then appears with nothing under it.
            var myRouteData = ReadMyRouteCriticalLog() ?? string.Empty;
            using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Open requires the error log to exist and throws otherwise, so this
                // expects HasUnsentCrashReportFile to have been true.
                using (var fileStream = new IsolatedStorageFileStream(ERROR_LOG_FILE_PATH, FileMode.Open, appStorage))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        string errorLog = reader.ReadToEnd() + System.Environment.NewLine +
                                          "MyCommute critical log: "+ System.Environment.NewLine +
                                          myRouteData; 
                        ComposeCrashReport(errorLog);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the whole text of the second log, or null when the file is missing or anything
        /// fails while reading; the empty catch keeps a faulty second log from blocking the main
        /// report.
        /// </summary>
        private static string ReadMyRouteCriticalLog()
        {
            string result = null;
            try
            {
                using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (appStorage.FileExists(MYROUTE_CRASH_LOG_FILE_PATH))
                    {
                        using (var fileStream = new IsolatedStorageFileStream(MYROUTE_CRASH_LOG_FILE_PATH, FileMode.Open, FileAccess.Read, appStorage))
                        {
                            using (var reader = new StreamReader(fileStream))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Deletes the error log text file from the local storage if it exists.
        /// </summary>
        private static void DeleteCrashReportFile()
        {
            using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                appStorage.DeleteFile(ERROR_LOG_FILE_PATH);
            }
        }

        /// <summary>
        /// Converts from bytes to megabytes
        /// </summary>
        /// <param name="byteValue">Value is bytes</param>
        /// <returns>Number of megabytes</returns>
        private static long ConvertToMegabytes(long byteValue)
        {
            // Integer division truncates: 1,572,864 bytes becomes 1,536 KB and then 1 MB, and any
            // value under 1,048,576 bytes shows as 0.
            return byteValue / 1024 / 1024;
        }

        // Logs the error text to a string
        private static string LogError(System.Windows.ApplicationUnhandledExceptionEventArgs e)
        {
            // Nineteen placeholders, {0} to {18}, each followed by a newline, then a closing
            // "------" line; the arguments below must stay in the same order and count. The first
            // thirteen are labelled device and app lines, followed by a divider and the exception
            // type, message, stack trace, inner exception and Data. A null inner exception leaves
            // only the label.
            string errorText = string.Format(
                "{0}\n" +
                "{1}\n" +
                "{2}\n" +
                "{3}\n" +
                "{4}\n" +
                "{5}\n" +
                "{6}\n" +
                "{7}\n" +
                "{8}\n" +
                "{9}\n" +
                "{10}\n" +
                "{11}\n" +
                "{12}\n" +
                "{13}\n" +
                "{14}\n" +
                "{15}\n" +
                "{16}\n" +
                "{17}\n" +
                "{18}\n" +
                "------\n",
                "Date                      : " + DateTime.Now.ToString(),
                "Application name          : " + AppResources.Get<string>("AppInternalName"),
                "Application Version       : " + Services.ApplicationService.GetCurrentVersionNumber(),
                "DeviceManufacturer        : " + DeviceStatus.DeviceManufacturer,
                "DeviceName                : " + DeviceStatus.DeviceName,
                "DeviceHardwareVersion     : " + DeviceStatus.DeviceHardwareVersion,
                "DeviceFirmwareVersion     : " + DeviceStatus.DeviceFirmwareVersion,
                "PowerSource               : " + DeviceStatus.PowerSource,
                "DeviceTotalMemory     (MB): " + ConvertToMegabytes(DeviceStatus.DeviceTotalMemory),
                "AppCurrentMemoryUsage (MB): " + ConvertToMegabytes(DeviceStatus.ApplicationCurrentMemoryUsage),
                "AppMemoryUsageLimit   (MB): " + ConvertToMegabytes(DeviceStatus.ApplicationMemoryUsageLimit),
                "AppPeakMemoryUsage    (MB): " + ConvertToMegabytes(DeviceStatus.ApplicationPeakMemoryUsage),
                "CurrentPageUri            : " + Drive.Model.ApplicationModel.Instance.CurrentPageUri,
                "----------------------------",
                e.ExceptionObject.GetType().FullName + ": ",
                e.ExceptionObject.Message,
                e.ExceptionObject.StackTrace,
                "InnerException: " + e.ExceptionObject.InnerException,
                "Data: " + e.ExceptionObject.Data);

            return errorText;
        }

        /// <summary>
        /// Composes an email containing the diagnostic report and launches the EmailComposeTask
        /// </summary>
        private static void ComposeCrashReport()
        {
            // Unlike PromptCrashReport, this variant reads the log straight into the body without
            // asking first and deletes the file right after opening the composer, without adding
            // the second log.
            var email = new EmailComposeTask
            {
                Subject = "Drive -=CrashLog=-",
                To = "drive-feedback@mapsapp.example"
            };

            using (var appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var fileStream = new IsolatedStorageFileStream(ERROR_LOG_FILE_PATH, FileMode.Open, appStorage))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        email.Body = reader.ReadToEnd();
                    }
                }
            }
            email.Show();
            DeleteCrashReportFile();
        }
    }
}
