/*
 * Attributes that describe API methods and the properties of their request types. Most are empty
 * markers whose meaning lies wholly with whatever inspects them. The others carry one value: the
 * names of optional parameters, a result type, or a method name. AttributeUsage limits each one to
 * methods, to properties, or to both.
 */
using System;

namespace Raldavan.Common.REST
{
    [AttributeUsage(AttributeTargets.Method)]
    public class OptionalParametersAttribute : Attribute
    {
        public string[] ParameterNames { get; set; }
        /// <summary>
        /// Because the parameter is params, names can be listed directly, as
        /// [OptionalParameters("a", "b")], and an empty array results when none are given.
        /// </summary>
        public OptionalParametersAttribute(params string[] parameterNames)
        {
            this.ParameterNames = parameterNames;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class InternalAttribute : Attribute { }
        
    [AttributeUsage(AttributeTargets.Method)]
    public class BinaryDataAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class BinaryParameterAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ResultAttribute : Attribute
    {
        public Type ResultType { get; set; }
        public ResultAttribute(Type resultType)
        {
            this.ResultType = resultType;
        }

    }

    [AttributeUsage(AttributeTargets.Method)]
    public class NonDocumentedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ApiMethodNameAttribute : Attribute 
    {
        public string MethodName { get; private set; }

        public ApiMethodNameAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }


    [AttributeUsage(AttributeTargets.Property)]
    public class OptionalAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute { }
}
