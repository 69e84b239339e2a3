using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json.Linq;
using Raldavan.Common.REST;
using Microsoft.Phone.Info;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
namespace DraneNo.ApiV3
{
	/// <summary>
	/// This class holds a Generic result as Result property for a completed call. It also holds additional information in DebugInfo property
	/// </summary>
	/// <typeparam name="T">Type of expected result</typeparam>
	public class CallCompletedEventArgs<T>
	{
		/// <summary>
		/// This object holds the result of the API call.
		/// </summary>
		public T Result { get; set; }

		/// <summary>
		/// This object contains additional information like http status code, raw json response, etc.
		/// </summary>
		public string DebugInfo { get; set; }
	}

	/// <summary>
	/// This class is the base class for DraneNo API version 3 which encapsulated REST calls to DraneNo servers.
	/// </summary>
	public abstract class DraneNoAPIV3Base
	{
		/// <summary>
		/// A protected IApi object to make the HTTP calls
		/// </summary>
		protected IApi api;

		/// <summary>
		/// Make the internal IApi object publicly visible 
		/// </summary>
		public IApi InnerApi { get { return api; } }

		/// <summary>
		/// Common parameters to be sent by all API calls
		/// </summary>
		public Dictionary<string, string> DefaultParameters { get { return api.DefaultQuery; } }

		/// <summary>
		/// Constructor for DraneNoAPIV3
		/// </summary>
		/// <param name="api">An object which implements IApi interface to perform HTTP calls.</param>
		public DraneNoAPIV3Base(IApi api)
		{
			// The IApi is held as given and never replaced, so every sub API and DefaultParameters
			// act on this same object; a null here only fails later, when a call or
			// DefaultParameters first touches it.
			this.api = api;
		}

		/// <summary>
		/// A helper function to use while building the REST paths.
		/// </summary>
		/// <param name="obj">any object</param>
		protected string format(object obj)
		{
			// Null becomes an empty string, so a missing path segment yields an empty piece
			// instead of an exception; callers building paths get "a//b" style gaps rather than a
			// crash.
			return (obj != null ? obj.ToString() : string.Empty);
		}

		/// <summary>
		/// Reads a service answer as T: the answer itself, or, when the answer wraps it, the item
		/// inside the container.
		/// </summary>
		protected T DeserializeResult<T>(string result, string container, string item)
		{
			JToken answer = JToken.Parse(result);
			JToken wrapped = answer.SelectToken(container + "." + item);
			return SerializationHelper.Deserialize<T>((wrapped ?? answer).ToString(), DataFormat.Json);
		}
	}

	/// <summary>
	/// This class encapsulates the sub API classes for different domains in DraneNo API v3
	/// </summary>
	public class DraneNoAPIV3 : DraneNoAPIV3Base
	{
		/// <summary>
		/// Home APIs
		/// </summary>
		public readonly HomeAPI Home;

		/// <summary>
		/// Applications APIs
		/// </summary>
		public readonly ApplicationsAPI Applications;

		/// <summary>
		/// User APIs
		/// </summary>
		public readonly UserAPI User;

		/// <summary>
		/// AppLists APIs
		/// </summary>
		public readonly AppListsAPI AppLists;

		/// <summary>
		/// Search APIs
		/// </summary>
		public readonly SearchAPI Search;

		/// <summary>
		/// Settings APIs
		/// </summary>
		public readonly SettingsAPI Settings;

		/// <summary>
		/// Discover APIs
		/// </summary>
		public readonly DiscoverAPI Discover;

		/// <summary>
		/// Companion APIs
		/// </summary>
		public readonly CompanionAPI Companion;

		/// <summary>
		/// Stats APIs
		/// </summary>
		public readonly StatsAPI Stats;

		/// <summary>
		/// Comments APIs
		/// </summary>
		public readonly CommentsAPI Comments;

		/// <summary>
		/// Notification APIs
		/// </summary>
		public readonly NotificationAPI Notification;

		/// <summary>
		/// Social APIs
		/// </summary>
		public readonly SocialAPI Social;

		/// <summary>
		/// Leaderboard APIs
		/// </summary>
		public readonly LeaderboardAPI Leaderboard;

		/// <summary>
		/// Device APIs
		/// </summary>
		public readonly DeviceAPI Device;

		/// <summary>
		/// Share APIs
		/// </summary>
		public readonly ShareAPI Share;

		/// <summary>
		/// Spotlight APIs
		/// </summary>
		public readonly SpotlightAPI Spotlight;

		/// <summary>
		/// All sixteen sub APIs receive the same IApi instance, so they share one HTTP caller and
		/// one DefaultQuery dictionary. Changing DefaultParameters after construction therefore
		/// affects every area at once.
		/// </summary>
		public DraneNoAPIV3(IApi api)
			: base(api)
		{
			// The fields are readonly and set only here, so the set of areas is fixed for the
			// lifetime of this object; adding an area means adding both a field and a line in this
			// list.
			Home = new HomeAPI(api);
			Applications = new ApplicationsAPI(api);
			User = new UserAPI(api);
			AppLists = new AppListsAPI(api);
			Search = new SearchAPI(api);
			Settings = new SettingsAPI(api);
			Discover = new DiscoverAPI(api);
			Companion = new CompanionAPI(api);
			Stats = new StatsAPI(api);
			Comments = new CommentsAPI(api);
			Notification = new NotificationAPI(api);
			Social = new SocialAPI(api);
			Leaderboard = new LeaderboardAPI(api);
			Device = new DeviceAPI(api);
			Share = new ShareAPI(api);
			Spotlight = new SpotlightAPI(api);
		}
	}
}
