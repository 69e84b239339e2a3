/*
 * Identifies an app list by its string id and platform, and a subclass adds the publishing user's
 * Guid plus thanks and follower counts. In the base class, equality, hashing and ordering use only
 * the list id, so two instances with the same id and different platforms are equal. The subclass
 * adds the user id to equality and hashing but still orders by list id. The list id, platform and
 * user id are serialized to JSON and data contracts, while the binary form also holds both counts.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class AppListIdWithPlatform : IComparable
    {
        [JsonProperty]
        [DataMember]
        public string AppListId { get; set; }

        [JsonProperty]
        [DataMember]
        public EnumPlatform Platform { get; set; }

        /// <summary>
        /// Only the text before the first ';' is converted, so for an id like "a;b" only "a" is
        /// used; an id with no ';' is converted whole.
        /// </summary>
        public Guid AppListGuid
        {
            get { return AppListId.Split(';')[0].ToGuid(); }
        }

        public AppListIdWithPlatform()
        {
        }

        public AppListIdWithPlatform(string appListId, EnumPlatform platform)
        {
            this.AppListId = appListId;
            this.Platform = platform;

        }
        /// <summary>
        /// AppListId must be set before hashing or comparing, since each of these calls a method on
        /// it.
        /// </summary>
        public override int GetHashCode()
        {
            return AppListId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as AppListIdWithPlatform;
            if (other != null)
                return other.AppListId == AppListId;
            // Any other argument, including null, falls back to reference equality from object.
            return base.Equals(obj);
        }

        public int CompareTo(object obj)
        {
            // Another instance is compared by its list id; any other argument goes to string.CompareTo.
            var other = obj as AppListIdWithPlatform;
            return AppListId.CompareTo(other != null ? other.AppListId : obj);
        }
    }

    [DataContract]
    public class AppListIdWithPlatformAndPublisherId : AppListIdWithPlatform, IComparable, IBinarySerializable
    {

        [JsonProperty]
        [DataMember]
        public Guid UserId { get; set; }

        [IgnoreDataMember]
        [JsonIgnore]
        public int AppListThanksCount { get; set; }

        [IgnoreDataMember]
        [JsonIgnore]
        public int UserFollowersCount { get; set; }


        public AppListIdWithPlatformAndPublisherId()
        {
        }

        public AppListIdWithPlatformAndPublisherId(Guid userid, string applistid, EnumPlatform enumPlatform)
            : base(applistid, enumPlatform)
        {
            this.UserId = userid;
        }

        public AppListIdWithPlatformAndPublisherId(Guid userid, string applistid, EnumPlatform enumPlatform, int appListThanksCount, int userFollowersCount)
            : base(applistid, enumPlatform)
        {
            this.UserId = userid;
            this.AppListThanksCount = appListThanksCount;
            this.UserFollowersCount = userFollowersCount;
        }

        public override int GetHashCode()
        {
            // Hashing both ids stays consistent with Equals, which needs both to match.
            return UserId.GetHashCode() ^ AppListId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as AppListIdWithPlatformAndPublisherId;
            if (other != null)
                return other.AppListId == AppListId && other.UserId == UserId;
            // A plain AppListIdWithPlatform argument reaches the base check, which compares list
            // ids only.
            return base.Equals(obj);
        }

        #region IComparable Members

        /// <summary>
        /// Because this class lists IComparable again, interface calls reach this method rather
        /// than the base one, and ordering still ignores UserId.
        /// </summary>
        public new int CompareTo(object obj)
        {
            var other = obj as AppListIdWithPlatform;
            return AppListId.CompareTo(other != null ? other.AppListId : obj);
        }

        #endregion

        #region IBinarySerializable Members

        /// <summary>
        /// Fields are read in the same order that Write emits them, so changing one side alone
        /// misreads every later field. A negative schemaVersion reads nothing and leaves the object
        /// unchanged.
        /// </summary>
        public void Read(System.IO.BinaryReader reader, ref int schemaVersion)
        {
            if (schemaVersion >= 0)
            {
                AppListId = reader.ReadStringNew();
                AppListThanksCount = reader.ReadInt32();
                Platform = reader.ReadEnum<EnumPlatform>();
                UserFollowersCount = reader.ReadInt32();
                UserId = reader.ReadGuid();
            }

        }

        /// <summary>
        /// The two counts, which JSON and data contracts ignore, are kept only in this binary form.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer, int schemaVersion)
        {
            if (schemaVersion >= 0)
            {
                writer.WriteStringNew(AppListId);
                writer.Write(AppListThanksCount);
                writer.WriteEnum(Platform);
                writer.Write(UserFollowersCount);
                writer.WriteGuid(UserId);
            }
        }

        #endregion
    }
}
