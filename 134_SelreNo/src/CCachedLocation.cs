/*
 * Keeps the newest position reading and makes it readable only after its display-name step reports
 * back. saveLastDetected wraps a reading that is no older than the held one, makes it the pending
 * entry and registers onNameConvertedDelegate on it. That callback moves the pending entry to the
 * completed slot, which getLastDetected returns.
 */
using System.Device.Location;

namespace SelreNo
{
    public class CCachedLocation
    {
        private CDetectedLocation m_locFull = null;
        private CDetectedLocation m_locPartial = null;
        private CDetectedLocation m_locRaw = null;
        public CCachedLocation()
        {
        }
        ~CCachedLocation()
        {
        }
        public void saveLastDetected(GeoPosition<GeoCoordinate> loc, bool bGPS )
        {
            CDetectedLocation theLocation = null;

            if ((m_locRaw == null))
            {
                theLocation = new CDetectedLocation();
            }
            else
            {
                // Equal timestamps count as newer; older readings are dropped.
                if (loc.Timestamp.Ticks >= m_locRaw.Timestamp.Ticks)
                {
                    theLocation = new CDetectedLocation();
                }
            }

            if (null != theLocation)
            {
                theLocation.setLocation(loc, bGPS);
                // The pending entry being replaced gets cleanUp first.
                if (null != m_locPartial)
                {
                    m_locPartial.cleanUp();
                }
                lock (this)
                {
                    m_locRaw = theLocation;
                }
                m_locPartial = m_locRaw;
                m_locPartial.setDelegate(this.onNameConvertedDelegate);
                m_locPartial.aquireDisplayNameFromBing();
            }
        }

        private void onNameConvertedDelegate()
        {
            if ((null != m_locPartial))
            {
                lock (this)
                {
                    // This promotes whatever entry is pending when the callback runs.
                    m_locFull = m_locPartial;
                    m_locPartial = null;
                }
            }
        }

        public CDetectedLocation getLastDetected()
        {
            // This stays null until a first callback has run.
            return m_locFull;
        }
        public void cleanUp()
        {
        }
    }
}
