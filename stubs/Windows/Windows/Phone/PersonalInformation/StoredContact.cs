// Stand-in for the phone's Windows.Phone.PersonalInformation.StoredContact (Windows Runtime): one contact of
// the app's store; it gets its Id when first saved.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Phone.PersonalInformation
{
    public sealed class StoredContact
    {
        private readonly ContactStore store;
        private readonly IDictionary<string, object> properties = new Dictionary<string, object>();

        public StoredContact(ContactStore store)
        {
            this.store = store;
        }

        public string Id { get; internal set; }
        public string DisplayName { get; set; }

        public IAsyncOperation<IDictionary<string, object>> GetPropertiesAsync()
        {
            return Task.FromResult(properties).AsAsyncOperation();
        }

        public IAsyncAction SaveAsync()
        {
            store.Save(this);
            return Task.CompletedTask.AsAsyncAction();
        }
    }
}
