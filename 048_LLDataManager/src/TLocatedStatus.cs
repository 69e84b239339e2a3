/*
 * Numeric codes for the stages and outcomes of a locate job.
 */
using DALVERO;

namespace LLDataManager
{
    public enum TLocatedStatus
    {
        START_LOCATING = 2182,
        BEING_LOCATED = 2183,
        HAS_LOCATED = 2184,
        HAS_FAILD = 2185,
        NOT_FOUND = 2186,
        /// <summary>
        /// Aliases reuse base values, so SUCCESS, Success and HAS_LOCATED are equal, and ToString
        /// on 2184 may return any of them.
        /// </summary>
        SUCCESS = HAS_LOCATED, Success = HAS_LOCATED,
        FAILURE = HAS_FAILD, Failed = HAS_FAILD,
        PENDING = BEING_LOCATED, Pending = BEING_LOCATED,
        LOCATING = START_LOCATING, InProgress = START_LOCATING,
        RELOCATED = 2187, Received = 2188,
    }
}
