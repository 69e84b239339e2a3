namespace Ixnotia.Locker.Api.Sharing
{
	/// <summary>
	/// ContentId is nullable; callers must handle items without an id.
	/// </summary>
	public interface IShareableItem
	{
        ContentItemType ShareableItemType { get; }
        
        /// <summary>
        /// Everything is a content item, being a folder, album, or individually shared file(s)
        /// </summary>
		long? ContentId { get; }
	}
}
