/*
 * Abstract base holding only the time a result was observed.
 */
using System;

namespace DALVERO
{
    public abstract class TLocateResult
    {
        public DateTime observedTime;
    }
}
