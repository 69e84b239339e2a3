// Stand-in for the phone's Windows.Storage.ApplicationDataContainer (Windows Runtime): named settings and their sub-containers.
using System;
using System.Collections.Generic;
using Windows.Foundation.Collections;

namespace Windows.Storage
{
    public sealed class ApplicationDataContainer : IDisposable
    {
        private readonly Dictionary<string, ApplicationDataContainer> _containers = new Dictionary<string, ApplicationDataContainer>();

        internal ApplicationDataContainer(string name)
        {
            Name = name;
            Values = new PropertySet();
        }

        public string Name { get; private set; }

        public IPropertySet Values { get; private set; }

        public IReadOnlyDictionary<string, ApplicationDataContainer> Containers
        {
            get { return _containers; }
        }

        public void Dispose()
        {
        }
    }
}
