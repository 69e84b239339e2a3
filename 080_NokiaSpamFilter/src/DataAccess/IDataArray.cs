/*
 * Lets callers count, add, read and remove rows, each given as a string array, by position.
 */
namespace Nokia.SpamFilter.DataAccess
{
    public interface IDataArray
    {
        int GetItemsCount();
        void AddItem(string[] data);
        string[] GetItemByIndex(int index);
        void RemoveItemByIndex(int index);
    }
}
