/*
 * Attribute that tags a code element with an app category name and its platform. The derived WP8
 * form always passes EnumPlatform.WP8, so callers give only the name.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class AppCategoryAttribute : Attribute
    {
        [DataMember]
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Only JsonProperty is set here, so Json.NET writes Platform but a data-contract
        /// serializer skips it. Both values are fixed once the constructor runs.
        /// </summary>
        [JsonProperty]
        public EnumPlatform Platform
        {
            get;
            private set;
        }

        public AppCategoryAttribute(string name, EnumPlatform platform)
        {
            Name = name;
            Platform = platform;
        }
    }

    public class WP8AppCategoryAttribute : AppCategoryAttribute
    {
        public WP8AppCategoryAttribute(string name) : base(name, EnumPlatform.WP8) { }
    }
}
