namespace EvvoLor.DataModel
{
    /// <summary>The user's favourites record at the service: when the device last synced them.</summary>
    [MelsanorDataModel("favoritesUser")]
    public class FavoritesUser : MelsanorObject
    {
        public long lastSyncTime { get; set; }
    }
}
