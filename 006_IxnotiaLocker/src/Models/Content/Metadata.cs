/*
 * Stores media metadata as name/value string pairs in one private dictionary and exposes it three
 * ways: as a string IDictionary, as typed MetadataProperty fields bound to that same dictionary,
 * and as XML through IXmlSerializable. Every typed property holds a reference to _bag, so setting
 * Year.Value is seen at once through this["Year"] and by WriteXml, and the reverse holds too.
 * ReadXml fills _bag from the <metadata> children of the root, and WriteXml writes each stored
 * item back with the same MetadataItem serializer. Enumeration wraps the dictionary's enumerator
 * and turns each MetadataItem into its plain string value.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;


namespace Ixnotia.Locker.Models.Content 
{
    [XmlRoot("metadataList", Namespace = "")]
    public class Metadata: IXmlSerializable, IDictionary<string,string>
    {
        /// <summary>
        /// Treats two entries as equal when their keys and their items' Value strings match,
        /// ignoring any other MetadataItem state; Contains relies on this because it compares
        /// against a freshly built MetadataItem.
        /// </summary>
        private class MetadataEqualityComparer: IEqualityComparer<KeyValuePair<string,MetadataItem>>
        {
            public bool Equals(KeyValuePair<string,MetadataItem> x, KeyValuePair<string,MetadataItem> y)
            {
 	            return string.Equals(x.Key, y.Key) 
                    && string.Equals(x.Value.Value, y.Value.Value);
            }

            /// <summary>
            /// Combines the key and value hashes by XOR, counting null as 0, so pairs that Equals
            /// calls equal always hash the same; for example, a null key with a null value hashes
            /// to 0.
            /// </summary>
            public int GetHashCode(KeyValuePair<string,MetadataItem> obj)
            {
                var keyHash = obj.Key == null ? 0 : obj.Key.GetHashCode();
                var valueHash = obj.Value == null || obj.Value.Value == null ? 0 : obj.Value.Value.GetHashCode();
                return keyHash ^ valueHash;
            }
        }

        /// <summary>
        /// Adapts the dictionary's enumerator so callers see key/string pairs, copying the current
        /// entry into _current on each successful MoveNext.
        /// </summary>
        private class MetadataEnumerator: IEnumerator<KeyValuePair<string, string>>
        {
	        private IEnumerator<KeyValuePair<string,MetadataItem>> _inner;
            private KeyValuePair<string, string> _current;
            
            public MetadataEnumerator(IEnumerator<KeyValuePair<string,MetadataItem>> inner)
            {
                _inner = inner;
            }

            public KeyValuePair<string, string> Current
            {
                get { return _current; }
            }

            object IEnumerator.Current
            {
                get { return _current; }
            }

            private void UpdateCurrent()
            {
                _current = new KeyValuePair<string, string>(_inner.Current.Key, _inner.Current.Value.Value);   
            }

            /// <summary>
            /// Current is refreshed only when the inner MoveNext succeeds, so once the end is
            /// reached it keeps the last pair.
            /// </summary>
            public bool MoveNext()
            {
 	            var ret = _inner.MoveNext();
                if (ret)
                    UpdateCurrent();
                return ret;
            }

            /// <summary>
            /// Clearing _current keeps a stale pair from showing before the next MoveNext.
            /// </summary>
            public void Reset()
            {
 	            _inner.Reset();
                _current = default(KeyValuePair<string, string>);
            }

            public void Dispose()
            {
 	            _inner.Dispose();
                _inner = null;
            }
        }


        // Serializer MetadataItem
        private static readonly System.Xml.Serialization.XmlSerializer _metadataItemSerializer =
            new System.Xml.Serialization.XmlSerializer(typeof(MetadataItem));


        /// <summary>
        /// Key to access MetadataList in the dictionary
        /// </summary>
        [XmlIgnore]
        private const string MetadataElementsKey = "metadata";


        /// <summary>
        /// Contains all metadata list elements
        /// </summary>
        private readonly Dictionary<string, MetadataItem> _bag = new Dictionary<string, MetadataItem>();

        /// <summary>
        /// Copies all values of metadata list to bag param
        /// </summary>
        /// <param name="bag">Dictionary of Metadata list items</param>
        public void CopyAllValuesTo(Dictionary<string, MetadataItem> bag)
        {
            // Each entry is copied into a new MetadataItem, so the target bag shares no item
            // objects with this instance; a key already present in bag makes Add throw, and the
            // keys copied before it stay copied.
            foreach (var item in _bag)
            {
                bag.Add(item.Key, new MetadataItem(item.Key, item.Value.Value));
            }
        }

        /// <summary>
        /// Binds each typed property to _bag under its own name. Most use the default Convert-based
        /// parser; Dimension and Resolution parse "WxH" text, Resolution with "dpi" as its unit,
        /// and Drm uses its own parser.
        /// </summary>
        public Metadata()
        {
            Album = new MetadataProperty<string>(_bag, "Album");
            Artist = new MetadataProperty<string>(_bag, "Artist");
            AudioBitrate = new MetadataProperty<int>(_bag, "AudioBitrate");
            AudioChannels = new MetadataProperty<int>(_bag, "AudioChannels");
            AudioCodec = new MetadataProperty<string>(_bag, "AudioCodec");
            AudioFrequency = new MetadataProperty<int>(_bag, "AudioFrequency");
            Author = new MetadataProperty<string>(_bag, "Author");
            BackgroundColor = new MetadataProperty<string>(_bag, "BackgroundColor");
            CharacterCount = new MetadataProperty<int>(_bag, "CharacterCount");
            ColorDepth = new MetadataProperty<string>(_bag, "ColorDepth");
            ColorSpace = new MetadataProperty<string>(_bag, "ColorSpace");
            Compression = new MetadataProperty<string>(_bag, "Compression");
            // With a null unit, Parse leaves Unit null and splits the raw text, so "640x480" gives
            // Width 640 and Height 480.
            Dimension = new MetadataProperty<PixelMetadataValue>(_bag, "Dimension", new PixelMetadataValue.Parser(null, false));
            Drm = new MetadataProperty<bool>(_bag, "Drm", new BinaryToBooleanMetadataparser());
            Duration = new MetadataProperty<float>(_bag, "Duration");
            Fnumber = new MetadataProperty<string>(_bag, "Fnumber");
            FocalLength = new MetadataProperty<float>(_bag, "FocalLength");
            Genre = new MetadataProperty<string>(_bag, "Genre");
            Geometry = new MetadataProperty<string>(_bag, "Geometry");
            Interlace = new MetadataProperty<string>(_bag, "Interlace");
            Iso = new MetadataProperty<int>(_bag, "Iso");
            Language = new MetadataProperty<string>(_bag, "Language");
            LineCount = new MetadataProperty<int>(_bag, "LineCount");
            Make = new MetadataProperty<string>(_bag, "Make");
            Model = new MetadataProperty<string>(_bag, "Model");
            Orientation = new MetadataProperty<int>(_bag, "Orientation");
            PageCount = new MetadataProperty<int>(_bag, "PageCount");
            Quality = new MetadataProperty<int>(_bag, "Quality");
            // With unit "dpi", Parse strips the unit first and sets Unit, so "300x300dpi" gives
            // Width 300, Height 300 and Unit "dpi".
            Resolution = new MetadataProperty<PixelMetadataValue>(_bag, "Resolution", new PixelMetadataValue.Parser("dpi", false));
            Shutter = new MetadataProperty<string>(_bag, "Shutter");
            Software = new MetadataProperty<string>(_bag, "Software");
            Title = new MetadataProperty<string>(_bag, "Title");
            TrackNumber = new MetadataProperty<int>(_bag, "TrackNumber");
            TransparentColor = new MetadataProperty<string>(_bag, "TransparentColor");
            VideoBitrate = new MetadataProperty<int>(_bag, "VideoBitrate");
            VideoCodec = new MetadataProperty<string>(_bag, "VideoCodec");
            VideoFps = new MetadataProperty<float>(_bag, "VideoFps");
            WordCount = new MetadataProperty<int>(_bag, "WordCount");
            Year = new MetadataProperty<int>(_bag, "Year");
        }

        #region Metadata properties

        /// <summary>
        /// Each property reads and writes _bag directly and keeps no state of its own, so the XML
        /// output comes only from WriteXml's walk over _bag.
        /// </summary>
        [XmlIgnore]
        public MetadataProperty<string> Album { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Artist { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> AudioBitrate { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> AudioChannels { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> AudioCodec { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> AudioFrequency { get; private set; }
        
        [XmlIgnore]
        public MetadataProperty<string> Author { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> BackgroundColor { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> CharacterCount { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> ColorDepth { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> ColorSpace { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Compression { get; private set; }

        [XmlIgnore]
        public MetadataProperty<PixelMetadataValue> Dimension { get; private set; }

        [XmlIgnore]
        public MetadataProperty<bool> Drm { get; private set; }
        
        [XmlIgnore]
        public MetadataProperty<float> Duration { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Fnumber { get; private set; }

        [XmlIgnore]
        public MetadataProperty<float> FocalLength { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Genre { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Geometry { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Interlace { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> Iso { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Language { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> LineCount { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Make { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Model { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> Orientation { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> PageCount { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> Quality { get; private set; }

        [XmlIgnore]
        public MetadataProperty<PixelMetadataValue> Resolution { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Shutter { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Software { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> Title { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> TrackNumber { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> TransparentColor { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> VideoBitrate { get; private set; }

        [XmlIgnore]
        public MetadataProperty<string> VideoCodec { get; private set; }

        [XmlIgnore]
        public MetadataProperty<float> VideoFps { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> WordCount { get; private set; }

        [XmlIgnore]
        public MetadataProperty<int> Year { get; private set; }

        #endregion

        /// <summary>
        /// No schema is supplied; ReadXml and WriteXml define the format by hand.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader to be on the root element. A self-closing root such as
        /// &lt;metadataList/&gt; is consumed by the first Read and yields no items. Otherwise each
        /// &lt;metadata&gt; child is deserialized and stored under its name, and other nodes are
        /// stepped over. Items already in _bag are kept unless a read item has the same name.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // IsEmptyElement must be captured before Read moves the reader off the root.
            var elem_isempty = reader.IsEmptyElement;
            //Center on the first element inside the root
            reader.Read();

            if (elem_isempty)
                return;

            // Children sit at this depth. The root's end tag is one level up, so reaching it ends
            // the loop, and it is then consumed after the loop.
            var from = reader.Depth;

            while (reader.Depth == from && reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                if (reader.NodeType != System.Xml.XmlNodeType.Element || reader.LocalName != MetadataElementsKey)
                {
                    reader.Read();
                }
                else
                {
                    // Deserialize consumes the whole <metadata> element and leaves the reader on
                    // the next node, so this branch needs no extra Read.
                    var item = (MetadataItem)_metadataItemSerializer.Deserialize(reader);
                    // Assigning through the indexer instead of calling Add means a repeated name
                    // does not throw; the last item read wins.
                    _bag[item.Name] = item;
                }
            }

            if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                reader.Read();
        }

        /// <summary>
        /// Writes one &lt;metadata&gt; element per stored item, inside the root element the caller
        /// has already opened, in the dictionary's enumeration order.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            try
            {
                foreach (var item in _bag.Values)
                {
                    _metadataItemSerializer.Serialize(writer, item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Throws ArgumentException when the key is already present, as Dictionary.Add does; use
        /// the indexer to replace a value.
        /// </summary>
        public void Add(string key, string value)
        {
            _bag.Add(key, new MetadataItem(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _bag.ContainsKey(key);
        }

        /// <summary>
        /// A live view of the dictionary's keys, so later adds and removals show up in it.
        /// </summary>
        public ICollection<string> Keys
        {
            get { return _bag.Keys; }
        }

        public bool Remove(string key)
        {
            return _bag.Remove(key);
        }

        /// <summary>
        /// value is null whenever the key is missing; a present key whose item holds a null Value
        /// also yields null but returns true.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
            value = null;
            var ret = _bag.TryGetValue(key, out MetadataItem item);
            if (ret)
                value = item.Value;

            return ret;
        }

        /// <summary>
        /// Builds a new array on each call, so the result is a snapshot that later changes to the
        /// dictionary don't affect.
        /// </summary>
        public ICollection<string> Values
        {
            get { return _bag.Values.Select(x => x.Value).ToArray(); }
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key; the setter adds or replaces,
        /// always with a new MetadataItem.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return _bag[key].Value;
            }

            set
            {
                _bag[key] = new MetadataItem(key, value);
            }
        }

        public void Add(KeyValuePair<string, string> item)
        {
            _bag.Add(item.Key, new MetadataItem(item.Key, item.Value));
        }

        public void Clear()
        {
            _bag.Clear();
        }

        /// <summary>
        /// Matches on both key and value through MetadataEqualityComparer, so ("Year","2001") is
        /// found only when Year is stored as exactly "2001"; this walks every entry instead of
        /// doing a key lookup.
        /// </summary>
        public bool Contains(KeyValuePair<string, string> item)
        {
            return _bag.Contains(new KeyValuePair<string, MetadataItem>(item.Key, new MetadataItem(item.Key, item.Value)), new MetadataEqualityComparer());
        }

        /// <summary>
        /// Copies the element of custom dictionary of Metadata items to array of metadata items. 
        /// It is assumed, that the target array has sufficient size.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            // Copies pairs in enumeration order starting at arrayIndex and stops once the end of
            // array is reached, so entries that don't fit are left out instead of raising an
            // error.
            int idx = arrayIndex;

            foreach (var item in this)
            {
                array[idx] = new KeyValuePair<string, string>(item.Key, item.Value); 
                idx++;

                if (idx >= array.Length)
                    break;
            }
        }

        /// <summary>
        /// Number of items in the collection
        /// </summary>
        public int Count
        {
            get { return _bag.Count; }
        }

        /// <summary>
        /// Collection is not readonly
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes item from the collection
        /// </summary>
        /// <param name="item">Item to be removed</param>
        /// <returns></returns>
        public bool Remove(KeyValuePair<string, string> item)
        {
            // Removes only when both key and value match; for example, ("Year","1999") leaves a
            // stored "2001" untouched and returns false.
            return Contains(item) ? _bag.Remove(item.Key) : false;
        }

        /// <summary>
        /// Gets the enumerator of all values of Metadata list
        /// </summary>
        /// <returns>Enumerator of custom dictionary implementation, where key is Metadata item's name and value is Metadata item's value.</returns>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Each call wraps a fresh dictionary enumerator, so changing the Metadata while
            // enumerating fails just as it does for a Dictionary.
            return new MetadataEnumerator(_bag.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MetadataEnumerator(_bag.GetEnumerator());
        }
    }
}
