using System;
using System.Collections.Generic;
using System.Linq;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Navigation
{
	/// <summary>
	/// A page address split into its page name, its query parameters and its fragment, with the
	/// entity handed to the page in memory.
	/// </summary>
	public class NavigationRequest
	{
		private object _entity;

		private NavigationRequest(string pageName, IEnumerable<KeyValuePair<string, string>> parameters, string fragment)
		{
			PageName = pageName;
			Parameters = parameters.ToList();
			Fragment = fragment;
		}

		public string PageName { get; private set; }

		public List<KeyValuePair<string, string>> Parameters { get; private set; }

		public string Fragment { get; private set; }

		public static NavigationRequest FromUri(string uri)
		{
			return FromUri(new Uri(uri, UriKind.RelativeOrAbsolute));
		}

		public static NavigationRequest FromUri(Uri uri)
		{
			var text = uri.OriginalString;
			string fragment = null;
			var hash = text.IndexOf('#');
			if (hash >= 0)
			{
				fragment = text.Substring(hash + 1);
				text = text.Substring(0, hash);
			}
			var question = text.IndexOf('?');
			var pageName = Uri.UnescapeDataString(question >= 0 ? text.Substring(0, question) : text);
			return new NavigationRequest(pageName, uri.GetParameters(), fragment);
		}

		public void SetEntity(object entity)
		{
			_entity = entity;
		}

		public object GetEntity()
		{
			return _entity;
		}

		/// <summary>
		/// Compares page name and parameters, in order, ignoring the fragment; 0 means the same.
		/// </summary>
		public int CompareWithoutFragment(NavigationRequest other)
		{
			return string.CompareOrdinal(AsUri(false).OriginalString, other.AsUri(false).OriginalString);
		}

		public Uri AsUri()
		{
			return AsUri(true);
		}

		private Uri AsUri(bool withFragment)
		{
			var text = PageName;
			if (Parameters.Any())
			{
				text += "?" + UriFactory.CreateUrlEncodedParameters(Parameters);
			}
			if (withFragment && Fragment != null)
			{
				text += "#" + Fragment;
			}
			return new Uri(text, UriKind.RelativeOrAbsolute);
		}

		public override string ToString()
		{
			return AsUri().OriginalString;
		}
	}
}
