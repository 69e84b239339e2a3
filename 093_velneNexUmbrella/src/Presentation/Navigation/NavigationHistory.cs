/*
 * Keeps an in-memory stack of navigation requests that follows a Frame's page history by handling
 * its Navigating event, and exposes the current and previous entries for binding. Callers can
 * register pending requests beforehand, so that the matching navigation pushes that request object
 * instead of one rebuilt from the URI. SaveState and LoadState turn the stack into an XML list of
 * URIs plus the first entry's entity, and back again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Xml.Linq;
using velneNex.Umbrella.Binding;
using velneNex.Umbrella.Extensions;
using System.Linq.Expressions;

namespace velneNex.Umbrella.Presentation.Navigation
{
	public class NavigationHistory : Bindable
	{
		private List<NavigationRequest> _navigationStack;
		private List<NavigationRequest> _pendingRequests = new List<NavigationRequest>();
		private readonly Frame frame;

		public NavigationHistory(Frame frame)
		{
			this.frame = frame;
			frame.Navigating += Frame_Navigating;
			_navigationStack = new List<NavigationRequest>();
		}

		public void RemovePrevious()
		{			
			// Drops the entry just below the top. It needs at least two entries; with one entry
			// the index is -1 and RemoveAt throws.
			_navigationStack.RemoveAt(_navigationStack.Count - 2);
		}

		public void AddPendingRequest(NavigationRequest request)
		{
			_pendingRequests.Add(request);
		}

		/// <summary>
		/// When set, the next Navigating event is skipped and the flag resets, so one set
		/// suppresses exactly one event.
		/// </summary>
		public bool IgnoreNext { get; set; }

		public NavigationRequest Current
		{
			get
			{
				if (_navigationStack.Count == 0)
					return null;
				return _navigationStack.Last();
			}
		}

		public NavigationRequest Previous
		{
			get
			{
				if (_navigationStack.Count >= 2)
					return _navigationStack[_navigationStack.Count - 2];
				return null;
			}
		}

		public bool HasPrevious
		{
			// Previous is null below two entries, so this is true only when the stack holds two or
			// more.
			get { return !Previous.IsNull(); }
		}

		public ReadOnlyCollection<NavigationRequest> Items
		{
			get { return new ReadOnlyCollection<NavigationRequest>(_navigationStack); }
		}

		private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			if (this.IgnoreNext)
			{
				this.IgnoreNext = false;
				return;
			}
			switch (e.NavigationMode)
			{
				case System.Windows.Navigation.NavigationMode.Back:
					if (_navigationStack.None())
						throw new InvalidOperationException(
							"Cannot navigate back with an empty stack. You may need to register the service for tombstoning support.");
					// Back pops the top entry, so [A, B] becomes [A].
					_navigationStack.RemoveAt(_navigationStack.Count - 1);
					break;
				case System.Windows.Navigation.NavigationMode.New:
				case System.Windows.Navigation.NavigationMode.Forward:
					var uri = frame.UriMapper.SelectOrDefault(mapper => mapper.MapUri(e.Uri), e.Uri);
					// If the mapped URI equals the top entry's URI, nothing is pushed, so repeated
					// events for the same page don't duplicate it.
					if (_navigationStack.Count == 0 || _navigationStack.Last().AsUri() != uri)
					{
						var target = NavigationRequest.FromUri(uri);
						// The match ignores URI fragments. A matched request is removed from the
						// pending list, so each pending request is used once.
						var request = _pendingRequests.FirstOrDefault(r => r.CompareWithoutFragment(target) == 0);
						if (request.IsNull())
							_navigationStack.Add(NavigationRequest.FromUri(uri));
						else
						{
							_pendingRequests.Remove(request);
							this._navigationStack.Add(request);
						}
					}
					break;
			}
			// Raised for every event that isn't skipped, including modes the switch ignores.
			OnPropertyChanged(() => HasPrevious);
		}

		public object SaveState()
		{
			return new Tuple<XElement, object>
				   {
					   T =
						   new XElement("navigationHistory",
										_navigationStack.Select(
											request => new XElement("navigationRequest", request.AsUri()))
							   ),
					   U = _navigationStack.FirstOrDefault().SelectOrDefault(nr => nr.GetEntity())
				   };
		}

		public void LoadState(object state)
		{
			var sig = state as Tuple<XElement, object>;
			// Any state that isn't this tuple type leaves the stack untouched; saved URIs are read
			// back as relative.
			if (!sig.IsNull())
			{
				_navigationStack.Clear();
				sig.T.Elements("navigationRequest")
					.Select(el => NavigationRequest.FromUri(new Uri(el.Value, UriKind.Relative)))
					.ForEach(req => _navigationStack.Add(req));

				sig.U.Maybe(entity => _navigationStack.First().SetEntity(entity));
			}
		}
	}
}
