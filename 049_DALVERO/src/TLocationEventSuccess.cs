/*
 * Serializable record of a successful locate for an asset. It holds the location data and a
 * recorded time that is stored as text and parsed lazily. Instances compare by their accuracy
 * radius, so a list of them can be sorted.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;


namespace DALVERO
{
    [DataContract]
    public class TLocationEventSuccess : IComparable
    {
        [DataMember]
        public long assetId { get; set; }
        [DataMember]
        public String assetName { get; set; }
        [IgnoreDataMember]
        private DateTime date = DateTime.MinValue;
        [DataMember]
        public String dateRecorded { get; set; }
        [IgnoreDataMember]
        public DateTime DateRecorded
        {get {
            // As in the other event types, DateTime.MinValue marks a value that has not been
            // parsed, and the setter resets it.
            if (this.date == DateTime.MinValue)
            {
                date = DateTime.ParseExact(this.dateRecorded,
                        "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
                return this.date;

            }
            else
                return this.date;
        }
            set { this.dateRecorded = value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz"); this.date = DateTime.MinValue; }
        }

        [DataMember]
        public TLocateData result { get; set; }

        public override String ToString()
        {
            return "[TLocationEventSuccess] assetId=" + assetId + ", assetName=" + assetName + ", dateRecorded="
                    + dateRecorded + ", result=" + result.ToString();
        }

        // for sorting the list of TLocationeventSuccess
        public int CompareTo(Object obj)
        {
        // Puts the larger majorRadius first: radii 50 and 20 give -1, so 50 sorts ahead of 20.
        // Anything that is not a TLocationEventSuccess, including null, also gets -1. Both results
        // and their accuracy objects must be set.
        TLocationEventSuccess tEvent =obj as TLocationEventSuccess;

        if (tEvent == null) {
            return -1;
        }

        if (this.result.accuracy.majorRadius > tEvent.result.accuracy.majorRadius) {
            return -1;
        } else if (this.result.accuracy.majorRadius < tEvent.result.accuracy.majorRadius) {
            return 1;
        } else {
            return 0;
        }
        }
    }
}
