using System;

namespace Ixnotia.Locker
{
    /// <summary>
    /// A simple interface that should be available
    /// to all classes. 
    /// </summary>
    public interface ISimpleDiagnostics
    {
        /// <summary>
        /// Logs memory only for common types.
        /// Pass "this" and calling methodname into the method.
        /// </summary>
        /// <param name="self">this</param>
        /// <param name="methodName">nameof(MyMethodName)</param>
        void LogMemory(object self = null, string methodName = "");

        /// <summary>
        /// Writes a message.
        /// 
        /// The following are allowed:
        /// string finalMessage = String.Format("{0}.{1}. message", this, new StackTrace().GetFrame(0).GetMethod().Name);
        /// string finalMessage = string.Format("{0}.{1} ObjectId={2}.", typeof(ISynchronousExample).Name, String.Format("{0:X}", GetHashCode()), ObjectId);        
        /// Part 0 = typeof(MyObject).Name
        /// Part 1 = memory address (only use with non-static methods)
        /// Part 2 = Message          
        /// </summary>
        /// <param name="self">this</param>
        /// <param name="methodName">nameof(MyMethodName)</param>
        /// <param name="message">Format: "ObjectId:{0}; someOtherValue:{1}</param>
        void Trace(object self = null, string methodName = "", string message = "");

        /// <summary>
        /// Writes a trace message.
        /// </summary>
        /// <param name="formatProvider">e.g. "ObjectId:{0}; someOtherValue:{1}"</param>
        /// <param name="self">this</param>
        /// <param name="methodName">nameof(MyMethodName)</param>
        /// <param name="args">Pass parameters in key/value.</param>
        void Trace(object self = null, string methodName = "", string formatProvider = "", params object[] args);
    }
}
