/*
 * Builds request URLs for app-list endpoints and sends requests to them. Each GetUrlFor method
 * copies the fields of an optional request object into a Query under fixed lowercase keys. It
 * passes that query to the shared api object's AppendDefaultParameters, then asks api.GetUrl for
 * the URL of its own fixed path, such as AppLists/Edit. The request methods pair one URL builder
 * with api.RequestAsync and await the typed result, so a request object's fields reach the server
 * only through the query string built from them. A null request adds no keys of its own.
 */
namespace DraneNo.ApiV3
{
    using DraneNo.ApiV3.Converters;
    using DraneNo.WindowsPhone8.Model.Models;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.REST;
    using Raldavan.Common.REST;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;

    public partial class AppListsAPI : DraneNoAPIV3Base
    {
		#region GetUrlFor Methods

		/// <summary>
		/// Accepts several list ids in one call: each id gets its own indexed key, followed by two
		/// paging values for thanks and the block of client and device fields that the other
		/// builders also write.
		/// </summary>
		public string GetUrlForDetails(AppListDetailsRequest req = null)
		{
			Query query = new Query();
			// Two separate null checks let a request whose AppListIds is null still contribute its
			// other fields below, while a null request skips both the id loop and the field block.
			if (req != null && req.AppListIds != null)
			{
				for (int i = 0; i < req.AppListIds.Count; i++)
				{
					// The index in each key is the id's position in the list, so ids 12 and 40
					// become the keys applistids[0] and applistids[1], holding the formatted
					// values of 12 and 40; an empty list adds no id keys.
					query[string.Format("applistids[{0}]", i)] = this.format(req.AppListIds[i]);
				}
			}
			if (req != null)
			{
				// thankspagesize and thankspageindex are the only fields specific to this endpoint
				// beyond the list ids.
				query["thankspagesize"] = this.format(req.ThanksPageSize);
				query["thankspageindex"] = this.format(req.ThanksPageIndex);
				// From token through clientappid, each of the four builders here writes the same
				// 22 keys. A new shared field must be added to all four for it to reach every
				// endpoint.
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			string str = string.Empty;
			Dictionary<string, string> dictionaries = this.api.AppendDefaultParameters(query);
			if (dictionaries.TryGetValue("format", out str))
			{
				try
				{
					DataFormat dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
				}
				catch (ArgumentException argumentException)
				{
				}
			}
			if (dictionaries.TryGetValue("compressed", out str))
			{
				bool flag = false;
				bool.TryParse(str, out flag);
			}
			// Apart from the request fields, the endpoint path passed here is the only value that
			// differs between the builders.
			return this.api.GetUrl("AppLists/Details", query);
		}

		/// <summary>
		/// Names one item by three keys, applistid, publisherid and applistitemid, ahead of the
		/// shared client and device fields.
		/// </summary>
		public string GetUrlForDislikeAppListItem(AppListItemRequest req = null)
		{
			Query query = new Query();
			if (req != null)
			{
				query["applistid"] = this.format(req.AppListId);
				query["publisherid"] = this.format(req.PublisherId);
				query["applistitemid"] = this.format(req.AppListItemId);
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			string str = string.Empty;
			Dictionary<string, string> dictionaries = this.api.AppendDefaultParameters(query);
			if (dictionaries.TryGetValue("format", out str))
			{
				try
				{
					DataFormat dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
				}
				catch (ArgumentException argumentException)
				{
				}
			}
			if (dictionaries.TryGetValue("compressed", out str))
			{
				bool flag = false;
				bool.TryParse(str, out flag);
			}
			// The resulting URL is what DislikeAppListItem sends; nothing else from the request
			// travels with it.
			return this.api.GetUrl("AppLists/DislikeAppListItem", query);
		}

		/// <summary>
		/// Writes the list's editable properties (title, description, private, language, location,
		/// hashtags and platform) before the shared fields. Every one is assigned on each non-null
		/// call, so the set of keys does not depend on which properties the caller filled in.
		/// </summary>
		public string GetUrlForEdit(EditListRequest req = null)
		{
			Query query = new Query();
			if (req != null)
			{
				query["applistid"] = this.format(req.AppListId);
				query["title"] = this.format(req.Title);
				query["description"] = this.format(req.Description);
				query["private"] = this.format(req.Private);
				query["language"] = this.format(req.Language);
				query["location"] = this.format(req.Location);
				query["hashtags"] = this.format(req.HashTags);
				query["platform"] = this.format(req.Platform);
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			string str = string.Empty;
			Dictionary<string, string> dictionaries = this.api.AppendDefaultParameters(query);
			if (dictionaries.TryGetValue("format", out str))
			{
				try
				{
					DataFormat dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
				}
				catch (ArgumentException argumentException)
				{
				}
			}
			if (dictionaries.TryGetValue("compressed", out str))
			{
				bool flag = false;
				bool.TryParse(str, out flag);
			}
			// Edit awaits this URL and expects the updated list back as an AppListV3 entity
			// result.
			return this.api.GetUrl("AppLists/Edit", query);
		}

		/// <summary>
		/// Targets one item of a list through applistid and applistitemid, the second read from the
		/// AppListitemId property, and carries the new comment and url values.
		/// </summary>
		public string GetUrlForEditComment(EditListItemRequest req = null)
		{
			Query query = new Query();
			if (req != null)
			{
				query["applistid"] = this.format(req.AppListId);
				query["applistitemid"] = this.format(req.AppListitemId);
				query["comment"] = this.format(req.Comment);
				query["url"] = this.format(req.Url);
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			string str = string.Empty;
			Dictionary<string, string> dictionaries = this.api.AppendDefaultParameters(query);
			if (dictionaries.TryGetValue("format", out str))
			{
				try
				{
					DataFormat dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
				}
				catch (ArgumentException argumentException)
				{
				}
			}
			if (dictionaries.TryGetValue("compressed", out str))
			{
				bool flag = false;
				bool.TryParse(str, out flag);
			}
			// EditComment sends this URL and reads back only a BaseResultV3.
			return this.api.GetUrl("AppLists/EditComment", query);
		}

		#endregion

		#region Requests

		/// <summary>
		/// The first type argument names the request type, but only the URL is passed. Any field of
		/// AppListItemRequest that GetUrlForDislikeAppListItem does not write into the query never
		/// reaches RequestAsync.
		/// </summary>
		public async Task<BaseResultV3> DislikeAppListItem(AppListItemRequest req = null)
		{
			return await base.api.RequestAsync<AppListItemRequest, BaseResultV3>(this.GetUrlForDislikeAppListItem(req));
		}

		/// <summary>
		/// Same pattern as the other request methods, with the response typed as an entity result
		/// wrapping AppListV3, so a null req still sends a request to the Edit path without
		/// request-specific keys.
		/// </summary>
		public async Task<EntityResultV3<AppListV3>> Edit(EditListRequest req = null)
		{
			return await base.api.RequestAsync<EditListRequest, EntityResultV3<AppListV3>>(this.GetUrlForEdit(req));
		}

		/// <summary>
		/// Uses the URL from GetUrlForEditComment, so changes to which fields are sent belong in
		/// that builder, not here.
		/// </summary>
		public async Task<BaseResultV3> EditComment(EditListItemRequest req = null)
		{
			return await base.api.RequestAsync<EditListItemRequest, BaseResultV3>(this.GetUrlForEditComment(req));
		}

		/// <summary>
		/// Builds its URL with GetUrlForFollow from a MultiListRequest and awaits an
		/// ActivityResultV3, following the same URL-then-request order as the methods above.
		/// </summary>
		public async Task<ActivityResultV3> Follow(MultiListRequest req = null)
		{
			return await base.api.RequestAsync<MultiListRequest, ActivityResultV3>(this.GetUrlForFollow(req));
		}
		#endregion
	}
}
