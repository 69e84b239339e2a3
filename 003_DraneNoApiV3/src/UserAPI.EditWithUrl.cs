/*
 * Sends a user edit to User/Edit as a POST, or returns the address for it. Both methods copy
 * EditUserRequest's profile fields and the shared client and device fields into a Query through
 * format, and run that Query through api.AppendDefaultParameters. Edit awaits
 * api.InvokeRemoteMethod and reads an EntityResultV3<UserV3> or throws, depending on the status
 * code. GetUrlForEdit passes its Query to api.GetUrl. The two key sets differ: only Edit adds
 * password.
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
        /// Edit an existing user
        /// </summary>
        public async Task<EntityResultV3<UserV3>> Edit(EditUserRequest req = null)
        {

            // With a null request no profile field is copied, so the POST carries an empty Query.
            Query query = new Query();
            if (req != null)
            {
                query["displayname"] = format(req.DisplayName);
                // password is added only here; GetUrlForEdit leaves it out, so its address is not
                // a full copy of what Edit sends.
                query["password"] = format(req.Password);
                // birthdate and gender pass through format like every other field, so their text
                // form is whatever that helper produces.
                query["birthdate"] = format(req.BirthDate);
                query["gender"] = format(req.Gender);
                query["description"] = format(req.Description);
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
             

            // The dictionary returned here is read only by the format and compressed lookups;
            // InvokeRemoteMethod receives query.
            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            // Enum.Parse ignores case, and a value that names no DataFormat member throws
            // ArgumentException, which is caught so the edit still goes out.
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
            // If the text is not true or false in some casing, bool.TryParse fails and bCompressed
            // stays false.
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // Edit is sent as POST, like Follow; the other User calls in these files use GET.
            Raldavan.Common.REST.ApiResult apiResult = await this.api.InvokeRemoteMethod("User/Edit", query, "POST");
            // A 400 or 409 reply is still parsed and returned as EntityResultV3<UserV3>, the same
            // way a 200 is. A 301 or 502 reply is thrown through apiResult.Exception() instead.
            if (
                (apiResult.httpStatusCode >= 100 && apiResult.httpStatusCode < 300)
                ||
                (apiResult.httpStatusCode >= 400 && apiResult.httpStatusCode < 500)
            )
                return apiResult.JsonResult<EntityResultV3<UserV3>>();

            else
                throw apiResult.Exception();
        }




        /// <summary>
        /// Returns the endpoint URL for Edit
        /// </summary>
        public string GetUrlForEdit(EditUserRequest req = null)
        {

            Query query = new Query();
            // A null request yields an address built from an empty Query.
            if (req != null)
            {
                // These are the same keys as in Edit minus password; a field added to Edit needs
                // adding here too if the address should match.
                query["displayname"] = format(req.DisplayName);
                query["birthdate"] = format(req.BirthDate);
                query["gender"] = format(req.Gender);
                query["description"] = format(req.Description);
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

            // api.GetUrl gets the User/Edit path and the Query but not the POST verb that Edit
            // uses.
            string url = api.GetUrl("User/Edit", query);
            return url;
        }
    }
}
