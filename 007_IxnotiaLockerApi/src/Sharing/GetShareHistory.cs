/*
 * Collects the share history for every origin by fetching it page by page; GetAllShareHistory
 * creates and executes one operation per page and gathers each page result until the summed item
 * counts reach the total the server reports. Results are not cached, and a failed page throws with
 * the error code and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    /// <summary>
    /// Gets a list of share History.
    /// </summary>
    public class GetShareHistory : GetPagedList<ShareHistoryResponse>
    {
        /// <summary>
        /// Constructor for GetShareHistory.
        /// </summary>
        public GetShareHistory()
            : base(Endpoints.cdash)
        {
        }

        /// <summary>
        /// See <see cref="Operation.OperationPath" />
        /// </summary>
        protected override string OperationPath
        {
            get { return "service/share/1/shareHistory/from/ALL"; }
        }

        /// <summary>
        /// See <see cref="Operation.GetIsCacheable"/>.
        /// </summary>
        /// <returns></returns>
        protected override bool GetIsCacheable()
        {
            return false;
        }

        /// <summary>
        /// Gets all share history pages from the server
        /// </summary>
        /// <returns>The list of share history pages</returns>
        public static async Task<List<ShareHistoryResponse>> GetAllShareHistory()
        {

            var returnList = new List<ShareHistoryResponse>();
            // Marker is a page number that starts at 1 and goes up by one per page, not an item
            // offset.
            var marker = 1;
            var count = 0;
            const int limit = 10;
            do
            {
                var op = new GetShareHistory {Marker = marker, Limit = limit};

                await op.Execute();
                if (op.Succeeded == true)
                {
                    returnList.Add(op.Result);
                    marker = marker + 1;
                    // Example: Total 25 with limit 10 gives pages 1, 2 and 3 with counts 10, 10
                    // and 5; count reaches 25, which is not greater than Total, so three pages are
                    // returned.
                    count = count + op.Result.Count;
                    if (op.Succeeded == true && op.Result.Total > count)
                    {
                        // Inside the do-while this jumps to the always-true condition and fetches
                        // the next page.
                        continue;
                    }
                }
                // Reached either after a failed page or once every item is counted; only a failure
                // throws.
                if (op.Succeeded != true)
                {
                    string retvalue = "Error: GetShareHistory";
                    if (op.Error != null)
                    {
                        retvalue += ": " + op.Error.Code + ": " + op.Error.Message;
                    }
                    throw new Exception(retvalue);
                }
                return returnList;
            } while (true);
        }
    }
}
