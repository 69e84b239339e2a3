namespace Drive.Entities
{
    /// <summary>
    /// How a sync of the favourites with the user's account ended.
    /// </summary>
    public class FavoriteSyncronizedResponse
    {
        public bool Succeeded { get; set; }
        public bool Cancelled { get; set; }
        public string ErrorMessage { get; set; }
    }
}
