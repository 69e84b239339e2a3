/*
 * Converts cookies to and from XML-serializable objects so they can be saved and restored. Each
 * cookie is copied field by field into SerializableCookie. Cookies are grouped with the absolute
 * URI they belong to in SerializableCookieCollection. The groups are held in
 * SerializableCookieContainer, which rebuilds a URI-to-CookieCollection dictionary on the way
 * back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Api
{
  /// <summary>
  /// Serializable form of a cookie.
  /// </summary>
  [XmlRoot("Cookie", Namespace = "")]
  public class SerializableCookie : Models.CustomXmlSerializable
	{
    public string Comment { get; set; }

    /// <summary>
    /// Holds CommentUri as an absolute string; null or empty means the cookie had no comment URI.
    /// </summary>
    public string CommentUriString { get; set; }

    public bool Discard { get; set; }

    public string Domain { get; set; }

    public bool Expired { get; set; }

    public DateTime Expires { get; set; }

    public bool HttpOnly { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public string Port { get; set; }

    public bool Secure { get; set; }

    public DateTime TimeStamp { get; set; }

    public string Value { get; set; }

    public int Version { get; set; }

    /// <summary>
    /// The XML serializer needs this parameterless constructor.
    /// </summary>
    public SerializableCookie() { }

    public SerializableCookie(Cookie c)
    {
      this.Comment = c.Comment;
      if(c.CommentUri != null)
        this.CommentUriString = c.CommentUri.AbsoluteUri;
      this.Discard = c.Discard;
      this.Domain = c.Domain;
      this.Expired = c.Expired;
      this.Expires = c.Expires;
      this.HttpOnly = c.HttpOnly;
      this.Name = c.Name;
      this.Path = c.Path;
      this.Port = c.Port;
      this.Secure = c.Secure;
      this.TimeStamp = c.TimeStamp;
      this.Value = c.Value;
      this.Version = c.Version;
    }

    public void AddToCollection(CookieCollection collection)
    {
			// TimeStamp is not copied back because Cookie.TimeStamp has no setter, so a restored
			// cookie gets the time it was rebuilt.
			Cookie cookie = new Cookie()
			{
				Comment = this.Comment,
				Discard = this.Discard,
				Domain = this.Domain,
				Expired = this.Expired,
				Expires = this.Expires,
				HttpOnly = this.HttpOnly,
				Name = this.Name,
				Path = this.Path,
				Port = this.Port,
				Secure = this.Secure,
				Value = this.Value,
				Version = this.Version
			};
      if(!String.IsNullOrEmpty(this.CommentUriString))
        cookie.CommentUri = new Uri(this.CommentUriString, UriKind.Absolute);
			// CookieCollection.Add replaces an existing cookie with the same name, domain and
			// path, so for duplicates only the last one is kept.
			collection.Add(cookie);
    }
  }

  [XmlRoot("CookieCollection", Namespace = "")]
  public class SerializableCookieCollection : Models.CustomXmlSerializable
	{
    public string UriString { get; set; }
    [XmlArray("Cookies")]
    [XmlArrayItem("Cookie")]
    public List<SerializableCookie> Cookies { get; set; }

    public SerializableCookieCollection()
    {
      this.Cookies = new List<SerializableCookie>();
    }

    public SerializableCookieCollection(Uri uri, CookieCollection collection)
      : this()
    {
      this.UriString = uri.AbsoluteUri;
			// A null collection yields an entry with the URI and an empty cookie list rather than
			// an error.
			if(collection == null)
				return;
			// The cast in the loop body is needed because CookieCollection enumerates its items as
			// object.
			foreach(var cookie in collection)
				this.Cookies.Add(new SerializableCookie((Cookie)cookie));
    }

    public CookieCollection ToCookieCollection()
    {
      var collection = new CookieCollection();
			foreach(var serializableCookie in this.Cookies)
			{
				serializableCookie.AddToCollection(collection);
			}
      return collection;
    }
  }

  [XmlRoot("CookieContainer", Namespace = "")]
  public class SerializableCookieContainer : Models.CustomXmlSerializable
	{
    [XmlArray("CookieCollections")]
    [XmlArrayItem("CookieCollection")]
    public List<SerializableCookieCollection> CookieCollections
    {
      get;
      set;
    }

    public SerializableCookieContainer()
    {
      this.CookieCollections = new List<SerializableCookieCollection>();
    }

    /// <summary>
    /// Each dictionary entry becomes one collection, keyed by the absolute form of its URI.
    /// </summary>
    public SerializableCookieContainer(Dictionary<Uri, CookieCollection> collections)
      : this()
    {
			foreach(var item in collections)
			{
				this.CookieCollections.Add(new SerializableCookieCollection(item.Key, item.Value));
			}
    }

    public Dictionary<Uri, CookieCollection> ToCookieCollections()
    {
      var collections = new Dictionary<Uri, CookieCollection>();
			foreach(var serializableCookieCollection in this.CookieCollections)
			{
				// UriString must be absolute or the Uri constructor throws, and two entries with
				// the same URI make Add throw.
				collections.Add(new Uri(serializableCookieCollection.UriString, UriKind.Absolute), serializableCookieCollection.ToCookieCollection());
			}
      return collections;
    }
  }
}
