namespace Ixnotia.Locker.Models.Sharing
{
    /// <summary> 
    /// For sharing.
    /// </summary>
    public enum RecipientType
    {
        /// <summary>
        /// None means no recipient has been chosen.
        /// </summary>
        None,
        Email,
        Facebook,
        Twitter
    }
}
