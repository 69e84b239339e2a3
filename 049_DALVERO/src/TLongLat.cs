/*
 * Coordinate pair that carries the DTO type tag, with a copy constructor that accepts null.
 */
using System;

namespace DALVERO
{
    public class TLongLat : DTO
    {

        private TLongLat tLongLat;

        public TLongLat()
        {
            
        }

        /// <summary>
        /// A null source leaves both values at zero; the source reference itself is kept in the
        /// private field.
        /// </summary>
        public TLongLat(TLongLat tLongLat) {
            this.tLongLat = tLongLat;
            if (tLongLat != null)
            {
                longitude = tLongLat.longitude;
                latitude = tLongLat.latitude;
            }
        }
        // in degrees
        public long longitude { get; set; }

      // in degrees
      public long latitude { get; set; }

      public override String ToString() {
        return "(" + longitude + ", " + latitude + ")";
      }
    }
}
