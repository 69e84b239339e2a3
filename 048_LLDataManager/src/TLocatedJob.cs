/*
 * Defines the per-asset locate entry and the pairing of a delay timer with its pending job. Only
 * assetId, phoneNumber and locateJob are serialized, and the three job subtypes are declared as
 * known types so a polymorphic locateJob can be read back. CompareTo ranks entries by the accuracy
 * radius of their success result.
 */
using System;
using System.Runtime.Serialization;
using DALVERO;
using System.Windows.Threading;

namespace LLDataManager
{
    [DataContract]
    [KnownType(typeof(TLocateJobSuccess))]
    [KnownType(typeof(TLocateJobFailure))]
    [KnownType(typeof(TLocateJobPending))]
    public class TLocatedJob : IComparable
    {
        [DataMember]
        public Int64 assetId;
        [DataMember]
        public string phoneNumber;
        [DataMember]
        public TLocateJob locateJob;
        [IgnoreDataMemberAttribute]
        public TLocateJobSuccess previousSuccessLocateJob;
        [IgnoreDataMemberAttribute]
        public int tapCount;
        [IgnoreDataMemberAttribute]
        public bool IsTimeOutExceptionThrown;

        /// <summary>
        /// Uses the current success, or else the previous one. A larger majorRadius sorts first; an
        /// entry with no success sorts after one that has one, and two such entries compare equal.
        /// Example: radii 50 and 20 give -1, so the 50 entry comes first.
        /// </summary>
        public int CompareTo(object obj)
        {
            TLocateJobSuccess job1 = locateJob as DALVERO.TLocateJobSuccess;
            if (job1 == null)
            {
                job1 = this.previousSuccessLocateJob;
            }

            TLocatedJob tlocatedJob = obj as TLocatedJob;
            TLocateJobSuccess job2 = null;
            if (tlocatedJob != null)
            {
                job2 = tlocatedJob.locateJob as DALVERO.TLocateJobSuccess;

                if (job2 == null)
                {
                    job2 = tlocatedJob.previousSuccessLocateJob;
                }
            }

            if (job1 == null)
            {
                return job2 == null ? 0 : 1;
            }

            if (job2 == null)
            {
                return -1;
            }

            if (job1.result.accuracy.majorRadius > job2.result.accuracy.majorRadius)
            {
                return -1;
            }
            else if (job1.result.accuracy.majorRadius < job2.result.accuracy.majorRadius)
            {
                return 1;
            }
            return 0;
        }        
    }

    /// <summary>
    /// Pairs an asset's poll timer with the latest pending job that its Tick handler polls.
    /// </summary>
    public class TimerDelay
    {
        public DispatcherTimer timer;
        public TLocateJobPending pendingJob;        
    }
}
