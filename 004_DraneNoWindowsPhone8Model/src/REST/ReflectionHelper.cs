using System;
using System.Reflection;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class ReflectionHelper
    {
        public static bool HasAttribute<T>(this MemberInfo member) where T : Attribute
        {
            return member.IsDefined(typeof(T), false);
        }
    }
}
