/*
 * Holds one call's number, its temporary contact's id and a timer for deleting that contact later.
 */
using System.Threading;

namespace Nokia.SpamFilter.Agent
{
    internal class TempContactInfo
    {
        public int CallId { get; set; }

        public string PhoneNumber { get; set; }

        public string TempContactId { get; set; }

        public Timer DelayDeleteContactTimer { get; set; }
    }
}
