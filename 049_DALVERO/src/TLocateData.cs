using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace DALVERO
{
    /// <summary>
    /// Only members marked DataMember are serialized, and the timestamp travels as the observedTime
    /// string. date is a parse cache that starts at DateTime.MinValue.
    /// </summary>
    [DataContract]
    public class TLocateData  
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
    /// <summary>
    /// The first read parses observedTime, which needs three-digit milliseconds and an offset
    /// written with a colon, and caches the result. A null or differently formatted string throws
    /// on that read.
    /// </summary>
    [IgnoreDataMember]
    public DateTime ObservedTime { get { 
        if (this.date == DateTime.MinValue)
        {
            date = DateTime.ParseExact(this.observedTime,
                    "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
            return this.date;

        }else
        return this.date;
    }
     // The setter writes the string, in the same format the getter parses, and clears the cache.
     set { this.observedTime = value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz"); this.date = DateTime.MinValue; }
        }
      /**
       * Coordinates of the device when the request for location was fulfilled.
       *
       * Required.
       */
      [DataMember]
      public TLongLat longLat { get; set; }

      /**
       * Probablistic range of device original location in coordinate space.
       *
       * Required.
       */
      [DataMember]
      public TAccuracy accuracy { get; set; }

      /**
       * Device location translated into a street address.
       *
       * Optional.
       */
      [DataMember]
      public TAddress reverseGeocodedAddress { get; set; }

      public override String ToString() {
        return "[TLocateData] observedTime=" + observedTime + ", longLat=" + longLat + ", accuracy=" + accuracy + ", reverseGeocodedAddress=" + reverseGeocodedAddress;
      }
    }
}
