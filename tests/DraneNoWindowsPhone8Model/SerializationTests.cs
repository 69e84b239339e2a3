using System;
using System.Collections.Generic;
using System.IO;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using Xunit;

namespace Tests.DraneNoWindowsPhone8Model
{
    public class SerializationTests
    {
        [Fact]
        public void BinaryForm_GivesBackWhatWasWritten_KeepingNullApartFromEmpty()
        {
            var tile = new FeaturedTileData { EntityId = "e1", SmallUri = "s", SquareUri = "q", WideUri = "w", LockScreenUri = "l", TypeOfFeature = FeaturedTileData.FeatureType.AppList };
            var when = new DateTime(2013, 6, 1, 8, 0, 0, DateTimeKind.Utc);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.WriteGeneric(tile, BaseResultV3.CurrentSchemaVersion);
            writer.WriteList((List<string>)null);
            writer.WriteList(new List<string>());
            writer.WriteList(new List<ImageV3> { new ImageV3 { Url = "http://a/1.png" } }, 1);
            writer.WriteNullable<int>(null);
            writer.Write(when);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            FeaturedTileData read = reader.ReadGeneric<FeaturedTileData>(BaseResultV3.CurrentSchemaVersion);
            Assert.Equal(new[] { "e1", "s", "q", "w", "l" }, new[] { read.EntityId, read.SmallUri, read.SquareUri, read.WideUri, read.LockScreenUri });
            Assert.Equal(FeaturedTileData.FeatureType.AppList, read.TypeOfFeature);
            Assert.Null(reader.ReadList());
            Assert.Empty(reader.ReadList());
            Assert.Equal("http://a/1.png", reader.ReadList<ImageV3>(1)[0].Url);
            Assert.Null(reader.ReadNullable<int>());
            Assert.Equal(DateTimeKind.Utc, reader.ReadDateTime().Kind);
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void AnApplication_ComesBackFromItsBinaryForm_WithItsImage()
        {
            var app = new ApplicationV3 { Title = "Maps", AppID = new Guid("3e1f4051-6273-4485-9d96-0e1f2a3b4c06"), AppImage = new ImageV3 { Url = "http://a/icon.png" }, DisplayPrice = "free" };
            var stream = new MemoryStream();
            new BinaryWriter(stream).WriteGeneric(app, BaseResultV3.CurrentSchemaVersion);
            stream.Position = 0;

            ApplicationV3 read = new BinaryReader(stream).ReadGeneric<ApplicationV3>(BaseResultV3.CurrentSchemaVersion);

            Assert.Equal(app.AppID, read.AppID);
            Assert.Equal("http://a/icon.png", read.AppImage.Url);
            Assert.Equal("free", read.DisplayPrice);
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void Answers_AreReadFromJsonAndXml_AndAnUnknownEventTypeFallsBackToUnknown()
        {
            var json = "{\"ResultCode\":4,\"NewNotificationsCount\":2,\"Groups\":[{\"EventType\":\"BeingFeatured\",\"ItemCount\":1},"
                + "{\"EventType\":\"FollowUser\",\"Date\":\"\\/Date(1370073600000)\\/\"}]}";
            var xml = "<FeaturedMetadata ResultCode=\"UnknownError\"><EntityId>e1</EntityId><UpdateDate>2013-06-01T08:00:00</UpdateDate></FeaturedMetadata>";

            NotificationsResult notifications = json.Deserialize<NotificationsResult>(DataFormat.Json);
            FeaturedMetadata metadata = xml.Deserialize<FeaturedMetadata>(DataFormat.Xml);

            Assert.Equal(EnumResultCode.Success, notifications.ResultCode);
            Assert.Equal(new[] { EnumNotificationType.Unknown, EnumNotificationType.FollowUser }, new[] { notifications.Groups[0].EventType, notifications.Groups[1].EventType });
            Assert.Equal(new DateTime(2013, 6, 1, 8, 0, 0), notifications.Groups[1].Date.ToUniversalTime());
            Assert.Equal(EnumResultCode.UnknownError, metadata.ResultCode);
            Assert.Equal("e1", metadata.EntityId);
        }

        [Fact]
        public void AResult_ComesBackFromItsBinaryForm_WithItsResultCodeAndFields()
        {
            var signup = new SignupResultV3 { ResultCode = EnumResultCode.EmailAlreadyRegistered, Version = 3, FeaturedApp = new ApplicationV3 { Title = "Maps" } };

            var read = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.BinaryDeserializeWithAutoVersion<SignupResultV3>(DraneNo.WindowsPhone8.Model.REST.SerializationHelper.BinarySerialize(signup, BaseResultV3.CurrentSchemaVersion));

            Assert.Equal(EnumResultCode.EmailAlreadyRegistered, read.ResultCode);
            Assert.Equal(3, read.Version);
            Assert.Equal("Maps", read.FeaturedApp.Title);
        }

        [Fact]
        public void AJsonTypeName_IsTakenForModelsOnly()
        {
            var json = "{\"Groups\":[{\"UserModerationNotificationItem\":{\"Moderations\":[{\"Item\":{\"$type\":\"{0}\",\"Username\":\"ann\"}}]}}]}";

            var model = json.Replace("{0}", typeof(UserV3).AssemblyQualifiedName).Deserialize<NotificationsResult>(DataFormat.Json);

            Assert.Equal("ann", ((UserV3)model.Groups[0].UserModerationNotificationItem.Moderations[0].Item).Username);
            Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => json.Replace("{0}", typeof(System.Text.StringBuilder).AssemblyQualifiedName).Deserialize<NotificationsResult>(DataFormat.Json));
        }
    }
}
