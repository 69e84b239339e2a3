namespace EvvoLor.DataModel
{
    /// <summary>A named collection of objects; members keep the ids of the collections they are in.</summary>
    [MelsanorDataModel("collection", Sync = true)]
    public class Collection : MelsanorObject
    {
        public string name { get; set; }

        /// <summary>When the collection was last changed, as the service's timestamp (milliseconds since 1970).</summary>
        public long updatedTime { get; set; }

        /// <summary>The id members record: the service's id, else the local one.</summary>
        public string formatId()
        {
            return id ?? "local-" + localId;
        }
    }
}
