namespace Drive.Entities
{
    public class FavoriteSyncronizedResponse
    {
    }
}
