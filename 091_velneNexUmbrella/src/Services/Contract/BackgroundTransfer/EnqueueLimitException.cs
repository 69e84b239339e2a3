/*
 * Reports that an item could not be enqueued because a limit was reached. The message embeds the
 * limit in invariant culture, so a limit of 5 gives "Limit of 5 was reached", and ToString returns
 * only that message.
 */
using System;
using System.Globalization;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
    public class EnqueueLimitException : Exception
    {
        private readonly int _limit;

        public EnqueueLimitException(int limit)
        {
            _limit = limit;
        }

        public override string Message
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "Cannot enqueue item. Limit of {0} was reached.", _limit);
            }
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
