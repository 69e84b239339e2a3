/*
 * Empty marker attribute, allowed only on properties, with no data of its own.
 */
using System;

namespace Raldavan.Common.REST
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequestContentAttribute : Attribute
    {
        public RequestContentAttribute() { }
    }
    
}
