namespace com.tortatra.tools
{
    /// <summary>
    /// Stream helpers of the HTTP transport.
    /// </summary>
    public static class IoUtils
    {
        public static void copy(System.IO.Stream a_Input, System.IO.Stream a_Output)
        {
            a_Input.CopyTo(a_Output);
        }
    }
}
