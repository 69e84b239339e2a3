using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace DALVERO
{
    /// <summary>
    /// Only members marked DataMember are serialized, and the timestamp travels as the observedTime
    /// string. date caches the parsed value.
    /// </summary>
    [DataContract]
    public class TLocateError 
    {

        /**
       * Reported timestamp for the source of this location fix. May represent current fix or cached fix.
       *
       * Required.
       */
    [IgnoreDataMember]
    private DateTime date = DateTime.MinValue;
    [DataMember]
    public String observedTime;
    [IgnoreDataMember]
    public DateTime ObservedTime
    {
            // Parses observedTime on the first read and caches the result. The string must have
            // three-digit milliseconds and a colon offset, or ParseExact throws.
            get
            {
                if (this.date == DateTime.MinValue)
                {
                    date = DateTime.ParseExact(this.observedTime,
                            "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
                    return this.date;

                }
                else
                    return this.date;
            }
            set { this.observedTime = value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz"); this.date = DateTime.MinValue; }
    }

    /**
     * Error code specific to the location service.
     */
    [DataMember]
    public String locationErrorCode;
    /**
     * Integer representation of the known cause for the error.
     *
     * The range for major codes are LOCATE_CODE_MAJOR_*.  * Required.
     */
    [DataMember]
    public int majorCode { get; set; }

    /// <summary>
    /// The minor code refines majorCode, and both are sent as plain integers.
    /// </summary>
    [DataMember]
    public int minorCode { get; set; }

    public override string ToString()
    {
        return "[TLocateError] observedTime=" + observedTime + ", locationErrorCode=" + locationErrorCode
                + ", majorCode=" + majorCode + ", minorCode=" + minorCode;
    }

    }
}
