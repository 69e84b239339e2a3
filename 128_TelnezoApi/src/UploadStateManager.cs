using System.Collections.Generic;
using System.Threading.Tasks;
using Telnezo.Api.Cache;
using Telnezo.Api.Model;

namespace Telnezo.Api
{
    /// <summary>
    /// The uploads under way, by file name, kept in isolated storage so that an upload goes on from its last
    /// confirmed part after the app starts again.
    /// </summary>
    public class UploadStateManager
    {
        private const string Key = "TelnezoUploads.json";

        public class Item
        {
            public string Name { get; set; }
            public string StartSource { get; set; }
            public InitiateUpload InitiateUpload { get; set; }
            public int CurrentPart { get; set; }
        }

        public async Task<Item> GetItem(string name)
        {
            return (await Load()).Find(i => i.Name == name);
        }

        public async Task<Item> AddUpload(string name)
        {
            var item = new Item { Name = name };
            await UpdateItem(item);
            return item;
        }

        public async Task UpdateItem(Item item)
        {
            var items = await Load();
            items.RemoveAll(i => i.Name == item.Name);
            items.Add(item);
            await IsolatedStorageCacheProvider.Add(Key, items);
        }

        public async Task DeleteItem(Item item)
        {
            var items = await Load();
            items.RemoveAll(i => i.Name == item.Name);
            await IsolatedStorageCacheProvider.Add(Key, items);
        }

        private static async Task<List<Item>> Load()
        {
            return await IsolatedStorageCacheProvider.Get<List<Item>>(Key) ?? new List<Item>();
        }
    }
}
