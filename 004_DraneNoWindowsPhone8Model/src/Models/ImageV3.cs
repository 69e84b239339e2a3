/*
 * Models an image reference as a main URL plus thumbnail URLs, and lazily builds BitmapImage
 * objects from them for data binding. PropertyChanged is raised so bound views refresh. Url drives
 * Uri, FileName and BitmapImage, while ThumbnailUrl drives BitmapImageThumbnail. The serialization
 * attributes persist only the URL strings, and the binary Write/Read pair stores just Url.
 * Equality and hashing both use the same three URL strings.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Windows;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using System.IO;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot("Image")]
    [DataContract]
    public class ImageV3 : INotifyPropertyChanged, IBinarySerializable
    {
        string url;
        [JsonProperty]
        [DataMember]
        public string Url
        {
            get { return url; }
            set
            {
                if (url != value)
                {
                    url = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Url"));
                    // Uri has no setter and is computed from Url, so listeners bound to Uri are
                    // told it changed too.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Uri"));
                }
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        [IgnoreDataMember]
        public Uri Uri
        {
            get
            {
                // The prefix check is case-sensitive and also matches "https"; a value like
                // "/Assets/a.png" becomes a relative Uri. Url must be non-null here, which the
                // constructor's empty string provides.
                if (Url.StartsWith("http"))
                    return new Uri(Url, UriKind.Absolute);
                else
                    return new Uri(Url, UriKind.Relative);
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public BitmapImage bitmapImageThumbnail;
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public BitmapImage BitmapImageThumbnail
        {
            get
            {
                try
                {
                    // A cached image that already has a source is reused. Otherwise a new one is
                    // built, but only when ThumbnailUrl is non-empty; if it is empty, the field
                    // (possibly null) is returned unchanged. Assigning the field here raises no
                    // PropertyChanged.
                    if (bitmapImageThumbnail == null || bitmapImageThumbnail.UriSource == null || string.IsNullOrEmpty(bitmapImageThumbnail.UriSource.OriginalString))
                    {
                        if (!string.IsNullOrEmpty(ThumbnailUrl))
                        {

                            bitmapImageThumbnail = new BitmapImage();

                            bitmapImageThumbnail.UriSource = new Uri(ThumbnailUrl, UriKind.RelativeOrAbsolute);

                        }
                    }
                }
                catch
                {

                }
                return bitmapImageThumbnail;
            }
            set
            {
                if (bitmapImageThumbnail != value)
                {
                    bitmapImageThumbnail = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("BitmapImageThumbnail"));
                }
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public BitmapImage bitmapImage;
        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public BitmapImage BitmapImage
        {
            get
            {
                try
                {
                    // There is no emptiness check on Url here. If building the Uri throws, the new
                    // BitmapImage keeps a null UriSource, so the next get rebuilds it.
                    if (bitmapImage == null || bitmapImage.UriSource == null || string.IsNullOrEmpty(bitmapImage.UriSource.OriginalString))
                    {
                        bitmapImage = new BitmapImage();

                        bitmapImage.UriSource = new Uri(Url, UriKind.RelativeOrAbsolute);
                    }
                }
                catch
                {

                }
                return bitmapImage;
            }
            set
            {
                if (bitmapImage != value)
                {
                    bitmapImage = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("BitmapImage"));
                }
            }
        }

        [JsonIgnore]
        [IgnoreDataMember]
        public string FileName
        {
            get
            {
                int position = Url.LastIndexOf('/');
                if (position > 0)
                    return Url.Substring(position + 1);

                return Url;
            }
        }
        string thumbnailUrl;
        [JsonProperty]
        [DataMember]
        public string ThumbnailUrl
        {
            get { return thumbnailUrl; }
            set
            {
                if (thumbnailUrl != value)
                {
                    thumbnailUrl = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ThumbnailUrl"));
                }
            }
        }
        [JsonProperty]
        [DataMember]
        public string MidThumbnailUrl { get; set; }

        public ImageV3()
        {
            // Starting from an empty string keeps Uri and FileName from dereferencing null before
            // any value is loaded.
            Url = string.Empty;
        }

        #region IBinarySerializable Members

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            // Only Url goes into the binary stream, so thumbnail URLs are lost on a round trip.
            // Read must mirror this order and version check.
            if (schemaVersion >= 1)
            {
                writer.WriteString(this.Url);
            }
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            if (schemaVersion >= 1)
            {
                this.Url = reader.ReadString();
            }
        }

        #endregion

        #region Equals/GetHashCode
        public override bool Equals(object obj)
        {
            // A non-ImageV3 argument falls back to object.Equals.
            var img = obj as ImageV3;
            if (img != null)
                return (img.Url == Url) && (img.MidThumbnailUrl == MidThumbnailUrl) && (img.ThumbnailUrl == ThumbnailUrl);
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash uses the same fields as Equals, so equal images hash alike. unchecked lets
            // hash * 31 wrap instead of throwing on overflow. For example, a hash of 1 with null
            // thumbnails gives (1*31+0)*31+0 = 961.
            unchecked
            {
                int hash = Url != null ? Url.GetHashCode() : 0;
                hash = hash * 31 + (MidThumbnailUrl != null ? MidThumbnailUrl.GetHashCode() : 0);
                hash = hash * 31 + (ThumbnailUrl != null ? ThumbnailUrl.GetHashCode() : 0);
                return hash;
            }
        }


        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
