/*
 * Featured-item result carrying an entity id, date and country, one app list, app or user, and
 * four image URL sets keyed by ScreenSize. Each URL set is exposed twice. Json.NET writes the
 * dictionary itself, while the data contract ignores it and writes a companion FakeDictionary
 * property under the same member name instead. The companion properties convert between the
 * dictionary and three named string fields on every get and set.
 */
using System;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot("FeaturedResultV3")]
    public class FeaturedResultV3 : BaseResultV3
    {
        public const string ElementName = "FeaturedResultV3";

        [DataMember, JsonProperty]
        public string EntityId { get; set; }

        [DataMember, JsonProperty]
        public DateTime UpdateDate { get; set; }

        [DataMember, JsonProperty]
        public string CountryCode { get; set; }

        [JsonProperty, DataMember]
        public AppListV3 AppList { get; set; }

        [JsonProperty, DataMember]
        public ApplicationV3 App { get; set; }

        [DataMember, JsonProperty]
        public UserV3 User { get; set; }

        /// <summary>
        /// Json.NET writes this dictionary directly. IgnoreDataMember hides it from the data
        /// contract, which sees FakeMainTileWideUrls under the name MainTileWideUrls instead.
        /// </summary>
        [JsonProperty, IgnoreDataMember]
        public Dictionary<ScreenSize, string> MainTileWideUrls { get; set; }

        [DataMember(Name="MainTileWideUrls"), JsonIgnore]
        public FakeDictionary FakeMainTileWideUrls
        {
            // Builds a new FakeDictionary on each read, so changes to the returned object never
            // reach MainTileWideUrls. A missing key yields null, and keys other than HD720p, WVGA
            // and WXGA are dropped. Example: {HD720p: "a"} gives HD720p "a", WVGA null and WXGA
            // null.
            get
            {
                return MainTileWideUrls == null ? null : new FakeDictionary
                {
                    HD720p = MainTileWideUrls.ContainsKey(ScreenSize.HD720p) ? MainTileWideUrls[ScreenSize.HD720p] : null,
                    WVGA = MainTileWideUrls.ContainsKey(ScreenSize.WVGA) ? MainTileWideUrls[ScreenSize.WVGA] : null,
                    WXGA = MainTileWideUrls.ContainsKey(ScreenSize.WXGA) ? MainTileWideUrls[ScreenSize.WXGA] : null
                };
            }
            // Replaces the dictionary rather than merging into it, and adds only non-empty values;
            // null clears it. Example: HD720p "a", WVGA "" and WXGA null give a dictionary with
            // the single HD720p entry, so empty strings do not survive a round trip.
            set
            {
                if (value == null) { MainTileWideUrls = null; return; }
                MainTileWideUrls = new Dictionary<ScreenSize, string>();
                if(!string.IsNullOrEmpty(value.HD720p)) MainTileWideUrls.Add(ScreenSize.HD720p, value.HD720p);
                if (!string.IsNullOrEmpty(value.WVGA)) MainTileWideUrls.Add(ScreenSize.WVGA, value.WVGA);
                if (!string.IsNullOrEmpty(value.WXGA)) MainTileWideUrls.Add(ScreenSize.WXGA, value.WXGA);
            }
        }

        /// <summary>
        /// Same dictionary-and-companion pattern as MainTileWideUrls, applied here to square tile
        /// URLs.
        /// </summary>
        [JsonProperty, IgnoreDataMember]
        public Dictionary<ScreenSize, string> MainTileSquareUrls { get; set; }

        [JsonIgnore, DataMember(Name="MainTileSquareUrls")]
        public FakeDictionary FakeMainTileSquareUrls
        {
            get
            {
                return MainTileSquareUrls == null ? null : new FakeDictionary
                {
                    HD720p = MainTileSquareUrls.ContainsKey(ScreenSize.HD720p) ? MainTileSquareUrls[ScreenSize.HD720p] : null,
                    WVGA = MainTileSquareUrls.ContainsKey(ScreenSize.WVGA) ? MainTileSquareUrls[ScreenSize.WVGA] : null,
                    WXGA = MainTileSquareUrls.ContainsKey(ScreenSize.WXGA) ? MainTileSquareUrls[ScreenSize.WXGA] : null
                };
            }
            set
            {
                if (value == null) { MainTileSquareUrls = null; return; }
                MainTileSquareUrls = new Dictionary<ScreenSize, string>();
                if (!string.IsNullOrEmpty(value.HD720p)) MainTileSquareUrls.Add(ScreenSize.HD720p, value.HD720p);
                if (!string.IsNullOrEmpty(value.WVGA)) MainTileSquareUrls.Add(ScreenSize.WVGA, value.WVGA);
                if (!string.IsNullOrEmpty(value.WXGA)) MainTileSquareUrls.Add(ScreenSize.WXGA, value.WXGA);
            }
        }

        /// <summary>
        /// Small tile URLs, following the same pattern.
        /// </summary>
        [JsonProperty, IgnoreDataMember]
        public Dictionary<ScreenSize, string> MainTileSmallUrls { get; set; }

        [JsonIgnore, DataMember(Name="MainTileSmallUrls")]
        public FakeDictionary FakeMainTileSmallUrls
        {
            get
            {
                return MainTileSmallUrls == null ? null : new FakeDictionary
                {
                    HD720p = MainTileSmallUrls.ContainsKey(ScreenSize.HD720p) ? MainTileSmallUrls[ScreenSize.HD720p] : null,
                    WVGA = MainTileSmallUrls.ContainsKey(ScreenSize.WVGA) ? MainTileSmallUrls[ScreenSize.WVGA] : null,
                    WXGA = MainTileSmallUrls.ContainsKey(ScreenSize.WXGA) ? MainTileSmallUrls[ScreenSize.WXGA] : null
                };
            }
            set
            {
                if (value == null) { MainTileSmallUrls = null; return; }
                MainTileSmallUrls = new Dictionary<ScreenSize, string>();
                if (!string.IsNullOrEmpty(value.HD720p)) MainTileSmallUrls.Add(ScreenSize.HD720p, value.HD720p);
                if (!string.IsNullOrEmpty(value.WVGA)) MainTileSmallUrls.Add(ScreenSize.WVGA, value.WVGA);
                if (!string.IsNullOrEmpty(value.WXGA)) MainTileSmallUrls.Add(ScreenSize.WXGA, value.WXGA);
            }
        }

        /// <summary>
        /// Lock screen URLs, following the same pattern.
        /// </summary>
        [JsonProperty, IgnoreDataMember]
        public Dictionary<ScreenSize, string> LockScreenUrls { get; set; }

        [JsonIgnore, DataMember(Name="LockScreenUrls")]
        public FakeDictionary FakeLockScreenUrls
        {
            get
            {
                return LockScreenUrls == null ? null : new FakeDictionary
                {
                    HD720p = LockScreenUrls.ContainsKey(ScreenSize.HD720p) ? LockScreenUrls[ScreenSize.HD720p] : null,
                    WVGA = LockScreenUrls.ContainsKey(ScreenSize.WVGA) ? LockScreenUrls[ScreenSize.WVGA] : null,
                    WXGA = LockScreenUrls.ContainsKey(ScreenSize.WXGA) ? LockScreenUrls[ScreenSize.WXGA] : null
                };
            }
            set
            {
                if (value == null) { LockScreenUrls = null; return; }
                LockScreenUrls = new Dictionary<ScreenSize, string>();
                if (!string.IsNullOrEmpty(value.HD720p)) LockScreenUrls.Add(ScreenSize.HD720p, value.HD720p);
                if (!string.IsNullOrEmpty(value.WVGA)) LockScreenUrls.Add(ScreenSize.WVGA, value.WVGA);
                if (!string.IsNullOrEmpty(value.WXGA)) LockScreenUrls.Add(ScreenSize.WXGA, value.WXGA);
            }
        }

        /// <summary>
        /// Has neither DataMember nor JsonProperty, so under the data-contract opt-in it is left
        /// out of both data-contract and Json.NET output.
        /// </summary>
        public string Description { get; set; }


        /// <summary>
        /// Leaves every URL dictionary null, so the companion getters return null until a
        /// dictionary or companion is assigned.
        /// </summary>
        public FeaturedResultV3()
        {
        }

        /// <summary>
        /// Three-field form of a ScreenSize dictionary that the data contract can serialize, with
        /// one string per screen size and null where absent.
        /// </summary>
        [DataContract]
        public class FakeDictionary
        {
            [JsonProperty, DataMember]
            public string HD720p { get; set; }

            [JsonProperty, DataMember]
            public string WVGA { get; set; }

            [DataMember, JsonProperty]
            public string WXGA { get; set; }
        }
    }
}
