/*
 * Keeps one object per service type in a static dictionary: Register stores it, Get returns it as
 * the requested type, and GetAll copies out every stored object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixnotia.Locker
{
    public class ServiceLocator
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<TService>(object instance)
        {
            if (instance == null)
                return;

            var type = typeof(TService);
            // The first registration for a type wins; later calls for that type, and null
            // instances, are ignored.
            if (Instances.ContainsKey(type))
                return;
            Instances[type] = instance;
        }

        public static TService Get<TService>() where TService : class
        {
            Type type = typeof(TService);
            // The as cast gives null when the registered object is not a TService.
            if (Instances.ContainsKey(type))
                return Instances[type] as TService;
            throw new ArgumentOutOfRangeException(string.Format("Service of type {0} has not been registered", type.Name));
        }

        public static IEnumerable GetAll()
        {
            return Instances.Values.ToArray();
        }
    }
}
