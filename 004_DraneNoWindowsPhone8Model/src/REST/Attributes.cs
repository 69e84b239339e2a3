/*
 * Declares the attributes that mark REST model members. Most are empty markers whose presence on a
 * property or method is the whole signal. The rest keep the value given to their constructor in a
 * property, which code inspecting them through reflection can read.
 */
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequestContentAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class OptionalParametersAttribute : Attribute
    {
        /// <summary>
        /// Calling the constructor with no names gives an empty array here rather than null,
        /// because of params.
        /// </summary>
        public string[] ParameterNames { get; set; }
        public OptionalParametersAttribute(params string[] parameterNames)
        {
            this.ParameterNames = parameterNames;
        }
    }

    /// <summary>
    /// This is the only attribute here that may sit on both methods and properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class InternalAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class BinaryDataAttribute : Attribute
    { }

    [AttributeUsage(AttributeTargets.Method)]
    public class BinaryParameterAttribute : Attribute
    { }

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
    public class NonDocumentedAttribute : Attribute
    { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ApiMethodNameAttribute : Attribute
    {
        /// <summary>
        /// The private setter fixes the name at construction, unlike the public setters on the
        /// other data-carrying attributes.
        /// </summary>
        public string MethodName { get; private set; }
        public ApiMethodNameAttribute(string methodName)
        {
            this.MethodName = methodName;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OptionalAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
    }
}
