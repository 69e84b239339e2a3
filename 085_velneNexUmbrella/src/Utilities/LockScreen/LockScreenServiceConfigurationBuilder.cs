/*
 * Collects extensions in the order they are registered, duplicates included. Build takes a
 * snapshot into a configuration, so later registrations do not change configurations already
 * built.
 */
using System.Collections.Generic;

namespace velneNex.Umbrella.Utilities.LockScreen
{
    public class LockScreenServiceConfigurationBuilder : ILockScreenServiceConfigurationBuilder
    {
        public void RegisterExtension(IServiceExtension<ILockScreenService> extension)
        {
            _extensions.Add(extension);
        }

        public LockScreenServiceConfiguration Build()
        {
            return new LockScreenServiceConfiguration(_extensions.ToArray());
        }

        private List<IServiceExtension<ILockScreenService>> _extensions = new List<IServiceExtension<ILockScreenService>>();
    }
}
