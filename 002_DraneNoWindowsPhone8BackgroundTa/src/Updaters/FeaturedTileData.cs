/*
 * Holds the image URIs and kind of one featured item for tiles and the lock screen. Convert builds
 * it from a FeaturedResultV3 for the current screen size, while Write and Read persist it as six
 * fields in a fixed order.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Updaters;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    public class FeaturedTileData : IBinarySerializable
    {
        public enum FeatureType
        {
            App,
            AppList,
            User,
            Empty
        }

        public string EntityId { get; set; }

        public string SmallUri { get; set; }

        public string SquareUri { get; set; }

        public string WideUri { get; set; }

        public string LockScreenUri { get; set; }

        public FeatureType TypeOfFeature { get; set; }

        /// <summary>
        /// Read must mirror this order, and schemaVersion is ignored. BinaryWriter throws on a null
        /// string, so EntityId and every URI must be set before writing.
        /// </summary>
        public void Write(BinaryWriter writer, int schemaVersion)
        {
            writer.Write(EntityId);
            writer.Write(SmallUri);
            writer.Write(SquareUri);
            writer.Write(WideUri);
            writer.Write(LockScreenUri);
            // Stored as the enum's int value, so Empty is written as 3, and reordering the members
            // would change what stored data reads back as.
            writer.Write((int)TypeOfFeature);
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            EntityId = reader.ReadString();
            SmallUri = reader.ReadString();
            SquareUri = reader.ReadString();
            WideUri = reader.ReadString();
            LockScreenUri = reader.ReadString();
            TypeOfFeature = (FeatureType)reader.ReadInt32();
        }

        public static async Task<FeaturedTileData> Convert(FeaturedResultV3 featured)
        {
            // A null input gives null before the screen size is awaited.
            if (featured == null) return null;
            var screenSize = await LockScreenUpdater.GetScreenSize();

            // Each URI takes the entry for the screen size, else the map's first value, which
            // throws on an empty map. The kind is App, AppList or User by the first non-null, else
            // Empty.
            return new FeaturedTileData
            {
                EntityId = featured.EntityId,
                SmallUri = featured.MainTileSmallUrls.Get(screenSize, null) ?? featured.MainTileSmallUrls.Values.First(),
                SquareUri = featured.MainTileSquareUrls.Get(screenSize, null) ?? featured.MainTileSquareUrls.Values.First(),
                WideUri = featured.MainTileWideUrls.Get(screenSize, null) ?? featured.MainTileWideUrls.Values.First(),
                TypeOfFeature =
                    featured.App != null
                        ? FeatureType.App
                        : featured.AppList != null
                            ? FeatureType.AppList
                            : featured.User != null ? FeatureType.User : FeatureType.Empty,
                LockScreenUri = featured.LockScreenUrls.Get(screenSize, null) ?? featured.LockScreenUrls.Values.First(),
            };
        }
    }
}
