/*
 * Implements IXmlSerializable for derived model classes by reflecting once per concrete type over
 * its properties and building an ordered list of node handlers, cached in a static dictionary
 * under a lock. Reading walks the child nodes of the current element at one depth, hands each to
 * the first handler whose node type and local name match, and skips the rest; writing asks every
 * handler in turn to emit its property, omitting null values. Nested model types and
 * IXmlSerializable values go through XmlSerializer instances cached per type, whose construction
 * can also be done ahead of time on a background thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Models
{
	public abstract class CustomXmlSerializable : IXmlSerializable
	{
        /// <summary>
        /// One XmlSerializer per type, created on first request and kept for the process lifetime;
        /// the dictionary itself is the lock object.
        /// </summary>
        static readonly Dictionary<Type, XmlSerializer> _xmlSerializers = new Dictionary<Type, XmlSerializer>();
        /// <summary>
        /// Handler lists per concrete derived type, built from the first instance seen and shared
        /// by every later instance of that type.
        /// </summary>
        static readonly Dictionary<Type, SerializationMetadata> _md = new Dictionary<Type, SerializationMetadata>();

        /// <summary>
        /// Initializes serializers in advance for the given types using a background thread.
        /// </summary>
        /// <param name="types">Types to pregenerate serializers for.</param>
        /// <returns>A Task that will be complete when the background thread completes.</returns>
        public async static Task InitializeSerializers(params Type[] types)
        {
            // Constructs each serializer on a thread-pool thread; an exception for any type ends
            // the loop and surfaces when the returned task is awaited.
            await Task.Run(() => 
            { 
                foreach(Type type in types)
                {
                    GetXmlSerializer(type);
                }            
            });
        }

        /// <summary>
        /// Gets or creates a new xml serializer for a type
        /// </summary>
		/// <param name="t">The type to generate an XmlSerializer for</param>
        /// <returns></returns>
        public static XmlSerializer GetXmlSerializer(Type t)
        {
            lock(_xmlSerializers)
            {
                // Checking and inserting inside one lock means concurrent callers for a type share
                // a single instance, while construction for one type blocks lookups for all
                // others.
                if (!_xmlSerializers.ContainsKey(t))
                {
                    _xmlSerializers[t] = new XmlSerializer(t);
                }
                return _xmlSerializers[t];
            }
        }

        [XmlIgnore]
        protected virtual string XmlRootNamespace
        {
            // Read only once per type, when its metadata is built, so an override should not
            // depend on instance state.
            get { return ""; }
        }

        #region IXmlSerializable

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            ReadAttributedXml(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteAttributedXml(writer);
        }

        #endregion

        private void ReadAttributedXml(XmlReader reader)
        {
            SerializationMetadata metadata = GetMetadata();

            // Must be captured before Read moves off the root element; for an empty root such as
            // <clientProperties/> the method returns with nothing set.
            bool isEmpty = reader.IsEmptyElement;

            // skip root element
            reader.Read();
            if (isEmpty)
                return;

            // Depth of the first child; the loop stops once the reader climbs back to the root's
            // end tag or above.
            int this_depth = reader.Depth;

            while (reader.Depth == this_depth)
            {
                // Matching ignores namespaces and takes the first handler in property order;
                // whitespace, comments and unknown elements match nothing and are skipped whole.
                var nodeMeta = metadata.Properties.FirstOrDefault(x => x.NodeType == reader.NodeType && x.XName.LocalName == reader.LocalName);

                if (nodeMeta == null)
                {
                    reader.Skip();
                }
                else
                {
                    nodeMeta.ReadXml(this, reader);
                }

                // Text handlers leave the reader past the element's end tag, but a handler can
                // stop on an end tag; stepping past it lets the depth test see the next sibling.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.Read();
                }
            }
        }

        private void WriteAttributedXml(XmlWriter writer)
        {
            SerializationMetadata metadata = GetMetadata();

            // Output order follows the reflected property order, not the order of elements in any
            // schema.
            foreach (NodeSerializationMetadata nodeMeta in metadata.Properties)
            {
                nodeMeta.WriteXml(this, writer);
            }
        }

        private SerializationMetadata GetMetadata()
        {
            Type type = this.GetType();
            // The build happens inside the lock, so a type's metadata is created once even under
            // concurrent first use.
            lock (_md)
            {
                if (_md.ContainsKey(type))
                {
                    return _md[type];
                }

                var metadata = new SerializationMetadata(this);
                _md[type] = metadata;
                return metadata;
            }
        }

        public Stream GetSerializedStream()
        {
            // XmlSerializer wraps the output in the type's XmlRoot element and calls WriteXml for
            // the content.
            XmlSerializer serializer = GetXmlSerializer(this.GetType());
            Stream stream = new MemoryStream();
            serializer.Serialize(stream, this);
            // Rewound so the caller reads from the start; the caller owns and must dispose the
            // stream.
            stream.Position = 0;
            return stream;
        }

        #region Nested Types

        /// <summary>
        /// Ordered handler list for one concrete type.
        /// </summary>
        class SerializationMetadata
        {
            public SerializationMetadata()
            {
                Properties = new List<NodeSerializationMetadata>();
            }

			public SerializationMetadata(CustomXmlSerializable s)
				: this()
			{
				Type = s.GetType();
				RootNamespace = s.XmlRootNamespace;
				
				// Populate the metadata
				foreach (PropertyInfo pi in Type.GetRuntimeProperties())
				{
					CustomAttributeData cad;
	
					// Precedence: XmlIgnore (or no setter, which only an XmlArrayItem list may
					// lack), then XmlElement, then XmlArrayItem, then the default rules; only the
					// first match decides how a property is handled.
					if (pi.CustomAttributes.Any(x => x.AttributeType == typeof(XmlIgnoreAttribute)) ||
						(pi.SetMethod == null && !pi.CustomAttributes.Any(x => x.AttributeType == typeof(XmlArrayItemAttribute))))
					{
						// Don't add anything for this Property
					}
					else if ((cad = pi.CustomAttributes.FirstOrDefault(x => x.AttributeType == typeof(XmlElementAttribute))) != null)
					{
						// E.g. [XmlElement("totalCount")] yields a handler for <totalCount> whose
						// text is converted to the property type.
						XName name = GetXName(cad);
						var elMeta = new ElementSerializationMetadata(pi, name);
						this.Properties.Add(elMeta);
					}
					else if ((cad = pi.CustomAttributes.FirstOrDefault(x => x.AttributeType == typeof(XmlArrayItemAttribute))) != null)
					{
						var xName = GetXName(cad);
						var aiMeta = new ArrayItemSerializationMetadata(pi, xName);

						CustomAttributeData arrayAttr = null;
						// With [XmlArray("properties")] and [XmlArrayItem("property")], the outer
						// handler matches <properties> and passes each <property> child to the
						// item handler; without XmlArray the items sit directly under the parent.
						if ((arrayAttr = pi.CustomAttributes.FirstOrDefault(x => x.AttributeType == typeof(XmlArrayAttribute))) != null)
						{
							// It's wrapped in a list container
							xName = GetXName(arrayAttr);
							var waiMeta = new WrappedArrayItemSerializationMetadata(aiMeta, pi, xName);
							this.Properties.Add(waiMeta);
						}
						else
						{
							this.Properties.Add(aiMeta);
						}
					}
					else
					{
						// assume default behavior
						XName name = GetXName(pi.Name, null);
						// String is excluded because it implements IEnumerable over its
						// characters; other enumerables without attributes get a wrapper named
						// after the property.
						if (pi.PropertyType != typeof(string) && 
							pi.PropertyType.GetTypeInfo().ImplementedInterfaces.Contains(typeof(IEnumerable)))
						{
							// XmlSerializer rules state that if you don't specify an xml attribute for an
							// IEnumerable Property, then it's a wrapped array, eg. <Properties><Property>..</Property></Properties>

							// Get the item type
							var itemType = ArrayItemSerializationMetadata.GetItemType(pi);
							// The item element name is the item type's CLR Name, e.g. a
							// List<ClientProperty> property called Items maps to
							// <Items><ClientProperty>…</ClientProperty></Items>.
							var aiMeta = new ArrayItemSerializationMetadata(pi, GetXName(itemType.Name, null));
							var waiMeta = new WrappedArrayItemSerializationMetadata(aiMeta, pi, name);
							this.Properties.Add(waiMeta);
						}
						else
						{
							var elMeta = new ElementSerializationMetadata(pi, name);
							this.Properties.Add(elMeta);
						}
					}
				}
			}

			public static XName GetXName(CustomAttributeData cad)
			{
				string name;
				// The name comes from the first positional argument, else the ElementName named
				// argument; Single throws when an attribute gives neither, as with a bare
				// [XmlElement].
				if (cad.ConstructorArguments.Count > 0)
				{
					var val = cad.ConstructorArguments[0];
					name = val.Value.ToString();
				}
				else
				{
					var val = cad.NamedArguments.Single(x => x.MemberName == "ElementName").TypedValue;
					name = val.Value.ToString();
				}
				// See if there's a namespace...
				var namespaceAttrs = cad.NamedArguments.Where(x => x.MemberName == "Namespace");
				string ns = null;
				// A Namespace named argument, if present, becomes the XName namespace; an empty
				// one is treated as none by the overload below.
				if (namespaceAttrs.Count() > 0)
				{
					// use the namespace from the attribute's Namespace="..." argument
					ns = namespaceAttrs.First().TypedValue.Value.ToString();
				}
				return GetXName(name, ns);
			}

			public static XName GetXName(string name, string ns)
			{
				// Create XName from name and namespace string
				if (!String.IsNullOrEmpty(ns))
				{
					return XName.Get(name, ns);
				}
				else
				{
					return XName.Get(name);
				}
			}

			public Type Type {get; private set;}
			public string RootNamespace { get; private set; }
			public List<NodeSerializationMetadata> Properties { get; private set; }
        }
		
        /// <summary>
        /// Base handler binding one property to one XML name; reading runs GetReadValueType,
        /// GetValue and SetValue, writing runs GetWriteValue and WriteXmlNode, and subclasses
        /// replace these hooks.
        /// </summary>
        abstract class NodeSerializationMetadata
        {
			protected NodeSerializationMetadata(PropertyInfo pi, XName xName)
			{
				this.Property = pi;
				// Virtual call from the constructor: a subclass override runs before the subclass
				// constructor body and before XName is assigned, so it may rely only on Property.
				SetPropertyTypeInfo();
				
				this.XName = xName;
			}
			
			public PropertyInfo Property { get; private set; }

			public TypeInfo PropertyTypeInfo { get; protected set; }

			public XName XName {get; private set;}
        
			/// <summary>
			/// Compared with the reader's node type when a handler is chosen during reading.
			/// </summary>
			public abstract XmlNodeType NodeType { get;}

			protected virtual void SetPropertyTypeInfo()
			{
				this.PropertyTypeInfo = Property.PropertyType.GetTypeInfo();
			}

			public virtual void ReadXml(object parent, XmlReader reader)
			{
				ReadXmlNode(parent, reader);
			}

			protected virtual void ReadXmlNode(object parent, XmlReader reader)
			{
				Type t = this.GetReadValueType();
				
				object val = GetValue(t, reader);
				
				SetValue(parent, val);
			}

			protected virtual Type GetReadValueType()
			{
				return this.Property.PropertyType;
			}

			protected virtual void SetValue(object parent, object value)
			{
				Property.SetValue(parent, value);
			}

			protected abstract string ReadStringValue(System.Xml.XmlReader reader);

            protected object GetValue(Type t, XmlReader reader) {


                // Types in this library's namespaces are deserialized whole by a cached
                // XmlSerializer, which consumes the element; everything else is read as element
                // text and converted.
                if (t.Namespace.StartsWith("Ixnotia.Locker"))  {
                    // Locker object, proceed with nested serialization
                    return DeserializeXml(t, reader);
                }

				// simple types, no nesting needed
				var textValue = ReadStringValue(reader);

				return ConvertValue(t, textValue);
            }

			protected object ConvertValue(Type t, string textValue)
			{
				// handle nullable


			    if (t.GenericTypeArguments.Length > 0) 
			    {                    // look for nullable

			        try {
			            var nullType = t.GetGenericTypeDefinition();
			            if (nullType == typeof(Nullable<>))
			            {
			                // For Nullable<T>, empty or missing text gives null and other text is
			                // converted as T, e.g. "" for int? gives null and "7" gives 7.
			                if (String.IsNullOrEmpty(textValue))
			                {
			                    // set null value
			                    return null;
			                }
			                else
			                {
			                    // assume value type is the first type argument
			                    t = t.GenericTypeArguments[0];
			                }
			            }
                    
			        } catch {
               
			        }
			    }

			    // Enums are parsed case-sensitively from member names or numeric text.
			    if (t.GetTypeInfo().IsEnum)
			        return Enum.Parse(t, textValue);
			    // RoundtripKind keeps the Kind written by the "o" format below, so a trailing Z
			    // reads back as Utc.
			    if (t == typeof(DateTime))
			        return DateTime.Parse(textValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			    // Invariant culture makes "3.5" parse as 3.5 for Double under any current culture;
			    // text that doesn't fit the type throws.
			    return Convert.ChangeType(textValue, t, CultureInfo.InvariantCulture);
			}

			protected object DeserializeXml(Type t, XmlReader reader)
			{
				XmlSerializer xs = GetXmlSerializer(t);

				return xs.Deserialize(reader);
			}

			public void WriteXml(object parent, XmlWriter writer)
			{
				object val = GetWriteValue(parent);
				
				// Null properties produce no element, so after a round trip they keep whatever the
				// constructor set.
				if (val == null)
					return;

				WriteXmlNode(writer, val);
			}

			protected virtual object GetWriteValue(object parent)
			{
				return this.Property.GetValue(parent);
			}

			internal virtual void WriteXmlNode(XmlWriter writer, object value)
			{
				WriteStartXmlNode(writer);
				
				if (UseXmlSerializerForValue())
				{
					// The value is serialized into a separate buffer and reparsed, and only the
					// children of its root are copied, so the value's own root element is replaced
					// by this handler's element; e.g. a Foo with XmlRoot("foo") under property
					// element <child> becomes <child>…</child>, not <child><foo>…</foo></child>.
					using (var stream = new MemoryStream())
					{
						var streamWriter = XmlWriter.Create(stream, writer.Settings);
						SerializeXml(streamWriter, value);

						stream.Position = 0; //Rewind
						var doc = XDocument.Load(stream);

						foreach (var childElement in doc.Root.Elements())
						{
							writer.WriteNode(childElement.CreateReader(), true);
						}
					}
				}
				else
				{
					WriteXmlNodeValue(writer, value);
				}

				WriteEndXmlNode(writer);
			}

			protected virtual bool UseXmlSerializerForValue()
			{
				// Decided by PropertyTypeInfo, which for list item handlers is the item type.
				return this.PropertyTypeInfo.ImplementedInterfaces.Contains(typeof(IXmlSerializable));
			}

			protected virtual void SerializeXml(System.Xml.XmlWriter writer, object value)
			{
				XmlSerializer xsSbt = GetXmlSerializer(this.Property.PropertyType);
				xsSbt.Serialize(writer, value);
			}

			protected virtual void WriteXmlNodeValue(System.Xml.XmlWriter writer, object value)
			{
				// DateTime uses the round-trip "o" format and all other values invariant culture,
				// matching what ConvertValue expects on read.
				string f = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
				writer.WriteValue(f); 
			}

			protected virtual void WriteStartXmlNode(XmlWriter writer)
			{
				if (String.IsNullOrEmpty(XName.NamespaceName))
				{
					writer.WriteStartElement(this.XName.LocalName);
				}
				else
				{
					writer.WriteStartElement(this.XName.LocalName, XName.NamespaceName);
				}
			}

			protected virtual void WriteEndXmlNode(XmlWriter writer)
			{
				writer.WriteEndElement();
			}
        }
		
			
        class ElementSerializationMetadata: NodeSerializationMetadata
        {
			public ElementSerializationMetadata(PropertyInfo pi, XName xName) :
				base(pi, xName)
			{
				this.ChildElements = new List<ElementSerializationMetadata>();
				this.Attributes = new List<AttributeSerializationMetadata>();
			}

			public List<ElementSerializationMetadata> ChildElements { get; private set; }
			public List<AttributeSerializationMetadata> Attributes { get; private set; }

			#region Overrides

			public override XmlNodeType NodeType
			{
				get 
				{
					return XmlNodeType.Element;
				}
			}

			/// <summary>
			/// IsStartElement skips whitespace and comments to the next content node;
			/// ReadElementContentAsString then returns the text, e.g. "5" for
			/// &lt;totalCount&gt;5&lt;/totalCount&gt; or an empty string for &lt;totalCount/&gt;,
			/// and moves past the end tag.
			/// </summary>
			public static string ReadElementValue(System.Xml.XmlReader reader)
			{
				if (!reader.IsStartElement())
				{
					reader.ReadStartElement();
				}
				return reader.ReadElementContentAsString();
			}
			
			protected override string ReadStringValue(System.Xml.XmlReader reader)
			{
				return ElementSerializationMetadata.ReadElementValue(reader);
			}

			#endregion
        }

		class RootSerializationMetadata: ElementSerializationMetadata
        {
			public RootSerializationMetadata(PropertyInfo pi, XName xName) :
				base(pi, xName)
			{
			}
        }

		class AttributeSerializationMetadata: NodeSerializationMetadata
        {
			public AttributeSerializationMetadata(PropertyInfo pi, XName xName) :
				base(pi, xName)
			{
			}

			#region Overrides

			public override XmlNodeType NodeType
			{
				get
				{
					return XmlNodeType.Attribute;
				}
			}
			
			protected override string ReadStringValue(System.Xml.XmlReader reader)
			{
				// Returns null when the current element lacks the attribute.
				return reader.GetAttribute(this.XName.LocalName);
			}

			#endregion
        }

        /// <summary>
        /// Handler for a list property whose items appear as repeated elements; each matched
        /// element adds one item.
        /// </summary>
        class ArrayItemSerializationMetadata : NodeSerializationMetadata
        {
			public Type ItemType {get; private set;}

			#region Overrides

			public override XmlNodeType NodeType 
			{
				get {return XmlNodeType.Element;}
			}

			public ArrayItemSerializationMetadata(PropertyInfo pi, XName xName) :
				base(pi, xName)
			{
				this.ItemType = GetItemType(pi);
			}

			protected override Type GetReadValueType()
			{
				return this.ItemType;
			}

			protected override string ReadStringValue(System.Xml.XmlReader reader)
			{
				return ElementSerializationMetadata.ReadElementValue(reader);
			}

			protected override void SetPropertyTypeInfo()
			{
				this.ItemType = GetItemType(this.Property);
				this.PropertyTypeInfo = this.ItemType.GetTypeInfo();
			}

			/// <summary>
			/// Appends rather than assigns, so repeated elements accumulate in document order.
			/// </summary>
			protected override void SetValue(object parent, object value)
			{
				IList list = GetList(parent);
				list.Add(value);
			}

			private IList GetList(object parent)
			{
				var list = (IList)Property.GetValue(parent);
			
				// A null list is replaced by a new instance of the declared property type before
				// the first item is added.
				if (list == null)
				{
					// XmlSerializer automatically created list here if none exists in the original document...
					object val = Activator.CreateInstance(Property.PropertyType);
					Property.SetValue(parent, val);
					list = (IList)val;
				}
				return list;
			}

			/// <summary>
			/// Writes one element per item, each named by this handler's XName, using the base
			/// logic for nested or text content.
			/// </summary>
			internal override void WriteXmlNode(XmlWriter writer, object value)
			{
				IEnumerable list = (IEnumerable)value;
				var enumerator = list.GetEnumerator();

				while (enumerator.MoveNext())
				{
					base.WriteXmlNode(writer, enumerator.Current);
				}
			}

			protected override void SerializeXml(XmlWriter writer, object value)
			{
				var serializer = GetXmlSerializer(ItemType);
				serializer.Serialize(writer, value);
			}

			#endregion

			#region Utilities

			public static Type GetItemType(PropertyInfo pi)
            {
                Type type = pi.PropertyType;
                // Arrays give their element type; otherwise the first generic argument is used,
                // e.g. ClientProperty for List<ClientProperty>, so the property must be an array
                // or a generic type.
                if (type.IsArray)
                    return type.GetElementType();
                Type[] args = type.GenericTypeArguments;
                var t = args[0];
                return t;
            }
			
			#endregion
        }

        /// <summary>
        /// Handler for a container element whose children are the list items handled by ArrayItem.
        /// </summary>
        class WrappedArrayItemSerializationMetadata : NodeSerializationMetadata
        {
			public WrappedArrayItemSerializationMetadata(ArrayItemSerializationMetadata wrapper, PropertyInfo pi, XName xName) :
				base(pi, xName)
			{
				this.ArrayItem = wrapper;
			}

			public ArrayItemSerializationMetadata ArrayItem {get; private set;}
			
			public override XmlNodeType NodeType 
			{
				get {return XmlNodeType.Element;}
			}
	
			public override void ReadXml(object parent, XmlReader reader)
			{
				// A fresh list replaces any existing one, so an empty <properties/> yields an
				// empty list rather than null.
				CreateList(parent);
				
				bool isEmpty = reader.IsEmptyElement;
				
				// skip wrapper
				reader.Read();
				if (isEmpty)
					return;
					
				int this_depth = reader.Depth;
				
				// Children at the first child's depth are scanned; nodes that aren't elements with
				// the item name are skipped whole.
				while (reader.Depth == this_depth)
				{
					if (reader.NodeType != XmlNodeType.Element || 
						reader.LocalName != ArrayItem.XName.LocalName)
					{
						reader.Skip();
					}
					else
					{
						ArrayItem.ReadXml(parent, reader);
						
						if (reader.NodeType == XmlNodeType.EndElement)
						{
							reader.Read();
						}
						
					}
				}
			}
			
			protected override string ReadStringValue(System.Xml.XmlReader reader)
			{
				return ElementSerializationMetadata.ReadElementValue(reader);
			}

			private void CreateList(object parent)
			{
				object list = Activator.CreateInstance(this.ArrayItem.Property.PropertyType);
				this.ArrayItem.Property.SetValue(parent, list);
			}

			protected override object GetWriteValue(object parent)
			{
				// Returns the parent, so the null check in WriteXml concerns the owner; ArrayItem
				// fetches the list itself, and a null list leaves an empty wrapper element.
				return parent;
			}

			internal override void WriteXmlNode(XmlWriter writer, object value)
			{
				WriteStartXmlNode(writer);

				this.ArrayItem.WriteXml(value, writer);
				
				WriteEndXmlNode(writer);
			}
		}

        #endregion
	}
}
