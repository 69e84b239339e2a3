// Left out of the build: GetFollowees(Operation) of another version (ApiResponseWrapper.Operation and a FolloweesResponse constructor that do not exist); TelnezoClient.FollowAndSearch.cs's is built.
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using GalaSoft.MvvmLight.Command;

using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Telnezo.Api.Model;

namespace Telnezo.Api {
    public partial class TelnezoClient : AbstractClient {
        public async Task<FolloweesResponse> GetFollowees(Operation op) {

            var request = await ProcessRequest<Tuple<List<UserCard>, Operation, Operation>>(op, processModel: (json) => {
                
                var followees = new List<UserCard>();
                Operation self = null;

                var jFollowees = (JArray) json["results"]["data"];

                // operations.self is optional. When it is absent, request.Operation is what the
                // response is built on.
                if (json["results"]["operations"]["self"] != null)
                    self = json["results"]["operations"]["self"].ToObject<Operation>();

                foreach (var jFollowee in jFollowees.Children())
                    followees.Add(ObjectFactory.DeserializeJObject<UserCard>((JObject) jFollowee));

                // The third item is always null. The follow-up operation is built after the
                // request instead.
                return new Tuple<List<UserCard>, Operation, Operation>(followees, self, null);
            });

            // The operation handed back always asks for 10 items, whatever limit the first call
            // used.
            var paginatedOp = new Operation(request.Operation);
            var param = new StringBuilder("?");
            param.AppendFormat("limit={0}&", new object[] { 10 });
            param.AppendFormat("before={0}", new object[] { string.Empty });
            paginatedOp.Url = request.Operation.Url + param;

            return new FolloweesResponse(request.Query, paginatedOp, request.Value.Item1);
        }
    }
}
