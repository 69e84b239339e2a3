/*
 * Wraps a lazily created Geolocator and the map geocoding queries behind a user switch,
 * LocationEnabled, which is saved to isolated storage. The switch gates position tracking, the
 * overload of GetCurrentPosition that takes parameters, reverse geocoding and city lookup. Updates
 * flow from the Geolocator's PositionChanged into this service's own PositionChanged event once
 * StartPositionTracking subscribes. StopPositionTracking unsubscribes and discards the locator, so
 * the next access builds a fresh one with the constant accuracy and threshold. Callback-based
 * geocoding queries are turned into tasks through TaskCompletionSource, and they resolve to null
 * instead of faulting when the switch is off or a result is missing or fails.
 */
using System.Device.Location;
using System.Threading.Tasks;
using Microsoft.Phone.Maps.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Resources;
using Windows.System;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using System;

namespace Telnezo.Services.Location
{
	public class LocationService : ILocationService
	{
		/// <summary>
		/// Minimum movement, in meters, before the Geolocator raises PositionChanged.
		/// </summary>
		private const double MOVEMENTTHRESHOLD = 20;
		private const PositionAccuracy ACCURANCY = PositionAccuracy.High;

		#region IsolatedStorageService

		private readonly IIsolatedStorageService storageService;

		#endregion

		#region Location

		private bool locationEnabled = true;

		private Geolocator locator;

		/// <summary>
		/// Assigning through the property also writes the value back to storage, so the default
		/// true is saved on first run.
		/// </summary>
		public LocationService(IIsolatedStorageService storageService)
		{
			this.storageService = storageService;
			if (this.storageService.ContainsKey(AppResources.Key_locationEnabled))
			{
				LocationEnabled = this.storageService.Load<bool>(AppResources.Key_locationEnabled);
			}
			else
			{
				LocationEnabled = true;
			}
		}

		public PositionStatus Status
		{
			get { return Locator.LocationStatus; }
		}

		public async Task<bool> ShowDeviceDisabled()
		{
			var result = MessageBox.Show(AppResources.VideoRecordingLocationOff, "", MessageBoxButton.OKCancel);

			if (result == MessageBoxResult.OK)
			{
				await Launcher.LaunchUriAsync(new Uri("ms-settings-location:"));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Built on first access and again after StopPositionTracking clears it. Status and both
		/// position queries go through this property, so reading Status can create a locator.
		/// </summary>
		public Geolocator Locator
		{
			get
			{
				if (locator == null)
				{
					locator = new Geolocator();
					locator.DesiredAccuracy = ACCURANCY;
					locator.MovementThreshold = MOVEMENTTHRESHOLD;
				}
				return locator;
			}
		}

		public void StartPositionTracking()
		{
			if (LocationEnabled)
			{

				Locator.PositionChanged += OnLocatorPositionChanged;
			}
		}

		public async Task<Geoposition> GetCurrentPosition()
		{
			Geoposition pos = null;
			IAsyncOperation<Geoposition> positionOperation = null;

			try
			{
				// Accepts a cached fix up to one minute old and waits at most fifteen seconds for
				// a new one. Unlike the overload, this one ignores LocationEnabled.
				positionOperation = Locator.GetGeopositionAsync(TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(15));

				pos = await positionOperation;
			}
			finally
			{
				// Runs whether the await succeeded or threw: an operation still marked Started is
				// cancelled, then it is closed.
				if (positionOperation != null)
				{
					if (positionOperation.Status == AsyncStatus.Started)
					{
						positionOperation.Cancel();
					}
					positionOperation.Close();
				}
			}

			return pos;
		}

		public async Task<Geoposition> GetCurrentPosition(bool isPrecise, TimeSpan maxAge, TimeSpan timeout)
		{
			Geoposition pos = null;
			IAsyncOperation<Geoposition> locAsync = null;

			if (LocationEnabled)
			{
				try
				{
					// The accuracy stays set on the shared locator, so later queries and tracking
					// keep it until the locator is recreated.
					Locator.DesiredAccuracy = isPrecise ? PositionAccuracy.High : PositionAccuracy.Default;

					locAsync = Locator.GetGeopositionAsync(maxAge, timeout);

					pos = await locAsync;
				}
				finally
				{
					if (locAsync != null)
					{
						if (locAsync.Status == AsyncStatus.Started)
						{
							locAsync.Cancel();
						}
						locAsync.Close();
					}
				}
			}

			// Null without touching the locator when LocationEnabled is false.
			return pos;
		}

		/// <summary>
		/// Detaches the handler from the current instance and drops the reference.
		/// </summary>
		public void StopPositionTracking()
		{
			if (locator != null)
			{
				locator.PositionChanged -= OnLocatorPositionChanged;
			}
			locator = null;
		}

		public event PostionChangedHandler PositionChanged;

		public Task<MapAddress> GetMapAddressByGeocoordinates(GeoCoordinate currentPosition)
		{
			var tcsResult = new TaskCompletionSource<MapAddress>();
			if (LocationEnabled)
			{
				var findLocation = new ReverseGeocodeQuery { GeoCoordinate = currentPosition };
				// A null result yields null; an empty result makes First
				// throw and yields null.
				findLocation.QueryCompleted += (e, a) =>
				{
					try
					{
						if (a.Result != null)
						{
							tcsResult.SetResult(a.Result.First().Information.Address);
						}
						else
						{
							tcsResult.SetResult(null);
						}
					}
					catch (Exception ex)
					{
						tcsResult.SetResult(null);
					}
				};
				findLocation.QueryAsync();
			}
			else
			{
				tcsResult.SetResult(null);
			}

			return tcsResult.Task;
		}

		public async Task<string> GetCityByGeocoordinates(GeoCoordinate currentPosition)
		{
			var mapAddress = await GetMapAddressByGeocoordinates(currentPosition);

			if (mapAddress != null)
			{
				return GetLocalizationString(mapAddress);
			}

			return null;
		}

		private void OnLocatorPositionChanged(Geolocator sender, PositionChangedEventArgs args)
		{
			var pct = PositionChanged;
			if (pct != null)
				PositionChanged(args.Position);
		}

		public bool LocationEnabled
		{
			get
			{
				return this.locationEnabled;
			}
			set
			{
				this.locationEnabled = value;
				this.storageService.Save(AppResources.Key_locationEnabled, this.locationEnabled);
			}
		}

		/// <summary>
		/// False only for Disabled; states such as NoData or Initializing still count as enabled.
		/// </summary>
		public bool DeviceLocationEnabled
		{
			get
			{
				return Status != PositionStatus.Disabled;
			}
		}

		#endregion

		public Task<IEnumerable<MapLocation>> GetLocationBySearchTerm(string searchTerm)
		{
			var tcsResult = new TaskCompletionSource<IEnumerable<MapLocation>>();
			// Blank terms and terms of three characters or fewer resolve to null with no query:
			// "Rome" (4) is searched, "NYC" (3) is not.
			if (!string.IsNullOrWhiteSpace(searchTerm) && searchTerm.Length > 3)
			{
				var findLocation = new GeocodeQuery
				{
					GeoCoordinate = new GeoCoordinate(),
					SearchTerm = searchTerm
				};
				findLocation.QueryCompleted += (e, a) =>
				{
					try
					{
						// A null result resolves the returned task to null.
						if (a.Result != null)
						{
							tcsResult.SetResult(a.Result);
						}
						else
						{
							tcsResult.SetResult(null);
						}
					}
					catch
					{
						tcsResult.SetResult(null);
					}
				};
				findLocation.QueryAsync();
			}
			else
			{
				tcsResult.SetResult(null);
			}
			return tcsResult.Task;
		}

		/// <summary>
		/// Takes the first non-empty field in the order neighborhood, district, city, county,
		/// country. For example, no neighborhood, district "X" and city "Y" yields "X". All empty
		/// yields "".
		/// </summary>
		public string GetLocalizationString(MapAddress mapAddress)
		{
			string precision = "";

			if (!string.IsNullOrEmpty(mapAddress.Neighborhood))
			{
				precision = mapAddress.Neighborhood;
			}

			if (string.IsNullOrEmpty(precision) && !string.IsNullOrEmpty(mapAddress.District))
			{
				precision = mapAddress.District;
			}

			if (string.IsNullOrEmpty(precision) && !string.IsNullOrEmpty(mapAddress.City))
			{
				precision = mapAddress.City;
			}

			if (string.IsNullOrEmpty(precision) && !string.IsNullOrEmpty(mapAddress.County))
			{
				precision = mapAddress.County;
			}

			if (string.IsNullOrEmpty(precision) && !string.IsNullOrEmpty(mapAddress.Country))
			{
				precision = mapAddress.Country;
			}

			return precision;
		}
	}
}
