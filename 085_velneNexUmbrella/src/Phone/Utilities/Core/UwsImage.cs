/*
 * Builds a URI for a rendered image through a fluent API. Each setter changes one field and
 * returns the same instance. The implicit conversion to Uri builds the scheme, port, path and
 * query from whatever state exists at that moment. Defaults are a 336x336 PNG over plain HTTP.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace velneNex.Umbrella.Phone.Utilities.Core
{
	public class UwsImage
	{
		private readonly string _layoutName;
		private readonly Version _version;

		/// <summary>
		/// Query parameters by name; setting the same name twice keeps the last value.
		/// </summary>
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(4);
		private bool _isSecure;

		private int _width = 336;
		private int _height = 336;
		private string _format = "png";

		public UwsImage(string layoutName, Version version)
		{
			_layoutName = layoutName;
			_version = version;
		}

		public UwsImage Param(string name, object value)
		{
			// A null value is stored as an empty string, so the parameter still appears in the
			// query as "name=".
			_values[name] = (value ?? "").ToString();
			return this;
		}

		public UwsImage JpegFormat()
		{
			_format = "jpeg";
			return this;
		}

		public UwsImage PngFormat()
		{
			_format = "png";
			return this;
		}

		public UwsImage Secure(bool isSecure = true)
		{
			_isSecure = isSecure;
			return this;
		}

		public UwsImage Resolution(int width, int height)
		{
			_width = width;
			_height = height;
			return this;
		}

		public UwsImage MediumTile()
		{
			_width = 336;
			_height = 336;
			return this;
		}

		public UwsImage WideTile()
		{
			_width = 691;
			_height = 336;
			return this;
		}

		public static implicit operator Uri(UwsImage uwsImage)
		{
			string uriScheme = uwsImage._isSecure ? "https" : "http";
			int uriPort = uwsImage._isSecure ? 443 : 80;
			// For layout "clock", version 2.1.0, WideTile and JpegFormat, the path is
			// /1.0/image/clock/2.1/691x336.jpeg, since ToString(2) keeps only major and minor.
			string uriPath = string.Format(CultureInfo.InvariantCulture,
				"/1.0/image/{0}/{1}/{2}x{3}.{4}",
				uwsImage._layoutName, uwsImage._version.ToString(2), uwsImage._width, uwsImage._height, uwsImage._format);
			// Each key and value is URL-encoded separately and the pairs are joined with "&"; with
			// no parameters the query stays empty.
			string uriQuery = string.Join("&", uwsImage._values.Select(kvp => HttpUtility.UrlEncode(kvp.Key) + "=" + HttpUtility.UrlEncode(kvp.Value)));

			var uriBuilder = new UriBuilder(uriScheme, "images.tilerender.example", uriPort, uriPath) { Query = uriQuery };
			Uri uri = uriBuilder.Uri;
			return uri;
		}
	}
}
