/*
 * Holds one named report's accumulated text together with a byte counter that BaseReporter checks
 * to decide when a batch is full. The name and content are marked for serialization so queued
 * batches can be stored.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Reporting.Report
{
    [DataContract]
    public class Report
    {
        private const int DEFAULT_BUF_SIZE = 1024;
        internal const char SEPARATOR = '|';
        private string reportname;
        [DataMember]
        public string ReportName {
            get {
        
                return reportname;
            }
            set {
                // A null name is ignored and adds nothing to Size.
                if (value != null)
                {
                    Size += Encoding.Unicode.GetByteCount(value);
                    reportname = value;
                }
            }
        }
        private string content;
        [DataMember]
        public string Content
        {
            get { return content; }
            set
            {
                // Size is a running total: each assignment adds the byte count of the whole new
                // value. Appending "|cd" to "ab" adds 10, not 6.
                Size += Encoding.Unicode.GetByteCount(value);
                content = value;
            }
        }
        /// <summary>
        /// Starts at 1, so even an empty report counts one byte.
        /// </summary>
        private int size = 1;
        internal int Size
        {
            get { return size; }
            private set
            {
                size = value;
            }
        }

        public Report(String reportName, String content)
        {
            if(reportName!=null)
                ReportName=reportName;

            if (content != null)
            {
                Content = string.Copy(content);
            }
        }

        /// <summary>
        /// Appends buf after the | separator, which also adds to Size through the Content setter.
        /// </summary>
        internal void appendContent(String buf)
        {
            Content += SEPARATOR + buf;
        }
        
    }


}
