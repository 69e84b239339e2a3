/*
 * Keeps one service object per type in a dictionary. Each object is checked on add so that it can
 * be cast to the type it is filed under. Lookup is by the exact registered type, not by a base
 * type or interface of a stored object.
 */
namespace Phonebackup
{
    using System;
    using System.Collections.Generic;

    public class AppServiceProvider : IServiceProvider
    {
        #region Instance variables
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        #endregion

        #region IServiceProvider Members
        public void AddService(Type serviceType, object service)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // Any subtype or implementer passes this check, so an instance can be filed under an
            // interface it implements.
            if (!serviceType.IsAssignableFrom(service.GetType()))
            {
                throw new ArgumentException("service does not match the specified serviceType");
            }

            // Dictionary.Add throws if the type is already registered, so a service must be
            // removed before it can be replaced.
            this.services.Add(serviceType, service);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            // The indexer throws KeyNotFoundException for a type that was never added.
            return this.services[serviceType];
        }

        public void RemoveService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }

            // Removing a type that is not registered does nothing.
            this.services.Remove(serviceType);
        }
        #endregion
    }
}
