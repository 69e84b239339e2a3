namespace Drive.Entities
{
    /// <summary>
    /// A search the user made, kept one a line in the search history file.
    /// </summary>
    public class SearchHistoryItem
    {
        public SearchHistoryItem(string searchTerm)
        {
            SearchTerm = searchTerm;
        }

        public string SearchTerm { get; private set; }

        public override string ToString()
        {
            return SearchTerm;
        }
    }
}
