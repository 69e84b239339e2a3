namespace Valraria.Tiles
{
    using velneNex.Umbrella.Patterns.IoC;
    using System;
    
    
    /// <summary>
    /// An implementation of IResolver that provides typed methods to resolve requests
    /// without using reflection
    /// </summary>
    public class FastResolver : IResolver
    {
        
        /// <summary>
        /// Lock target for building the shared instance; each resolver has its own gate, so
        /// separate resolvers build separate instances.
        /// </summary>
        private object Valraria_Tiles_ITilesRegistrationService_Gate = new object();
        
        private object Valraria_Tiles_ITilesRegistrationService_Instance;
        
        /// <summary>
        /// Try to resolve a service request.
        /// </summary>
        /// <param name="type">The service type.</param>
        /// <param name="name">A name to identify the service.</param>
        /// <param name="context">The container to use as creation context</param>
        /// <returns>The resolved service instance.</returns>
        public object TryResolve(global::System.Type type, string name
            , Container context)
        {
            // The key is the full type name, plus "_" and the name when one is given. A named
            // request therefore never matches the unnamed case below.
            string key = type.FullName + (string.IsNullOrEmpty(name) ? "" : ("_" + name));
            switch (key)
            {
                case "Valraria.Tiles.ITilesRegistrationService":
                    return Valraria_Tiles_ITilesRegistrationService_Builder(context);
                // Unknown keys yield null instead of throwing, so the caller can fall back to
                // other resolution.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Attempts to resolve 'ITilesRegistrationService'.  Uses the following argument(s):
        /// (1) Type: velneNex.Umbrella.Utilities.Tiles.ITileService, Name: 
        /// (2) Type: Valraria.Client.Contracts.IAuthenticatedService, Name: 
        /// </summary>
private object Valraria_Tiles_ITilesRegistrationService_Builder(Container c)
        {
            // Checking before the lock lets later calls skip locking once the instance exists.
            if ((this.Valraria_Tiles_ITilesRegistrationService_Instance == null))
            {
                lock (this.Valraria_Tiles_ITilesRegistrationService_Gate)
                {
                    // Checked again under the lock so two threads racing past the first check
                    // build only one instance.
                    if ((this.Valraria_Tiles_ITilesRegistrationService_Instance == null))
                    {
                        global::System.Func<object> builder = () => {
                            return new TilesRegistrationService(c.Resolve<velneNex.Umbrella.Utilities.Tiles.ITileService>(), c.Resolve<Valraria.Client.Contracts.IAuthenticatedService>());
                        };
                        // If construction throws, nothing is stored and the next request tries
                        // again.
                        return (this.Valraria_Tiles_ITilesRegistrationService_Instance = builder());
                    }
                }
            }
            return this.Valraria_Tiles_ITilesRegistrationService_Instance;
        }
    }
}
