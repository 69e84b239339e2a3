/*
 * Image part of an ad, compared by value over Width, Height, Uri and AlternateText, which lets
 * AdDefinition match images that are distinct objects.
 */
using System;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Utilities.Core.Ads.Entity
{
	public class AdImage
	{
		public int? Width { get; set; }
		public int? Height { get; set; }
		public string Uri { get; set; }
		public string AlternateText { get; set; }

		public override bool Equals( object obj )
		{
			return this.Equals( obj as AdImage );
		}

		public bool Equals(AdImage obj)
		{
			return obj != null && Width == obj.Width && Height == obj.Height && Uri == obj.Uri && AlternateText == obj.AlternateText;
		}

		public override int GetHashCode()
		{
			// A null Width or Height hashes to zero; null or whitespace strings are left out of
			// the XOR.
			int hashCode = Width.GetHashCode();
			hashCode ^= Height.GetHashCode();
			if ( !string.IsNullOrWhiteSpace( Uri ) )
			{
				hashCode ^= Uri.GetHashCode();
			}
			if ( !string.IsNullOrWhiteSpace( AlternateText ) )
			{
				hashCode ^= AlternateText.GetHashCode();
			}
			return hashCode;
		}
	}
}
