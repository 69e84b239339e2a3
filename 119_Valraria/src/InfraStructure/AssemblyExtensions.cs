using System;
using System.Reflection;

namespace Valraria.InfraStructure
{
    /// <summary>
    /// The version and product name that an assembly's attributes declare.
    /// </summary>
    public static class AssemblyExtensions
    {
        public static Version GetVersionNumber(this Assembly assembly)
        {
            return assembly.GetName().Version;
        }

        public static string GetProductName(this Assembly assembly)
        {
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            return product != null ? product.Product : assembly.GetName().Name;
        }
    }
}
