using System;
using System.Reflection;
using System.Text.Json.Serialization;

namespace EvvoLor.DataModel
{
    /// <summary>
    /// The base of every object the client stores and syncs: the service's id, the client's id, the
    /// creator and the deleted flag travel to the service; the local fields stay on the device.
    /// What a data model supports comes from its MelsanorDataModel attribute.
    /// </summary>
    public abstract class MelsanorObject
    {
        public string id { get; set; }
        public string clientId { get; set; }
        public string creatorId { get; set; }
        public string instanceId { get; set; }
        public bool deleted { get; set; }
        public long lastModified { get; set; }

        [JsonIgnore] public int localId { get; set; }
        [JsonIgnore] public bool locallyModified { get; set; }
        [JsonIgnore] public string localCollectionId { get; set; }
        [JsonIgnore] public string localCollectionIdAdded { get; set; }
        [JsonIgnore] public string localCollectionIdRemoved { get; set; }

        private static MelsanorDataModelAttribute Model(Type type)
        {
            return type.GetCustomAttribute<MelsanorDataModelAttribute>() ?? new MelsanorDataModelAttribute(null);
        }

        /// <summary>The model's name at the service, e.g. "favoritePlace"; else the type's name in camel case.</summary>
        public static string MelsanorTypeName(Type type)
        {
            return Model(type).Name ?? char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1);
        }

        public static bool IsAChild(Type type)
        {
            return typeof(IMelsanorChildObject).IsAssignableFrom(type);
        }

        public static bool SupportsSync(Type type) { return Model(type).Sync; }

        public static bool SupportsSoftDelete(Type type) { return Model(type).SoftDelete; }

        public static bool SupportsCollections(Type type) { return Model(type).Collections; }

        public static bool SupportsMemberLimit(Type type) { return Model(type).MemberLimit > 0; }

        internal static int MemberLimit(Type type) { return Model(type).MemberLimit; }

        /// <summary>The property that orders the members of a model with a member limit (the oldest go first).</summary>
        public static PropertyInfo GetMemberLimitOrderProperty(Type type)
        {
            var model = Model(type);
            return model.MemberLimit > 0 && model.LimitOrderProperty != null ? type.GetProperty(model.LimitOrderProperty) : null;
        }
    }
}
