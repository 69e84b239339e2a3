// Stands in for LuaJ's org.luaj.vm.Platform: the host of the VM; it gives the one Lua state and the app's files.
using System.IO;

namespace org.luaj.vm
{
    public abstract class Platform
    {
        public static Platform Instance { get; set; }

        /// <summary>The state the runtime shares; made on first use.</summary>
        public static LuaState defaultLuaState() { return LuaState.Default; }

        public abstract string Name { get; }

        /// <summary>An app file by name, or null when there is none.</summary>
        public abstract Stream openFile(string fileName);

        public abstract string getProperty(string propertyName);
    }
}
