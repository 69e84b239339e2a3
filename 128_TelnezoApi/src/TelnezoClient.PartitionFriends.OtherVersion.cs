// Left out of the build: PartitionFriendsAsync of another version (its reply's form and a response constructor that PartitionFriendsResponse lacks); TelnezoClient.FriendsAndComments.cs's PartitionFriends is built.
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Telnezo.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Telnezo.Api {
    public partial class TelnezoClient {
        /// <summary>
        ///     Partitions the friends of the user.
        /// </summary>
        /// <param name="user">User to get the friends.</param>
        /// <param name="facebookIds">List of ids of the friends from the Facebook.</param>
        /// <param name="contactEmails">List of emails from the contact list.</param>
        public async Task<PartitionFriendsResponse> PartitionFriendsAsync(UserCard user, IList<string> facebookIds, IList<string> contactEmails) {
            var op = GetOperation("partitionFriends", user.Operations);
            var request = new PartitionFriendsRequest();

            var response =
                await
                ProcessRequest(
                    op,
                    request,
                    json => {
                        var telnezoSubscribers = new List<UserCard>();
                        var facebookSubscribers = new List<UserCard>();
                        var facebookUnsubscribers = new List<string>();
                        var emailTelnezoSubscribers = new List<UserCard>();
                        var emailUnsubscribers = new List<UserCard>();
                        var emailUnsubscriberEmails = new List<string>();
                        var results = json["results"];
                        if (results != null) {
                            // Get telnezo friends
                            var telnezoResults = results["telnezoResults"];
                            if (telnezoResults != null && telnezoResults["friends"] != null) {
                                var friends = (JArray)telnezoResults["friends"];
                                telnezoSubscribers = friends.ToObject<List<UserCard>>();
                            }

                            // Get facebook friends.
                            var facebookResults = results["facebookResults"];
                            if (facebookResults != null) {
                                if (facebookResults["subscribed"] != null) {
                                    var subscribedArray =
                                        (JArray)facebookResults["subscribed"];
                                    facebookSubscribers = subscribedArray.ToObject<List<UserCard>>();
                                }

                                if (facebookResults["missing"] != null) {
                                    facebookUnsubscribers =
                                        ((JArray)facebookResults["missing"]).Select(
                                            j => j.ToString()).ToList();
                                }
                            }

                            // Get the e-mail contacts.
                            var contactResults = results["contactResults"];
                            if (contactResults != null) {
                                if (contactResults["subscribed"] != null) {
                                    var subscribedArray = (JArray)contactResults["subscribed"];
                                    emailTelnezoSubscribers = subscribedArray.ToObject<List<UserCard>>();
                                }

                                if (contactResults["missing"] != null) {
                                    var missingArray = (JArray)contactResults["missing"];
                                    emailUnsubscriberEmails =
                                        missingArray.Select(j => j.ToString()).ToList();
                                }
                            }
                        }

                        return
                            Tuple.Create
                            <IList<UserCard>, IList<UserCard>, IList<string>, IList<UserCard>, IList<UserCard>,
                                IList<string
                                    >>(telnezoSubscribers, facebookSubscribers, facebookUnsubscribers,
                                       emailTelnezoSubscribers, emailUnsubscribers, emailUnsubscriberEmails);
                    });

            var value = response.Value;
            return new PartitionFriendsResponse(response.Query, value.Item1, value.Item2, value.Item3, value.Item4,
                                                value.Item5, value.Item6);
        }
    }
}
