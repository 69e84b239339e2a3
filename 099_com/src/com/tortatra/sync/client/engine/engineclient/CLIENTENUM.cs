/*
 * Groups integer codes into nested classes of constants: item type ids, sync progress states, item
 * and return statuses, result indexes, sync types, conflict outcomes and protocol response codes.
 * Only DatabaseTypeId has logic, converting between its event ids and upper-case names in both
 * directions. Every member is static or const, so no member needs an instance; callers refer to
 * the nested classes directly.
 */
using System;

using SyncEngineWrapper;

namespace com.tortatra.sync.client.engine.engineclient
{
    /*
     * This class is implemented in the Java Sync Engine and cannot be implemented here.
     * This interface is used in order to keep the Database Wrapper logic as close as the
     * Java Database Wrapper to ease the migration.
     */
    public sealed class CLIENTENUM
    {
        public CLIENTENUM()
        {
        }

        /**
         * Type Ids to be used in Database Wrapper V1.X
         */
        public class DatabaseTypeId
        {
            /// <summary>
            /// Ids 0 to 6 form one range: the first four are event kinds, then file, contact and
            /// task each have a single undefined id.
            /// </summary>
            public const int EVENT_UNDEFINED = 0;
            public const int EVENT_MEETING = 1;
            public const int EVENT_BIRTHDAY = 2;
            public const int EVENT_MEMO = 3;
            public const int FILE_UNDEFINED = 4;
            public const int CONTACT_UNDEFINED = 5;
            public const int TASK_UNDEFINED = 6;

            /// <summary>
            /// Only the three named event ids have names: 1, 2 and 3 map to "APPOINTMENT",
            /// "ANNIVERSARY" and "MEMO". Any other value, including 0 and the file, contact and
            /// task ids, gives null, so callers must check for null.
            /// </summary>
            public static String toString(int a_DatabaseTypeId)
            {
                int myDatabaseTypeId = a_DatabaseTypeId;
                switch (myDatabaseTypeId)
                {
                    case EVENT_MEETING: return "APPOINTMENT";
                    case EVENT_BIRTHDAY: return "ANNIVERSARY";
                    case EVENT_MEMO: return "MEMO";
                    default: return null;
                }
            }

            /// <summary>
            /// Inverse of toString, matched without regard to case, e.g. "memo" or "Memo" gives 3.
            /// Null, an empty string or any other name gives EVENT_UNDEFINED. So toString(2)
            /// followed by parseInt returns 2, but file, contact and task ids cannot be recovered
            /// from a name.
            /// </summary>
            public static int parseInt(String a_DatabaseTypeName)
            {
                if (a_DatabaseTypeName != null)
                {
                    // Both sides are upper-cased before Equals, which is what makes the match
                    // case-insensitive.
                    if (a_DatabaseTypeName.ToUpper().Equals("APPOINTMENT".ToUpper()))
                    {
                        return EVENT_MEETING;
                    }
                    else if (a_DatabaseTypeName.ToUpper().Equals("ANNIVERSARY".ToUpper()))
                    {
                        return EVENT_BIRTHDAY;
                    }
                    else if (a_DatabaseTypeName.ToUpper().Equals("MEMO".ToUpper()))
                    {
                        return EVENT_MEMO;
                    }
                }
                return EVENT_UNDEFINED;
            }
        }


        /**
         * Synchronization process status to be used in Database Wrapper V1.X
         */
        public class SyncState
        {
            /// <summary>
            /// Stages are numbered 0 to 24 without gaps, with CONNECTOR_CUSTOM set apart at 100,
            /// clear of the sequential block.
            /// </summary>
            public const int INITIALIZING = 0;
            public const int CONNECTING = 1;
            public const int AUTHENTICATING = 2;
            public const int SENDING_INFOS = 3;
            public const int SENDING_ITEMS = 4;
            public const int RECEIVING_ITEMS = 5;
            public const int SUSPENDING = 6;
            public const int SUSPENDED = 7;
            public const int END = 8;
            public const int SLOW_SYNC = 9;
            public const int PIM_MODIFICATION = 10;
            public const int NUMBER_OF_CHANGES = 11;
            public const int SENDING_NUMBER_OF_CHANGES = 12;
            public const int RECEIVING_NUMBER_OF_CHANGES = 13;
            public const int FINALIZING = 14;
            public const int NEW_ITEM_FOR_SENDING = 15;
            public const int START_SYNC = 16;
            public const int END_SYNC = 17;
            public const int INIT_STAGE_COUNT = 18;
            public const int INIT_NEXT_STAGE = 19;
            public const int INIT_NEXT_VALUE = 20;
            public const int AUTHENTICATED = 21;
            public const int NEW_VERSION_AVAILABLE = 22;
            public const int RENEW_TOKEN = 23;
            public const int TOTAL_NUMBER_OF_ITEMS = 24;
            public const int CONNECTOR_CUSTOM = 100;
        }

        /**
          * Item synchronization status to be used in Database Wrapper V1.X
          */
        public class ItemStatus
        {
            /// <summary>
            /// Per-item outcome codes: 0 for success, 1 for a failed command, 2 for SENDING.
            /// </summary>
            public const int OK = 0;
            public const int COMMAND_FAILED = 1;
            public const int SENDING = 2;
        }

        /**
         * Errors to be used in Database Wrapper V1.X
         */
        public class RetCode
        {
            /// <summary>
            /// OK is 0, while every error is BASE plus an offset, e.g. INTERNAL = 8192 + 2 = 8194
            /// and STOPPED_NO_CHANGE = 8192 + 47 = 8239. The errors therefore sit between 8194 and
            /// 8239 and never overlap OK.
            /// </summary>
            public const int OK = 0;
            public const int BASE = 8192;
            public const int INTERNAL = BASE + 2;
            public const int NOT_ENOUGH_MEMORY = BASE + 3;
            public const int COMMUNICATION = BASE + 4;
            public const int STOPPED = BASE + 5;
            public const int INFORMATION_MISSING = BASE + 6;
            public const int BAD_REQUEST = BASE + 7;
            public const int COMMAND_FAILED = BASE + 8;
            public const int DATABASE_NOT_FOUND = BASE + 9;
            public const int LOGIN_MISSING = BASE + 10;
            public const int PWD_MISSING = BASE + 11;
            public const int URL_MISSING = BASE + 12;
            public const int BAD_URL = BASE + 13;
            public const int FORBIDDEN = BASE + 14;
            public const int NO_REVISION_DATE = BASE + 15;
            public const int USER_DEACTIVATED = BASE + 16;
            public const int BAD_AUTHENTICATION = BASE + 17;
            public const int UNKNOWN_DEVICE = BASE + 18;
            public const int NO_RESPONSE = BASE + 19;
            public const int DATABASE_CLIENT_FULL = BASE + 20;
            public const int SERVER = BASE + 21;
            public const int NO_ITEM = BASE + 22;
            public const int NEW_CRITICAL_VERSION = BASE + 23;
            public const int NETWORK_ROAMING = BASE + 24;
            public const int NETWORK_WIFI = BASE + 25;
            public const int NETWORK_UNAVAILABLE = BASE + 26;
            public const int SYNC_ALREADY_STARTED = BASE + 27;
            public const int ROAMING_NOT_ALLOWED = BASE + 28;
            public const int SIM_SWAP_FORBIDDEN = BASE + 29;
            public const int SKIPPED_FILES = BASE + 30;
            public const int NOT_ALLOWED = BASE + 31;
            public const int DATABASE_SERVER_FULL = BASE + 32;
            public const int PARTIAL_SYNC = BASE + 33;
            public const int SERVICE_UNAVAILABLE = BASE + 34;
            public const int LOW_BATTERY = BASE + 35;
            public const int NOT_INITIALIZED = BASE + 36;
            public const int TOKEN_EXPIRED = BASE + 37;
            public const int WIFI_AUTH_REQUESTED = BASE + 38;
            public const int GATEWAY_TIMEOUT = BASE + 39;
            public const int COOKIE_EXPIRED = BASE + 40;
            public const int HTTP_COMMUNICATION = BASE + 41;
            public const int SSL_PEER_UNVERIFIED = BASE + 42;
            public const int PRECONDITION_FAILED = BASE + 43;
            public const int CALENDAR_NOT_SELECTED = BASE + 44;
            public const int CALENDAR_NOT_AVAILABLE = BASE + 45;
            public const int SYNC_DAILY_NB_REACHED = BASE + 46;
            public const int STOPPED_NO_CHANGE = BASE + 47;
        }

        /**
          * Synchronization results types to be used in Database Wrapper V1.X
          */
        public class ResultType
        {
            /// <summary>
            /// Indexes 0 to 5 cover add, delete and update on each side. RESULT_TYPE_COUNT is 6, so
            /// an array sized by it holds exactly those six, and TYPE_UNKNOWN, also 6, falls one
            /// past the end.
            /// </summary>
            public const int ADD_ON_SERVER = 0;
            public const int ADD_ON_CLIENT = 1;
            public const int DELETE_ON_SERVER = 2;
            public const int DELETE_ON_CLIENT = 3;
            public const int UPDATE_ON_SERVER = 4;
            public const int UPDATE_ON_CLIENT = 5;
            public const int TYPE_UNKNOWN = 6;
            public const int RESULT_TYPE_COUNT = 6;
        }

        public class Results
        {
            /// <summary>
            /// Two independent index groups: 0 to 3 for server and client ok and total counts, with
            /// HOST_TYPE_COUNT 4, and 0 to 2 for added, deleted and updated, with CMD_TYPE_COUNT 3.
            /// Their values overlap, so a value only has meaning together with the group it came
            /// from.
            /// </summary>
            public const int SERVER_OK = 0;
            public const int SERVER_TOTAL = 1;
            public const int CLIENT_OK = 2;
            public const int CLIENT_TOTAL = 3;
            public const int HOST_TYPE_COUNT = 4;
            public const int ADDED = 0;
            public const int DELETED = 1;
            public const int UPDATED = 2;
            public const int CMD_TYPE_COUNT = 3;
        }

        public class SyncTypes
        {
            public const int BACKUP = 0;
            public const int RESTORE = 1;
            public const int SYNC = 2;
        }

        public class ConflictStatus
        {
#pragma warning disable 0109
            public const int NONE = 0;
            public const int CLIENT_WINS = 1;
            public const int SERVER_WINS = 2;
            public const int MERGE = 3;
            public const int MERGE_AND_MODIFY_CLIENT = 4;
            public const int MERGE_AND_MODIFY_SERVER = 5;
            public const int DUPLICATE = 6;
            public const int IDENTICAL = 7;
#pragma warning restore 0109
        }

        public class SyncRetCode
        {
            // success
            // possible part of a multimessages response
            public const int SML_RESP_IN_PROGRESS = 101;
            /// <summary>
            /// Codes follow three-digit classes: 1xx in progress, 2xx success including resolved
            /// conflicts, 4xx failure and 5xx further failures.
            /// </summary>
            public const int SML_RESP_OK = 200;

            public const int SML_RESP_ADDED = 201;
            public const int SML_RESP_PARTIAL_CONTENT = 206;
            public const int SML_RESP_ITEM_DELETED = 211;
            public const int SML_RESP_AUTH_OK = 212;
            public const int SML_RESP_ITEM_BUFFERED = 213;
            public const int SML_RESP_OPERATION_CANCELLED = 214;
            public const int SML_RESP_NOT_EXECUTED = 215;
            public const int SML_RESP_RENEW_TOKEN = 217;
            /// <summary>
            /// Conflict codes 207 to 209 fall in the 2xx success class, even though 207 is listed
            /// after 217.
            /// </summary>
            public const int SML_RESP_CONFLICT_MERGE = 207;
            // succes (conflit)
            public const int SML_RESP_CONFLICT_CLIENT_WINS = 208;

            public const int SML_RESP_CONFLICT_DUP = 209;

            // failure

            public const int SML_RESP_NOT_AUTHORIZED = 401;
            public const int SML_RESP_PAYMENTNEEDED = 402;
            public const int SML_RESP_FORBIDDEN = 403;
            public const int SML_RESP_NOT_FOUND = 404;
            public const int SML_RESP_NOT_ALLOWED = 405;
            public const int SML_RESP_NOT_SUPPORTED = 406;
            // WIFI authtentication need to be performed
            public const int SML_RESP_AUTHENTICATION_REQUIRED = 407;
            // communication problem
            public const int SML_RESP_CONFLICT = 409;

            public const int SML_RESP_INCOMPLETE = 412;
            public const int SML_RESP_UNSUPPORTED_MEDIA = 415;
            public const int SML_RESP_REQUEST_SIZE_TOO_BIG = 416;
            public const int SML_RESP_RETRY_LATER = 417;
            public const int SML_RESP_ALREADY_EXISTS = 418;
            public const int SML_RESP_CONFLICT_SERVER_WINS = 419;

            public const int SML_RESP_DEVICE_FULL = 420;

            public const int SML_RESP_SOFT_DELETE = 423;
            public const int SML_RESP_SIZE_MISMATCH = 424;
            public const int SML_RESP_PERMISSION_DENIED = 425;
            public const int SML_RESP_COMMAND_FAILED = 500;
            public const int SML_RESP_LICENCE_EXPIRED = 500;

            public const int SML_RESP_MAX_USER = 500;
            public const int SML_RESP_REFRESH_REQUIRED = 508;
            public const int SML_RESP_SERVER_FAILURE = 511;
            public const int SML_PROCESSING_ERROR = 506;
            /// <summary>
            /// 601 lies outside the 1xx to 5xx classes, so a test on the hundreds digit for 4 or 5
            /// does not match it.
            /// </summary>
            public const int SML_RESP_VOX_ROAMING_ERROR = 601;
        }
    }
}
