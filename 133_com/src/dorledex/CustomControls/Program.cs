/*
 * Holds one program entry for a tile view as properties that raise PropertyChanged by name when
 * set: its text, image and video addresses, playback state, a set of flags, a position index, tile
 * size and three brushes. Three constructors fill different subsets, and whatever a constructor
 * skips keeps its field default. State therefore starts as Stopped in all three, because Stopped
 * is the enum's first, zero-valued member. The size and brush fields have initializers that run
 * before any constructor body, so every instance starts with a 173 by 173 tile and the same three
 * initial backgrounds, whichever constructor is used.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Windows.Media;

namespace dorledex.CustomControls
{
	public class Program : INotifyPropertyChanged
	{
		#region Enums
		/// <summary>
		/// Stopped is listed first, so it is the value of any ProgramState field that has not been
		/// assigned.
		/// </summary>
		public enum ProgramState
		{
			Stopped,
			Playing,
			Paused
		}
		#endregion

		#region Properties
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String propertyName)
		{
			// Taken into a local so the null check and the call see the same delegate, even if a
			// handler is removed in between.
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
		private String _programName;
		private String _startTime;
		private String _tileImageUrl;
		private String _videoUrl;
		private ProgramState _state;
		private String _logoImage;
		private Boolean _isPlayable;
		private Boolean _isDownloadable;
		private Boolean _isFolder;
		private Boolean _isPremium;
		private Boolean _isFavorite;
		private Boolean _isRecent;
		private Boolean _isTrial;
		private int _index;

		private int _tileHeight = 173;
		private int _tileWidth = 173;
		/// <summary>
		/// Looked up in the running application's resources when the object is built, so
		/// constructing a Program needs Application.Current to be set; a resource of a type other
		/// than SolidColorBrush makes the cast throw InvalidCastException.
		/// </summary>
		private Brush _descriptionBackground = (SolidColorBrush)(System.Windows.Application.Current.Resources["PhoneAccentBrush"]);
		private Brush _titleBackground = (SolidColorBrush)(System.Windows.Application.Current.Resources["PhoneAccentBrush"]);
		/// <summary>
		/// Unlike the two accent-brush lookups above, this creates a new brush for each instance.
		/// </summary>
		private Brush _iconBackground = new SolidColorBrush(new Color(){R = 232, G = 22, B = 139, A = 255}); // = #FFe8168b
		#endregion

		#region Constructors
		public Program(String title, String description, String tileImageUrl, String videoUrl, String logoImage, Boolean isPlayable, Boolean isDownloadable, Boolean isFolder, Boolean isPremium, Boolean isFavorite, Boolean isRecent)
		{
			this.Title = title;
			this.Description = description;
			this.TileImageUrl = tileImageUrl;
			this.VideoUrl = videoUrl;
			// Setting Stopped here gives the same value the other two constructors get implicitly
			// from the field default.
			this.State = ProgramState.Stopped;
			this.LogoImage = logoImage;
			this.IsPlayable = isPlayable;
			this.IsDownloadable = isDownloadable;
			this.IsFolder = isFolder;
			this.IsPremium = isPremium;
			this.IsFavorite = isFavorite;
			this.IsRecent = isRecent;
		}

		/// <summary>
		/// Leaves Description, the URLs, State and every flag except IsPlayable at their null,
		/// Stopped or false defaults.
		/// </summary>
		public Program(String title, String logoImage, Boolean isPlayable)
		{
			this.Title = title;
			this.LogoImage = logoImage;
			this.IsPlayable = isPlayable;
		}

		/// <summary>
		/// Fills nothing; callers set the properties afterwards, and each setter raises its own
		/// notice.
		/// </summary>
		public Program()
		{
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
		
		public String ProgramName
		{
			get
			{ 
				return _programName; 
			}
			set
			{
				_programName = value;
				NotifyPropertyChanged("ProgramName");
			}
		}

		public String StartTime
		{
			get
			{
				return _startTime;
			}
			set
			{
				_startTime = value;
				NotifyPropertyChanged("StartTime");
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
		
		public ProgramState State
		{
			get
			{ 
				return _state;
			}
			set
			{
				_state = value;
				NotifyPropertyChanged("State");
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
		
		public Boolean IsDownloadable
		{
			get
			{
				return _isDownloadable;
			}
			set
			{
				_isDownloadable = value;
				NotifyPropertyChanged("IsDownloadable");
			}
		}
		
		public Boolean IsFolder
		{
			get
			{
				return _isFolder;
			}
			set
			{
				_isFolder = value;
				NotifyPropertyChanged("IsFolder");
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
		
		public Boolean IsFavorite
		{
			get
			{
				return _isFavorite; 
			}
			set
			{
				_isFavorite = value;
				NotifyPropertyChanged("IsFavorite");
			}
		}

		public Boolean IsRecent
		{
			get
			{
				return _isRecent;
			}
			set
			{
				_isRecent = value;
				NotifyPropertyChanged("IsRecent");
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

		/// <summary>
		/// Index is never set by a constructor and stays 0 until a caller assigns it.
		/// </summary>
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
				NotifyPropertyChanged("Index");
			}
		}

		/// <summary>
		/// TileHeight and TileWidth start at 173 from the field initializers; setting either raises
		/// a notice, so a bound tile can resize.
		/// </summary>
		public int TileHeight
		{
			get
			{
				return _tileHeight;
			}
			set
			{
				_tileHeight = value;
				NotifyPropertyChanged("TileHeight");
			}
		}
		
		public int TileWidth
		{
			get
			{
				return _tileWidth;
			}
			set
			{
				_tileWidth = value;
				NotifyPropertyChanged("TileWidth");
			}
		}
		
		public Brush DescriptionBackground
		{
			get
			{
				return _descriptionBackground;
			}
			set
			{
				_descriptionBackground = value;
				NotifyPropertyChanged("DescriptionBackground");
			}
		}
		
		public Brush TitleBackground
		{
			get
			{
				return _titleBackground;
			}
			set
			{
				_titleBackground = value;
				NotifyPropertyChanged("TitleBackground");
			}
		}
		
		public Brush IconBackground
		{
			get
			{
				return _iconBackground;
			}
			set
			{
				_iconBackground = value;
				NotifyPropertyChanged("IconBackground");
			}
		}
		#endregion
	}
}
