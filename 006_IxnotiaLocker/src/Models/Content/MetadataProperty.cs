/*
 * Gives typed access to one named entry of a shared metadata dictionary. Reads parse the stored
 * MetadataItem with a parser; writes store a new MetadataItem holding value.ToString(); and a null
 * write removes the entry. Several instances can share one bag, each under its own name.
 */
using System;
using System.Collections.Generic;

namespace Ixnotia.Locker.Models.Content
{
    public class MetadataProperty<TValue>: INullableProperty
    {
        private readonly IDictionary<string, MetadataItem> _bag;
        private readonly string _name;
        private readonly IMetadataParser<TValue> _parser;

        public MetadataProperty(IDictionary<string, MetadataItem> bag, string name)
        {
            _bag = bag;
            _name = name;
            _parser = new DefaultMetadataParser<TValue>();
        }

        /// <summary>
        /// Chains to the first constructor, which installs the default parser, and then replaces
        /// that parser; a null parser throws ArgumentException.
        /// </summary>
        public MetadataProperty(IDictionary<string, MetadataItem> bag, string name, CustomMetadataParser<TValue> parser)
            :this(bag, name)
        {
            if (parser == null)
                throw new ArgumentException("can't be null", "parser");

            _parser = parser;
        }

        /// <summary>
        /// Returns whether given metadata set has a value for metadata
        /// </summary>
        public bool HasValue
        {
            get
            {
                return _bag.ContainsKey(_name);
            }
        }

        /// <summary>
        /// Gets and sets value of metadata
        /// </summary>
        public TValue Value
        {
            get
            {
                // With a Dictionary bag, this throws when the entry is absent, so check HasValue
                // first.
                return _parser.Parse(_bag[_name]);
            }
            set
            {
                if (value == null)
                {
                    if (_bag.ContainsKey(_name))
                    {
                        _bag.Remove(_name);
                    }
                }
                else
                {
                    var item = new MetadataItem(_name, value.ToString());
                    _bag[_name] = item;
                }
            }
        }
    }
}
