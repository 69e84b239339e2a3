/*
 * Builds the User/Delete call from a DeleteUserRequest and either sends it or returns its address.
 * Both methods copy the request fields into a Query through format, pass that Query to
 * api.AppendDefaultParameters, and look up format and compressed in the dictionary it returns.
 * Delete then awaits api.InvokeRemoteMethod with GET and turns the reply into a BaseResultV3 or a
 * thrown exception, depending on the status code. GetUrlForDelete instead hands the Query to
 * api.GetUrl and makes no request.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
 
namespace DraneNo.ApiV3
{
    public partial class UserAPI
    {
        /// <summary>
        /// Delete an existing user
        /// </summary>
        public async Task<BaseResultV3> Delete(DeleteUserRequest req = null)
        {

            // With a null request nothing is copied, so the Query handed to
            // AppendDefaultParameters and InvokeRemoteMethod is empty.
            Query query = new Query();
            if (req != null)
            {
                // Each value goes through the format helper before it is stored, so the Query
                // holds that helper's string forms under lower-case parameter names.
                query["userid"] = format(req.UserId);
                // deleterequest is sent here and is also added to the address built by
                // GetUrlForDelete.
                query["deleterequest"] = format(req.DeleteRequest);
                // From token to clientappid the keys are the same client and device set that
                // Details, Edit and Feed also send.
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
             

            // The returned dictionary is read only by the two lookups below; InvokeRemoteMethod is
            // later given query itself.
            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            // Enum.Parse with ignoreCase true accepts a DataFormat name in any casing. Text that
            // matches no name throws ArgumentException, which the empty catch absorbs so the call
            // continues.
            if (parsedQuery.TryGetValue("format", out str_format))
            {
                try
                {
                    DraneNo.WindowsPhone8.Model.REST.DataFormat eFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)
                            Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), str_format, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string str_compressed;
            // bool.TryParse accepts true or false in any casing; for any other text, such as 1, it
            // leaves bCompressed false.
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // Delete goes out as GET, like Details and Feed; Edit and Follow use POST.
            Raldavan.Common.REST.ApiResult apiResult = await this.api.InvokeRemoteMethod("User/Delete", query, "GET");
            // Statuses 100 to 299 and 400 to 499 are both read as a BaseResultV3, so a 404 comes
            // back as a result object that the caller must inspect. Statuses 300 to 399, 500 and
            // above, and anything under 100 are thrown through apiResult.Exception(), so a 503
            // raises.
            if (
                (apiResult.httpStatusCode >= 100 && apiResult.httpStatusCode < 300)
                ||
                (apiResult.httpStatusCode >= 400 && apiResult.httpStatusCode < 500)
            )
                return apiResult.JsonResult<BaseResultV3>();

            else
                throw apiResult.Exception();
        }




        /// <summary>
        /// Returns the endpoint URL for Delete
        /// </summary>
        public string GetUrlForDelete(DeleteUserRequest req = null)
        {

            // The address is built from the same fields as Delete.
            Query query = new Query();
            // Only the address is built here; with a null request the Query given to api.GetUrl is
            // empty.
            if (req != null)
            {
                query["userid"] = format(req.UserId);
                query["deleterequest"] = format(req.DeleteRequest);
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

            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            if (parsedQuery.TryGetValue("format", out str_format))
            {
                try
                {
                    DraneNo.WindowsPhone8.Model.REST.DataFormat eFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)
                            Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), str_format, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string str_compressed;
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // api.GetUrl receives the path and the query but no verb, so the address alone does
            // not tell a caller that Delete uses GET.
            string url = api.GetUrl("User/Delete", query);
            return url;
        }
    }
}
