/*
 * Abstract base for location events: a result, the asset id and name, and the record time.
 */
using System;

namespace DALVERO
{
    public abstract class TLocationEvent
    {
        public TLocateResult result;

        public long assetId;

         public String assetName;

         public DateTime dateRecorded;

    }
}
