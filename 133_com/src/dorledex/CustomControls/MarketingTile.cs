/*
 * Holds the text, image addresses and flags for one marketing tile as a bindable object. Every
 * property setter stores its value and then raises PropertyChanged with the property's name, so a
 * bound view refreshes. The four constructors differ only in which fields they fill. The shorter
 * ones set VideoUrl and LogoImage to null and IsPlayable to false. TileImage, IsPremium and
 * IsTrial are never set by a constructor, so they start as null and false until a caller assigns
 * them.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace dorledex.CustomControls
{
	public class MarketingTile : INotifyPropertyChanged
	{
		#region Properties
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String propertyName)
		{
			// Copying the event to a local first means a subscriber removed on another thread,
			// between the null check and the call, cannot leave a null delegate to be invoked.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Member Variables
		private String _title;
		private String _description;
		private String _tileImageUrl;
		/// <summary>
		/// Holds a loaded image for the tile; it is kept apart from TileImageUrl, and no code here
		/// fills it from that address.
		/// </summary>
		private BitmapImage _tileImage;
		private String _videoUrl;
		private String _logoImage;
		private Boolean _isPlayable;
		private Boolean _isPremium;
		private Boolean _isTrial;
		#endregion

		#region Constructors
		/// <summary>
		/// Each constructor assigns through the properties, so each assignment raises
		/// PropertyChanged; nothing can have subscribed yet, so those notices reach no handler.
		/// </summary>
		public MarketingTile(String title, String description, String tileImageUrl, String videoUrl, String logoImage)
		{
			this.Title = title;
			this.Description = description;
			this.TileImageUrl = tileImageUrl;
			this.VideoUrl = videoUrl;
			this.LogoImage = logoImage;
			this.IsPlayable = false;
		}

		public MarketingTile(String title, String description, String tileImageUrl, String videoUrl, String logoImage, Boolean isPlayable)
		{
			this.Title = title;
			this.Description = description;
			this.TileImageUrl = tileImageUrl;
			this.VideoUrl = videoUrl;
			this.LogoImage = logoImage;
			this.IsPlayable = isPlayable;
		}

		public MarketingTile(String title, String description, String tileImageUrl, Boolean isPlayable)
		{
			this.Title = title;
			this.Description = description;
			this.TileImageUrl = tileImageUrl;
			this.VideoUrl = null;
			this.LogoImage = null;
			this.IsPlayable = isPlayable;
		}

		public MarketingTile(String title, String description, String tileImageUrl)
		{
			this.Title = title;
			this.Description = description;
			this.TileImageUrl = tileImageUrl;
			this.VideoUrl = null;
			this.LogoImage = null;
			this.IsPlayable = false;
		}
		#endregion

		#region Getters/Setters
		public String Title
		{
			get
			{ 
				return _title; 
			}
			set
			{
				// Setters raise the event even when the new value equals the old one, so assigning
				// the same title again still makes bindings re-read it.
				_title = value;
				NotifyPropertyChanged("Title");
			}
		}

		public String Description
		{
			get
			{ 
				return _description; 
			}
			set
			{
				_description = value;
				NotifyPropertyChanged("Description");
			}
		}

		public String TileImageUrl
		{
			get
			{ 
				return _tileImageUrl; 
			}
			set
			{
				_tileImageUrl = value;
				NotifyPropertyChanged("TileImageUrl");
			}
		}

		public BitmapImage TileImage
		{
			get
			{
				return _tileImage;
			}
			set
			{
				_tileImage = value;
				NotifyPropertyChanged("TileImage");
			}
		}

		public String VideoUrl
		{
			get
			{ 
				return _videoUrl; 
			}
			set
			{
				_videoUrl = value;
				NotifyPropertyChanged("VideoUrl");
			}
		}

		public String LogoImage
		{
			get
			{ 
				return _logoImage; 
			}
			set
			{
				_logoImage = value;
				NotifyPropertyChanged("LogoImage");
			}
		}

		public Boolean IsPlayable
		{
			get
			{
				return _isPlayable;
			}
			set
			{
				_isPlayable = value;
				NotifyPropertyChanged("IsPlayable");
			}
		}

		public Boolean IsPremium
		{
			get
			{
				return _isPremium;
			}
			set
			{
				_isPremium = value;
				NotifyPropertyChanged("IsPremium");
			}
		}

		public Boolean IsTrial
		{
			get
			{
				return _isTrial;
			}
			set
			{
				_isTrial = value;
				NotifyPropertyChanged("IsTrial");
			}
		}
		#endregion
	}
}
