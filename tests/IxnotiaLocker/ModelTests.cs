using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Ixnotia.Locker;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.Models.Sharing;
using Ixnotia.Locker.Models.Subscription;
using Xunit;

namespace Tests.IxnotiaLocker
{
    public class ModelTests
    {
        private static T Read<T>(string xml)
        {
            return (T)CustomXmlSerializable.GetXmlSerializer(typeof(T)).Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        [Fact]
        public void Xml_ListsNestedModelsAndPrivateFields_AreRead_UnknownElementsSkipped()
        {
            var folders = Read<FolderList>("<folders><count>2</count><total>7</total><extra><x/></extra>"
                + "<folder><id>4</id><name>A</name><creationDate>2020-05-01T10:00:00Z</creationDate></folder>"
                + "<folder><id>5</id><name>B</name><lastModifiedDate></lastModifiedDate></folder></folders>");
            Assert.Equal(new[] { "A", "B" }, folders.Folders.Select(f => f.Name));
            Assert.Equal(7, folders.Total);
            Assert.Equal(new DateTime(2020, 5, 1, 10, 0, 0, DateTimeKind.Utc), folders.Folders[0].CreationDate.Value.ToUniversalTime());
            Assert.Null(folders.Folders[1].LastModifiedDate);

            var subscription = Read<SubscriptionDetails>("<getsubscription><status>suspended</status><changePlan>DowngradeOnly</changePlan>"
                + "<offerDetails><offerName>Big</offerName><price>2.5</price></offerDetails></getsubscription>");
            Assert.Equal(SubscriptionStatusTypes.Suspended, subscription.SubscriptionStatus);
            Assert.Equal(SubscriptionDetails.ChangePlanTypes.DowngradeOnly, subscription.ChangePlanType);
            Assert.False(subscription.OfferDetails.IsFree);
            Assert.Equal(BillingInstrumentTypes.Unknown, subscription.CurrentBillingInstrument);

            var share = Read<ShareHistory>("<shareHistory><recipientType>FB</recipientType><shareTime>1500</shareTime>"
                + "<content><files><file><id>9</id><name>f.jpg</name></file></files></content></shareHistory>");
            Assert.Equal(RecipientType.Facebook, share.RecipientType);
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, 500, DateTimeKind.Utc), share.ShareTime.Value.ToUniversalTime());
            Assert.Equal("f.jpg", share.SharedContent.Files.Single().Name);
        }

        [Fact]
        public void Xml_ANewContainer_IsWrittenWithItsNameAndDescription()
        {
            var written = new StreamReader(new Folder { Name = "Trip & more", Description = "2024" }.GetSerializedStream()).ReadToEnd();
            var read = Read<Folder>(written);
            Assert.Equal("Trip & more", read.Name);
            Assert.Equal("2024", read.Description);
            Assert.Null(read.CreationDate);
        }

        [Fact]
        public void UpgradeGate_OnlyAKnownMinimumAboveTheClientsVersionFails()
        {
            Func<string, bool> meets = minimum => Read<ClientProperties>("<clientProperties><properties>"
                + (minimum == null ? "" : "<property><name>winphone_ClientIntegerVersionMinimum</name><value>" + minimum + "</value></property>")
                + "</properties></clientProperties>").GetWinPhoneClientMeetsMinimumVersion();
            Assert.True(meets(null));
            Assert.True(meets("soon"));
            Assert.True(meets(Strings.WP8ForcedUpdgradeSystemVersion));
            Assert.False(meets((int.Parse(Strings.WP8ForcedUpdgradeSystemVersion) + 1).ToString()));
        }
    }
}
