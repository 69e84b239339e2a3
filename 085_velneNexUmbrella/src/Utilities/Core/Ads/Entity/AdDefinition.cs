/*
 * Ad entity compared by value over Type, ClickUrl and the one field that Type selects:
 * LiteralContent for Text, Image for Image, Content for Xhtml, nothing more for Error. Pixels take
 * part in neither equality nor hashing.
 */
using System;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Utilities.Core.Ads.Entity
{
	public class AdDefinition 
	{
		public AdType Type { get; set; }
		public AdImage Image { get; set; }
		public string[] Pixels { get; set; }
		public string ClickUrl { get; set; }
		public string Content { get; set; }
		public string LiteralContent { get; set; }

		public override int GetHashCode()
		{
			// Fields are combined with XOR; null or whitespace strings and a null Image add
			// nothing, and a None type yields zero.
			int hashCode = 0;
			if ( Type != AdType.None )
			{
				hashCode ^= Type.GetHashCode();
				if ( !string.IsNullOrWhiteSpace( ClickUrl ) )
				{
					hashCode ^= ClickUrl.GetHashCode();
				}
				switch ( Type )
				{
					case AdType.Text:
						if ( !string.IsNullOrWhiteSpace( LiteralContent ) )
						{
							hashCode ^= LiteralContent.GetHashCode();
						}
						break;
					case AdType.Image:
						if ( Image != null )
						{
							hashCode ^= Image.GetHashCode();
						}
						break;
					case AdType.Xhtml:
						if ( !string.IsNullOrWhiteSpace( Content ) )
						{
							hashCode ^= Content.GetHashCode();
						}
						break;
					case AdType.Error:
						break;
				}
			}
			return hashCode;
		}

		public bool Equals(AdDefinition obj)
		{
			// Type and ClickUrl must match before the type-specific field is compared; types with
			// no case below, None among them, compare unequal.
			if (obj == null || Type != obj.Type || ClickUrl != obj.ClickUrl)
			{
				return false;
			}
			switch (Type)
			{
				case AdType.Text:
					return LiteralContent == obj.LiteralContent;

				case AdType.Image:
					// Identical references, both null included, are equal; otherwise
					// AdImage.Equals compares by value.
					if (Image != obj.Image)
					{
						return Image != null && Image.Equals(obj.Image);
					}
					return true;

				case AdType.Xhtml:
					return Content == obj.Content;

				case AdType.Error:
					return true;
			}
			return false;
		}
	
		public override bool Equals(object obj)
		{
			return this.Equals(obj as AdDefinition);
		}

	}
}
