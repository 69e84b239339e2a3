using System;
using System.Device.Location;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media;
using CyvoTro;
using Microsoft.Phone.Maps.Controls;
using Xunit;

namespace Tests.CyvoTro
{
    public class CyvoTroTests
    {
        [DataContract]
        public class Place
        {
            [DataMember] public string class_ { get; set; }
            [DataMember] public string name { get; set; }
        }

        // Jobs

        [Fact]
        public void Json_RoundTripsAnObject_AndToJsonRenamesClassMembers()
        {
            var place = new Place { class_ = "home", name = "my class_ room" };
            Assert.Equal("{\"class\":\"home\",\"name\":\"my class room\"}", JSONService.toJSON(place));
            string plain = JSONService.toJSONSerializing(place);
            Assert.Contains("\"class_\":\"home\"", plain);

            var back = (Place)JSONService.fromJSON(plain, typeof(Place));
            Assert.Equal("home", back.class_);
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(plain));
            stream.Position = stream.Length;
            Assert.Equal("my class_ room", ((Place)JSONService.fromJSON(stream, typeof(Place))).name);
        }

        [Fact]
        public void Selectors_GiveThePinColourAndImages_WithTheirDefaults()
        {
            Assert.Equal(Color.FromArgb(255, 83, 108, 244), ColorSelector.ColorForType(Constants.ColorType.PURPLE));
            Assert.Equal(Color.FromArgb(255, 71, 141, 0), ColorSelector.ColorForType(Constants.ColorType.DEFAULT));
            Assert.Equal(Color.FromArgb(255, 74, 97, 218), ColorSelector.ColorForIndex(0));
            Assert.Equal(Color.FromArgb(255, 71, 141, 0), ColorSelector.ColorForIndex(-1));
            Assert.Equal("icon_pin_dark_red.png", ImageSelector.ImageNameForColorType(Constants.ColorType.DARK_RED));
            Assert.Equal("map_pin_green.png", ImageSelector.MapImageNameForColorType(Constants.ColorType.GREEN));
            Assert.Equal("icon_pin_grey.png", ImageSelector.MapImageNameForColorType(Constants.ColorType.DEFAULT));
        }

        // The map rules the jobs rest on

        [Fact]
        public void Bearings_AndDerivedPositions_AgreeWithTheDistance()
        {
            var start = new GeoCoordinate(51.5, -0.12);
            Assert.Equal(0, MapUtils.CalculateBearing(start, new GeoCoordinate(52.5, -0.12)), 6);
            Assert.Equal(180, MapUtils.CalculateBearing(start, new GeoCoordinate(50.5, -0.12)), 6);

            GeoCoordinate east = MapUtils.CalculateDerivedPosition(start, 1000, 90);
            Assert.Equal(90, MapUtils.CalculateBearing(start, east), 1);
            Assert.Equal(1000, start.GetDistanceTo(east), 0);
            Assert.Equal(270, MapUtils.AngleBetweenMidpointAndCoordinate(start, MapUtils.CalculateDerivedPosition(start, 500, 0)), 1);
        }

        [Fact]
        public void Circles_CloseOnTheirStart_AndTheirBorderCountsAsInside()
        {
            var center = new GeoCoordinate(40, 10);
            GeoCoordinateCollection circle = MapUtils.CreateCircle(center, 500);
            Assert.Equal(361, circle.Count);
            Assert.Equal(circle[0].Latitude, circle[360].Latitude, 9);
            Assert.True(MapUtils.IsGeoGeoCoordinateWithinCircle(circle[45], center, center.GetDistanceTo(circle[45])));
            Assert.False(MapUtils.IsGeoGeoCoordinateWithinCircle(MapUtils.CalculateDerivedPosition(center, 501, 45), center, 500));
        }

        [Fact]
        public void LocationsRect_SpansThePoints_OrIsAPointForOne()
        {
            var points = new GeoCoordinateCollection { new GeoCoordinate(10, 20), new GeoCoordinate(14, 18), new GeoCoordinate(12, 26) };
            LocationRectangle rect = MapUtils.GetLocationsRect(points);
            Assert.Equal(new[] { 14.0, 18, 10, 26 }, new[] { rect.North, rect.West, rect.South, rect.East });

            LocationRectangle one = MapUtils.GetLocationsRect(new GeoCoordinateCollection { new GeoCoordinate(10, 20) });
            Assert.Equal(new[] { 10.0, 20, 10, 20 }, new[] { one.North, one.West, one.South, one.East });
        }

        [Fact]
        public void Conversions_KeepMicrodegrees_AndScaleByZoom()
        {
            Assert.Equal(51.5, MapUtils.GetDoubleFromLatAndLog(51500000));
            Assert.Equal(51123456L, MapUtils.GetLongFromDouble(51.1234569));
            Assert.Equal(2048u, MapUtils.MapSize(3));
            Assert.Equal(78271.517, MapUtils.GroundResolution(0, 1), 3);
            Assert.Equal(MapUtils.GroundResolution(85.05112878, 5), MapUtils.GroundResolution(89, 5));
        }
    }
}
