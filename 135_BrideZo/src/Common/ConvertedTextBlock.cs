/*
 * Holds one piece of text together with its tag, class name, font size and font family as a
 * bindable object. Each setter stores and announces a value only when it differs from the current
 * one, raising PropertyChanged with that property's exact name so bound views refresh just the
 * changed member.
 */
using System.ComponentModel;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Runtime.Serialization.Json;
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Media;

using System.Security.Cryptography;
using System.Windows.Resources;
using HtmlAgilityPack;
using Microsoft.Phone.Tasks;
using Windows.Storage;



namespace BrideZo.Common
{
	public class ConvertedTextBlock : INotifyPropertyChanged
	{
		private string _text;
		public string text
		{
			get
			{
				return this._text;
			}
			set
			{
				// Strings compare by content here, so assigning an equal string raises no event;
				// going from null to any string, including empty, does.
				if (value != this._text)
				{
					this._text = value;
					NotifyPropertyChanged("text");
				}
			}
		}

		private string _tag;
		public string tag
		{
			get
			{
				return this._tag;
			}
			set
			{
				if (value != this._tag)
				{
					this._tag = value;
					NotifyPropertyChanged("tag");
				}
			}
		}
		
		private string _classname;
		public string classname
		{
			get
			{
				return this._classname;
			}
			set
			{
				if (value != this._classname)
				{
					this._classname = value;
					NotifyPropertyChanged("classname");
				}
			}
		}

		private double _fontSize;
		public double fontSize
		{
			get
			{
				return this._fontSize;
			}
			set
			{
				// Because NaN never equals itself, assigning NaN raises the event on every set.
				if (value != this._fontSize)
				{
					this._fontSize = value;
					NotifyPropertyChanged("fontSize");
				}
			}
		}

		private FontFamily _fontfamily;
		public FontFamily fontfamily
		{
			get
			{
				return this._fontfamily;
			}
			set
			{
				if (value != this._fontfamily)
				{
					this._fontfamily = value;
					NotifyPropertyChanged("fontfamily");
				}
			}
		}		

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers the event field is null and nothing is raised; the name passed must
		/// match the property name exactly for bindings to pick it up.
		/// </summary>
		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

}
