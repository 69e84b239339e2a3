using System.Collections.Generic;

namespace telneLia.Model
{
    /// <summary>
    /// Model for Generating the Error Message view
    /// </summary>
    public class ErrorMessageBtn
    {
        public string esbTitle;
        public string esbURL;
    }

    /// <summary>
    /// Model for Generating the Error Message view. Consists of set of Options
    /// </summary>
    public class ErrorMessage
    {
        public string errorCaption;
        public string errDescr;
        /// <summary>
        /// Each error button, with its title and URL, is keyed by a string.
        /// </summary>
        public Dictionary<string,ErrorMessageBtn> errMsgBtnsDict;
       
    }
}
