namespace Drive.Services
{
    public class SearchResult<T>
    {
    }
}
