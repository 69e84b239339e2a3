// Stands in for the phone's native SQLiteComponent: a row of the objects table.
namespace SQLiteComponent
{
    public sealed class SQLiteDataObject : IMelsanorDataObject
    {
        public int localId { get; set; }
        public string id { get; set; }
        public string clientId { get; set; }
        public string typeName { get; set; }
        public string creatorId { get; set; }
        public bool deleted { get; set; }
        public bool locallyModified { get; set; }
        public long lastModified { get; set; }
        public string data { get; set; }
        public string localCollectionId { get; set; }
        public string localCollectionIdAdded { get; set; }
        public string localCollectionIdRemoved { get; set; }
    }
}
