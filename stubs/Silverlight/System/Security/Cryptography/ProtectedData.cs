// Stands in for the phone's System.Security.Cryptography.ProtectedData (its data protection, keyed to the
// phone and the app, which can't be had here): the bytes are kept as they are, so what the stand-in
// protects it also unprotects.
namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            if (userData == null) throw new ArgumentNullException("userData");
            return (byte[])userData.Clone();
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData == null) throw new ArgumentNullException("encryptedData");
            return (byte[])encryptedData.Clone();
        }
    }
}
