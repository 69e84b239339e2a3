/*
 * Collects rows of four strings, namely index, sid, nid and bid, into a list; each record is
 * read-only once built, and the model appends new records through AddRecord.
 */
using System.Collections.Generic;

namespace LorsaRex.ViewModels
{
    class LTEAvailableRecord
    {
        private string gIndex;
        private string gSid;
        private string gNid;
        private string gBid;

        public LTEAvailableRecord(string index, string sid, string nid, string bid)
        {
            gIndex = index;
            gSid = sid;
            gNid = nid;
            gBid = bid;
        }

        public string Index
        {
            get
            {
                return gIndex;
            }
        }

        public string Sid
        {
            get
            {
                return gSid;
            }
        }

        public string Nid
        {
            get
            {
                return gNid;
            }
        }

        public string Bid
        {
            get
            {
                return gBid;
            }
        }
    }

    class LTEAvailableModel
    {
        private List<LTEAvailableRecord> gRecords;

        /// <summary>
        /// Returns the live list rather than a copy, so records added later appear through the same
        /// reference.
        /// </summary>
        public List<LTEAvailableRecord> LTERecords
        {
            get
            {
                return gRecords;
            }
        }

        public LTEAvailableModel()
        {
            gRecords = new List<LTEAvailableRecord>();
        }

        /// <summary>
        /// Appends in call order with no duplicate or null checks, so the list keeps repeats in the
        /// order given.
        /// </summary>
        public void AddRecord(string index, string sid, string nid, string bid)
        {
            gRecords.Add(new LTEAvailableRecord(index, sid, nid, bid));
        }
    }
}
