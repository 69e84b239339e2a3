/*
 * Appends timestamped log lines to Logs.txt in the app's isolated storage through one lazily
 * created Logger. Log formats each line from the caller information and hands it to that shared
 * instance's writer. Log is marked Conditional, so calls to it are dropped from builds where
 * neither the DEBUG nor the RELEASE symbol is defined.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Diagnostics;


namespace CyvoTro
{
    public class Logger
    {
        /// <summary>
        /// The lock makes concurrent first calls create a single Logger, so the launch banner is
        /// written only once per run.
        /// </summary>
        static public Logger GetLogger()
        {
            lock (syncRoot)
            {
                if (logger == null)
                {
                    logger = new Logger();
                    logger.GetFile();
                    logger.WriteToFile("\r\n\r\n---------------------------------- Application Launched ----------------------------------\r\n\r\n");
                }
            }
                  
            return logger;
        }
        public Logger()
        {
          
        }

        private void GetFile()
        {
            var isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
            // Append mode keeps the lines from earlier runs, and each launch adds its own banner
            // after them.
            logFile = isolatedStorage.OpenFile(fileName, System.IO.FileMode.Append, FileAccess.Write);
            writer = new StreamWriter(logFile);
        }
        /// <summary>
        /// After any write exception the writer is closed and set to null. From then on, the null
        /// check skips every later message without any notice.
        /// </summary>
        private void WriteToFile(String message)
        {
            try
            {
                if (writer != null)
                {
                    writer.Write(message);
                    writer.Flush();
                }
            }
            catch (Exception)
            {
                writer.Close();
                writer.Dispose();
                writer = null;

            }
            
            
        }

        private   string fileName = "Logs.txt";


        static Logger logger;
        static object syncRoot = new object();

        private IsolatedStorageFileStream logFile;
        private StreamWriter writer;



        [Conditional("DEBUG")]
        [Conditional("RELEASE")]
        public static void Log(Object message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            DateTime dt = DateTime.Now;
            // hh is a 12-hour clock, so tt adds the AM/PM marker to tell morning from afternoon.
            String date = dt.ToString("yyyy-MM-dd hh':'mm':'ss'.'fff tt");
            

            // A null message throws a NullReferenceException here.
            String messageText = message.ToString();
            String fileName = Path.GetFileName(sourceFilePath);
           
            // sourceFilePath stays empty when a caller passes no path, so the line shows a
            // placeholder name instead.
            if (String.IsNullOrEmpty(fileName))
            {
                fileName = "FileNotKnown";
            }
            // This produces lines shaped like "<date>|MainPage.cs|Line No. 42|OnLoaded|text".
            String outputmsg = date + "|"+ fileName + "|Line No. "+ sourceLineNumber+"|" + memberName+"|" + messageText;

            Logger.GetLogger().WriteToFile(outputmsg + "\r\n\r\n");
           
        }
    }
}
