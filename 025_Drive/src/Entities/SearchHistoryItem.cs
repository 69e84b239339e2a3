namespace Drive.Entities
{
    public class SearchHistoryItem
    {
    }
}
