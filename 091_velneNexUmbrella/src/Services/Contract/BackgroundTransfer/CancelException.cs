/*
 * Signals a canceled transfer; Message and ToString both return the same fixed text, without a
 * stack trace.
 */
using System;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
    public class CancelException : Exception
    {
        public override string Message
        {
            get { return "Transfer was canceled."; }
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
