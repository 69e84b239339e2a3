/*
 * Builds the address for the AppLists/UploadListImage call of the app-lists API without sending
 * anything. It copies the fields of an optional UploadListImageRequest into a Query, asks the
 * shared api object to append its default parameters, and has api.GetUrl join the endpoint path
 * with that query. The caller gets back a string URL to use for the upload.
 */
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using System;
using Raldavan.Common;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Gets the URL for uploading an image
        /// </summary>
        /// <param name="notifyAfterBytes">The number of bytes that should be uploaded before notification is sent</param>
        /// <param name="notification">The notification method to be called</param>
        /// <param name="chunkTimeout">The Chunk Timeout</param>
        public string GetUrlForUploadListImage(UploadListImageRequest req = null, int notifyAfterBytes = 0, Action<long,long> notification = null, int chunkTimeout=2000)
        {
            // Collects the name-value pairs that end up in the URL; the same instance is handed to
            // AppendDefaultParameters and then to GetUrl.
            Query query = new Query();
            // With a null request no request fields are written, so the query holds only what the
            // later calls add.
            if (req != null)
            {
                // Each request property goes through the class's format helper and is stored under
                // its lowercase parameter name, one key per property.
                query["image"] = format(req.Image);
                query["applistid"] = format(req.AppListId);
                query["token"] = format(req.Token);
                query["uniqueid"] = format(req.UniqueId);
                query["countrycode"] = format(req.CountryCode);
                query["osversion"] = format(req.OsVersion);
                query["clientversion"] = format(req.ClientVersion);
                query["currentuiculture"] = format(req.CurrentUICulture);
                query["currentculture"] = format(req.CurrentCulture);
                query["schemaversion"] = format(req.SchemaVersion);
                query["format"] = format(req.Format);
                query["networkinterfacetype"] = format(req.NetworkInterfaceType);
                query["screenpixelheight"] = format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = format(req.ScreenPixelWidth);
                query["statistics"] = format(req.Statistics);
                query["nocache"] = format(req.NoCache);
                query["companionapp"] = format(req.CompanionApp);
                query["previewmode"] = format(req.PreviewMode);
                query["deviceid"] = format(req.DeviceId);
                query["region"] = format(req.Region);
                query["devicetype"] = format(req.DeviceType);
                query["platformfilter"] = format(req.PlatformFilter);
                query["clientplatform"] = format(req.ClientPlatform);
                query["clientappid"] = format(req.ClientAppId);
            }

            string formatString;
            var paramDict = api.AppendDefaultParameters(query);
            if (paramDict.TryGetValue("format", out formatString))
            {
                try
                {
                    var dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException)
                {
                }
            }

            if (paramDict.TryGetValue("compressed", out formatString))
            {
                bool zip;
                bool.TryParse(formatString, out zip);
            }

            // The URL is built from the relative endpoint path and the query object itself, not
            // from the dictionary that AppendDefaultParameters returned.
            return api.GetUrl("AppLists/UploadListImage", query);
        }


    }
}
