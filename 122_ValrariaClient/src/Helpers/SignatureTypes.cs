namespace Valraria.Client.Helpers
{
    /// <summary>
    /// Signature Types.
    /// </summary>
    public enum SignatureTypes
    {
        /// <summary>
        /// Uses the keyed-Hashing for Message Authentication code- Secure Hash Algorithm 1.
        /// </summary>
        HMACSHA1,
        /// <summary>
        /// Uses the Plain Text Signature Method.
        /// </summary>
        PLAINTEXT
    }
}
