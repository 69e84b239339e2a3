/*
 * Holds one guide cell for a video-on-demand list as a bindable object with no explicit
 * constructor, so it is built empty and filled through its setters. Each of the three Boolean
 * badge properties also drives a read-only Visibility property. Its setter stores the flag and
 * raises the flag's notice. It then sets the matching Visibility field to Visible for true or
 * Collapsed for false, and raises the Visibility property's notice. The id property is the only
 * one whose setter raises no notice.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Windows;

namespace dorledex.CustomControls
{
	public class Show : INotifyPropertyChanged
	{
		#region Properties
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#region Member Variables
		private String _title;
		private int _index;
		private String _vod_guide_cell_title;
		private String _vod_guide_cell_subtitle;
		private String _vod_guide_cell_thumb;
		private Boolean _vod_guide_cell_premium_badge;
		/// <summary>
		/// Until the matching Boolean setter runs, each Visibility field holds the enum's default,
		/// Visible, so a badge shows even though its flag reads false.
		/// </summary>
		private Visibility _vod_guide_cell_premium_badge_visibility;
		private Boolean _vod_guide_cell_trial_badge;
		private Visibility _vod_guide_cell_trial_badge_visibility;
		private Boolean _vod_guide_cell_play;
		private Visibility _vod_guide_cell_play_visibility;
		private String _id;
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

		public String vod_guide_cell_title
		{
			get
			{
				return _vod_guide_cell_title;
			}
			set	
			{
				_vod_guide_cell_title = value;
				NotifyPropertyChanged("vod_guide_cell_title");
			}
		}

		public String vod_guide_cell_subtitle
		{
			get
			{
				return _vod_guide_cell_subtitle;
			}
			set	
			{
				_vod_guide_cell_subtitle = value;
				NotifyPropertyChanged("vod_guide_cell_subtitle");
			}
		}

		public String vod_guide_cell_thumb
		{
			get
			{
				return _vod_guide_cell_thumb;
			}
			set	
			{
				_vod_guide_cell_thumb = value;
				NotifyPropertyChanged("vod_guide_cell_thumb");
			}
		}

		public Boolean vod_guide_cell_premium_badge
		{
			get
			{
				return _vod_guide_cell_premium_badge;
			}
			set	
			{
				_vod_guide_cell_premium_badge = value;
				NotifyPropertyChanged("vod_guide_cell_premium_badge");
				// The Visibility field is updated after the flag's notice, so a handler of that
				// first notice still reads the old visibility; it is current only once the second
				// notice is raised.
				if (_vod_guide_cell_premium_badge)
				{
					_vod_guide_cell_premium_badge_visibility = Visibility.Visible;
				}
				else
				{
					_vod_guide_cell_premium_badge_visibility = Visibility.Collapsed;
				}
				NotifyPropertyChanged("vod_guide_cell_premium_badge_visibility");
			}
		}

		/// <summary>
		/// There is no setter, so this value changes only through vod_guide_cell_premium_badge,
		/// which keeps the two in step.
		/// </summary>
		public Visibility vod_guide_cell_premium_badge_visibility
		{
			get
			{
				return _vod_guide_cell_premium_badge_visibility;
			}
		}

		public Boolean vod_guide_cell_trial_badge
		{
			get
			{
				return _vod_guide_cell_trial_badge;
			}
			set	
			{
				_vod_guide_cell_trial_badge = value;
				NotifyPropertyChanged("vod_guide_cell_trial_badge");
				if (_vod_guide_cell_trial_badge)
				{
					_vod_guide_cell_trial_badge_visibility = Visibility.Visible;
				}
				else
				{
					_vod_guide_cell_trial_badge_visibility = Visibility.Collapsed;
				}
				NotifyPropertyChanged("vod_guide_cell_trial_badge_visibility");
			}
		}
		
		public Visibility vod_guide_cell_trial_badge_visibility
		{
			get
			{
				return _vod_guide_cell_trial_badge_visibility;
			}
		}
		
		public Boolean vod_guide_cell_play
		{
			get
			{
				return _vod_guide_cell_play;
			}
			set	
			{
				_vod_guide_cell_play = value;
				NotifyPropertyChanged("vod_guide_cell_play");
				if (_vod_guide_cell_play)
				{
					_vod_guide_cell_play_visibility = Visibility.Visible;
				}
				else
				{
					_vod_guide_cell_play_visibility = Visibility.Collapsed;
				}
				NotifyPropertyChanged("vod_guide_cell_play_visibility");
			}
		}
		
		public Visibility vod_guide_cell_play_visibility
		{
			get
			{
				return _vod_guide_cell_play_visibility;
			}
		}

		public String id
		{
			get
			{
				return _id;
			}
			// Assigning id raises no PropertyChanged, so a view bound to it will not refresh when
			// it changes.
			set	
			{
				_id = value;
			}
		}

		#endregion
	}
}
