using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Nokia.Device.Utilities.HelperFiles
{
    /// <summary>
    /// Writes an object's public string properties as a query string ("Name=value&amp;..."), in
    /// name order, values escaped; a null value is written empty.
    /// </summary>
    public static class QueryStringHelper
    {
        public static string WriteAsQueryString(this object value)
        {
            StringBuilder query = new StringBuilder();
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
                         .OrderBy(p => p.Name, StringComparer.Ordinal))
            {
                if (query.Length > 0) query.Append('&');
                query.Append(property.Name).Append('=').Append(Uri.EscapeDataString((string)property.GetValue(value) ?? ""));
            }
            return query.ToString();
        }
    }
}
