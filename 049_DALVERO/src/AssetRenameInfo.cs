/*
 * Serializable rename record for an asset. The timestamp travels as a formatted string and is read
 * as a DateTime that is parsed on demand and then cached.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace DALVERO
{
    [DataContract]
    public class AssetRenameInfo
    {
        [DataMember]
        public Boolean shown;

        [DataMember]
        public long AssetId;

        [DataMember]
        public String mdn;

    [IgnoreDataMember]
    private DateTime date = DateTime.MinValue;
    [DataMember]
    public String dateRecorded { get; set; }
    [IgnoreDataMember]
    public DateTime DateRecorded
    {
        get
        {
            // DateTime.MinValue means "not parsed yet"; the first read parses dateRecorded with
            // the invariant culture and keeps the result.
            if (this.date == DateTime.MinValue)
            {
                date = DateTime.ParseExact(this.dateRecorded,
                        "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
                return this.date;

            }
            else
                return this.date;
        }
        // Writing stores the formatted text and clears the cache, so the next read parses the new
        // string.
        set { this.dateRecorded = value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz"); this.date = DateTime.MinValue; }
    }
    }
}
