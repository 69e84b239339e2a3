namespace PhonebackupBackgroundAgent
{
    /// <summary>
    /// Values 206 to 210 arrive in server push messages. OnInvoke maps each of them to the matching
    /// client mode from 200 to 205 before syncing.
    /// </summary>
    public static class SyncMode
    {
        /* Client Two way sync. */
        public const int CLIENT_2WAY_SYNC = 200;

        /* Slow Sync. */
        public const int SLOW_SYNC = 201;

        /* Client One way sync. */
        public const int CLIENT_1WAY_SYNC = 202;

        /* Client Refresh sync. */
        public const int CLIENT_REFRESH_SYNC = 203;

        /* Server One way sync. */
        public const int SERVER_1WAY_SYNC = 204;

        /* Server Refresh sync. */
        public const int SERVER_REFRESH_SYNC = 205;

        /* Undefined */
        public static int UNDEFINED = 0;

        /* Informational */
        public static int INFORMATIONAL = 101;

        /* Sync Two Way By Server */
        public const int TWO_WAY_SYNC_BY_SERVER = 206;

        /* Client One Way By Server */
        public const int CLIENT_1WAY_SYNC_BY_SERVER = 207;

        /* Client Refresh By Server */
        public const int CLIENT_REFRESH_SYNC_BY_SERVER = 208;

        /* Server One Way By Server */
        public const int SERVER_1WAY_SYNC_BY_SERVER = 209;

        /* Server Refresh By Server */
        public const int SERVER_REFRESH_SYNC_BY_SERVER = 210;

    }
}
