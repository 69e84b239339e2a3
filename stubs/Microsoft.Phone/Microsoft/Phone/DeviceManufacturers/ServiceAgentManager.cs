// Stands in for the phone's Microsoft.Phone.DeviceManufacturers.ServiceAgentManager (Microsoft.Phone.dll):
// the test launches start every OEM agent class found in the loaded assemblies, each a new instance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Phone.DeviceManufacturers
{
    public static class ServiceAgentManager
    {
        public static void LaunchOnBootForTest()
        {
            foreach (ServiceAgent agent in CreateAgents())
            {
                agent.Boot();
            }
        }

        public static void LaunchOnRestartAfterUpdateForTest()
        {
            foreach (ServiceAgent agent in CreateAgents())
            {
                agent.RestartAfterUpdate();
            }
        }

        public static void LaunchOnRestartAfterUnexpectedTerminationForTest()
        {
            foreach (ServiceAgent agent in CreateAgents())
            {
                agent.RestartAfterUnexpectedTermination();
            }
        }

        private static List<ServiceAgent> CreateAgents()
        {
            List<ServiceAgent> agents = new List<ServiceAgent>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if (typeof(ServiceAgent).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        agents.Add((ServiceAgent)Activator.CreateInstance(type));
                    }
                }
            }
            return agents;
        }
    }
}
