/*
 * Pairs a tile instance with named property factories. Each factory returns an IAsyncValue, so a
 * value is only produced when its function is called.
 */
using System;
using System.Collections.Generic;
namespace velneNex.Umbrella.Utilities.Tiles
{
    class AsyncTileDefinition
    {
        public AsyncTileDefinition(ITileInstance instance, KeyValuePair<string, Func<IAsyncValue<object>>>[] keyValuePair)
        {
            Instance = instance;
            Properties = keyValuePair;
        }
        public KeyValuePair<string, Func<IAsyncValue<object>>>[] Properties { get; private set; }
        public ITileInstance Instance { get; private set; }
    }
}
