/*
 * Holds the extensions to apply to a lock screen service, exposed through a read-only wrapper so
 * callers cannot change the list through this object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace velneNex.Umbrella.Utilities.LockScreen
{
    public class LockScreenServiceConfiguration
    {
        public LockScreenServiceConfiguration(IServiceExtension<ILockScreenService>[] extensions)
        {
            Extensions = new ReadOnlyCollection<IServiceExtension<ILockScreenService>>(extensions);
        }

        public IEnumerable<IServiceExtension<ILockScreenService>> Extensions { get; private set; }
    }
}
