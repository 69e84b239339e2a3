/*
 * Posts to User/Follow with the request's own query parameters plus its token, and reads a
 * ListResultV3<UserV3>. Unlike the other User calls, it skips api.AppendDefaultParameters.
 * Statuses 100 to 299 and 400 to 499 are parsed, while others throw.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using System.Threading.Tasks;
using System;
 
namespace DraneNo.ApiV3
{
    public partial class UserAPI
    {
        /// <summary>
        /// Follow a list of users.
        /// </summary>
        public async Task<ListResultV3<UserV3>> Follow(MultiUserRequest q = null)
        {

            Query query = new Query();
             

            if (q != null)
            {
                q.AppendDefaultQueryParameters(query);
                // token is written after AppendDefaultQueryParameters has filled the Query.
                query["token"] = format(q.Token);
            }

            ApiResult apiResult = await this.api.InvokeRemoteMethod("User/Follow", query, "POST");
            if ((apiResult.httpStatusCode >= 100 && apiResult.httpStatusCode < 300) || ((apiResult.httpStatusCode >= 400 && apiResult.httpStatusCode < 500)))
                return apiResult.JsonResult<ListResultV3<UserV3>>();
            else
                throw apiResult.Exception();
        }
    }
}
