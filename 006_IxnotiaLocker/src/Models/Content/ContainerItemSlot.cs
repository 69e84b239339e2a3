namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// An item to put in a container, and where; without an index the server places it.
    /// </summary>
    public class ContainerItemSlot
    {
        public long Id { get; set; }

        public int? Index { get; set; }
    }
}
