namespace DALVERO
{
    /**
     * Represents the results of a call to geocode using the "find address" method. Indicates both the
     * found address as well as the geocoded coordinates.
     */
    public class GeocodeResult
    {
        /// <summary>
        /// A found address together with its coordinates.
        /// </summary>
        public TAddress address { get; set; }

        public TLongLat coord { get; set; }
    }
}
