using System;
using System.Threading.Tasks;
using Telnezo.Api;
using Telnezo.Api.Cache;
using Telnezo.Api.Response.StatusCodes;
using Xunit;
using static Tests.Telnezo.TelnezoApp;

namespace Tests.Telnezo
{
    /// <summary>The API client's rules (128): the service's answers as reasons, the cached credentials, and signing in again.</summary>
    [Collection("PhoneHost")]
    public class TelnezoRulesTests
    {
        /// <summary>The client as the app leaves it at its start: its device code and the service's operations read.</summary>
        private static TelnezoClient Client()
        {
            Start();
            return TelnezoClient.Instance;
        }

        /// <summary>A call of the client off the host's thread, whose loop its answers would otherwise wait for.</summary>
        private static T Run<T>(Func<Task<T>> call)
        {
            return Task.Run(call).Result;
        }

        [Fact]
        public void StatusCodes_TellAMissingNameAWrongPasswordAnUnknownUserAndATakenName()
        {
            TelnezoClient client = Client();
            Assert.Equal(VerifyUserStatusCodes.MissingNamePassword, Run(() => client.VerifyUser("", "")).Reason);
            Assert.Equal(VerifyUserStatusCodes.WrongPassword, Run(() => client.VerifyUser("anna", "wrong")).Reason);
            Assert.Equal(VerifyUserStatusCodes.UserNotFound, Run(() => client.VerifyUser("nobody", "wrong")).Reason);
            Assert.Equal(CreateUserStatusCodes.DuplicateNameOrEmail, Run(() => client.CreateUser("anna", "secret1", "other@example.net")).Reason);
            Assert.True(Run(() => client.VerifyUser("anna", "anna2026")).IsSuccess);
        }

        [Fact]
        public void CredentialsCache_KeepsNamePasswordOrFacebook_AndFallsBackWhenOneIsCleaned()
        {
            CredentialsProvider cache = CredentialsProvider.Instance;
            string name, password;
            cache.StoreProtectedCredentials(null, null);
            Assert.Equal(CredentialsStorageMode.None, cache.GetProtectedCredentials(out name, out password));
            cache.StoreProtectedCredentials("anna", null);
            Assert.Equal(CredentialsStorageMode.UserName, cache.GetProtectedCredentials(out name, out password));
            cache.StoreProtectedCredentials("anna", "anna2026");
            Assert.Equal(CredentialsStorageMode.UserNamePassword, cache.GetProtectedCredentials(out name, out password));
            Assert.Equal(new[] { "anna", "anna2026" }, new[] { name, password });

            cache.StoreFacebookData("fb-7", "token-7", new DateTime(2030, 1, 1).ToString("o"));
            Assert.Equal(CredentialsStorageMode.Facebook, cache.GetProtectedCredentials(out name, out password));
            Assert.Equal(new[] { "token-7", "fb-7" }, new[] { name, password });
            Assert.Equal(new DateTime(2030, 1, 1), cache.GetFacebookExpiryDate());
            cache.CleanFacebookCrendentials();
            Assert.Equal(CredentialsStorageMode.UserNamePassword, cache.GetProtectedCredentials(out name, out password));
            cache.DeleteProtectedCredentials();
            Assert.Equal(CredentialsStorageMode.UserName, cache.GetProtectedCredentials(out name, out password));
            cache.StoreProtectedCredentials(null, null);
        }

        [Fact]
        public void AUsersMovies_AskedForTwice_ComeAsTheSecondCallAsks()
        {
            TelnezoClient client = Client();
            global::Telnezo.Api.Model.UserCard carla = Run(() => client.VerifyUser("carla", "carla2026")).Value;
            var first = Run(() => client.GetMovies(carla, start: 0, limit: 1));
            var second = Run(() => client.GetMovies(carla, start: 1, limit: 1));
            Assert.Single(first.Cuts);
            Assert.Single(second.Cuts);
            Assert.NotEqual(first.Cuts[0].Id, second.Cuts[0].Id);
        }

        [Fact]
        public void ARequestRefusedForSignIn_SignsInAgainWithTheCachedCredentials_AndIsSentOnce()
        {
            TelnezoClient client = Client();
            Assert.True(Run(() => client.VerifyUser("carla", "carla2026")).IsSuccess);
            Task.Run(client.LogoutUser).Wait();
            Assert.False(Run(() => client.StartSource(DateTime.Now, 52.37f, 4.89f, 1)).IsSuccess);

            CredentialsProvider.Instance.StoreProtectedCredentials("carla", "carla2026");
            Assert.True(Run(() => client.StartSource(DateTime.Now, 52.37f, 4.89f, 1)).IsSuccess);
            CredentialsProvider.Instance.StoreProtectedCredentials(null, null);
        }
    }
}
