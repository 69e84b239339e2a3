/*
 * Public enums for operation scope, response status and service environment.
 */
using System;

namespace EvvoLor
{
    [Flags]
    public enum OperationScope
    {
        LocalScope = 0x01,
        RemoteScope = 0x02,
        /// <summary>
        /// AutomaticScope is LocalScope | RemoteScope (0x01 | 0x02 = 0x03), so a HasFlag test for
        /// either bit is true for it.
        /// </summary>
        AutomaticScope = 0x03
    }

    public enum MelsanorResponseStatus
    {
        None,
        Completed,
        Error,
        TimedOut,
        Aborted,
        // The names the maps app (075) reads: the same statuses, and the account's refusals.
        Ok = Completed,
        Timeout = TimedOut,
        UserNotActivated,
        UserNotFound,
        UserTokenInvalid
    }

    public enum MelsanorEnvironment {
        [Obsolete("InternalTestingEnvironment has been deprecated. Please use ExternalTestingEnvironment.")]
        InternalTestingEnvironment = 0,
        /// <summary>
        /// The values are explicit, so reordering these members keeps their numbers.
        /// </summary>
        ExternalTestingEnvironment = 1,
        ExternalStagingEnvironment = 2,
        ExternalProductionEnvironment = 3,
        QAEnvironment = 4
    }
}
