namespace com.tortatra.http
{
    /// <summary>
    /// The authentication schemes of a transport, as ITransportParams_Fields numbers them.
    /// </summary>
    public static class E_AUTHENTICATION_MODE
    {
        public const int NONE = ITransportParams_Fields.AUTHENTICATION_NONE;
        public const int BASIC = ITransportParams_Fields.AUTHENTICATION_BASIC;
        public const int DIGEST = ITransportParams_Fields.AUTHENTICATION_DIGEST;
    }
}
