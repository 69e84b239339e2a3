namespace Ixnotia.Locker.Models.Sharing
{
    /// <summary> 
    /// Common to Twitter, Facebook, not necessarily or contract-wise required for instagram.
    /// </summary>
    public interface ISocialAccountInfo
    {
        /// <summary>
        /// Identifiers of the linked social network application and of the user on it.
        /// </summary>
        string ApplicationIdSNS { get; set; }
        string UserId { get; set; }
    }
}
