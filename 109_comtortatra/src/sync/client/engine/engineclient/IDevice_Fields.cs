/*
 * Holds a single integer platform constant, PLATFORM_WINDOWS.
 */
using System.Runtime;
using System.Runtime.CompilerServices;

namespace com.tortatra.sync.client.engine.engineclient
{

    public struct IDevice_Fields
    {
        public static readonly int PLATFORM_WINDOWS = 80;
    }
}
