// Stands in for the phone's native SQLiteComponent: one stored object row of the sync client's store.
namespace SQLiteComponent
{
    public interface IMelsanorDataObject
    {
        int localId { get; set; }
        string id { get; set; }
        string clientId { get; set; }
        string typeName { get; set; }
        string creatorId { get; set; }
        bool deleted { get; set; }
        bool locallyModified { get; set; }
        long lastModified { get; set; }
        string data { get; set; }
        string localCollectionId { get; set; }
        string localCollectionIdAdded { get; set; }
        string localCollectionIdRemoved { get; set; }
    }
}
