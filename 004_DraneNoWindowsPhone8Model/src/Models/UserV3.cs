using System;
using System.IO;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    /// <summary>
    /// A user of the service: the account a login or registration returns (with its Token), and the
    /// publisher, follower or sender shown beside lists, apps and comments.
    /// </summary>
    [DataContract]
    public class UserV3 : IBinarySerializable, IFeaturable
    {
        [DataMember, JsonProperty]
        public Guid UserId { get; set; }

        [DataMember, JsonProperty]
        public string Username { get; set; }

        [DataMember, JsonProperty]
        public string DisplayName { get; set; }

        /// <summary>
        /// The session token; the service sends it to the user who logged in or registered.
        /// </summary>
        [DataMember, JsonProperty]
        public string Token { get; set; }

        [DataMember, JsonProperty]
        public ImageV3 Avatar { get; set; }

        [DataMember, JsonProperty]
        public ImageV3 CoverPicture { get; set; }

        [DataMember, JsonProperty]
        public int? FollowersCount { get; set; }

        /// <summary>
        /// The name shown where the user is featured.
        /// </summary>
        [IgnoreDataMember, JsonIgnore]
        public string Title
        {
            get { return string.IsNullOrEmpty(DisplayName) ? Username : DisplayName; }
        }

        [IgnoreDataMember, JsonIgnore]
        public ImageV3 BackgroundImage
        {
            get { return CoverPicture; }
        }

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            if (schemaVersion >= 1)
            {
                writer.WriteGuid(this.UserId);
                writer.WriteString(this.Username);
                writer.WriteString(this.DisplayName);
                writer.WriteStringNew(this.Token);
                writer.Write(this.Avatar, schemaVersion);
                writer.Write(this.CoverPicture, schemaVersion);
                writer.WriteNullable(this.FollowersCount);
            }
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            if (schemaVersion >= 1)
            {
                this.UserId = reader.ReadGuid();
                this.Username = reader.ReadString();
                this.DisplayName = reader.ReadString();
                this.Token = reader.ReadStringNew();
                this.Avatar = reader.Read<ImageV3>(schemaVersion);
                this.CoverPicture = reader.Read<ImageV3>(schemaVersion);
                this.FollowersCount = reader.ReadNullable<int>();
            }
        }
    }
}
