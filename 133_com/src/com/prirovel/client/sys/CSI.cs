namespace com.prirovel.client.sys
{
    /// <summary>
    /// File modes and seek origins of the file sockets, as the network fields define them.
    /// </summary>
    public static class CSI
    {
        public const int READ = Net_Fields.FMODE_READ;
        public const int WRITE = Net_Fields.FMODE_WRITE;
        public const int RW = Net_Fields.FMODE_READ | Net_Fields.FMODE_WRITE;
        public const int APPEND = Net_Fields.FMODE_APPEND;
        public const int SEEK_SET = Net_Fields.SEEK_START;
        public const int SEEK_CUR = Net_Fields.SEEK_CURRENT;
        public const int SEEK_END = Net_Fields.SEEK_END;
    }
}
