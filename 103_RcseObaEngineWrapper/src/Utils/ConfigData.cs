namespace RcseObaEngineWrapper.Utils
{
    /// <summary>
    /// The engine's configuration values, set by name from the configuration file (RcseConfigReader); a value the
    /// file does not give keeps its default.
    /// </summary>
    internal class ConfigData
    {
        public string IMSI = string.Empty;
        public string Identity = string.Empty;
        public string MwDllFileVersion = string.Empty;
        public uint RCS_AUTO_ACCEPT_GROUP_CHAT;
        public uint RCS_FT_AUTO_ACCEPT;
        public uint RCS_FT_WARN_SIZE;
        public uint RCS_IM_WARN_SF;
        public uint RCS_MAX_SIZE_1_TO_1;
        public uint RCS_MAX_SIZE_1_TO_M;
        public uint RCS_MAX_SIZE_FILE_TR;
        public uint RCS_MAX_SIZE_IMAGE_SHARE;
        public uint SvcRestartSupported;
        public uint im_cap_always_on;
        public uint max_adhoc_group_size;
    }
}
