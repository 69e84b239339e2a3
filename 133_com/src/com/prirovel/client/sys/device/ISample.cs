/*
 * COM interface, bound by its GUID, that reads phone identifiers and the network level. String
 * results come back as BSTRs marshalled into .NET strings.
 */
using System.Runtime.InteropServices;

namespace com.prirovel.client.sys.device
{
    [ComImport]
    [Guid("72157ec9-f889-45ff-9a22-d00ade6fb16e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISample
    {
        uint Ping();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetIMSI();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMobileNumber();

        /// <summary>
        /// Identifier refers to the first byte of a buffer supplied by the caller, and Length is
        /// passed in and returned.
        /// </summary>
        int GetNAI([In] ref byte Identifier, [In, Out] ref uint Length);

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetNetworkLevel();
    }
}
