using System;
using System.Windows;
using Drive.NoA;
using Nokia.Noa.Sdk;
using Nokia.Noa.Sdk.Interface;
using Xunit;

namespace Tests.DriveNoA
{
    public class NoAServiceTests
    {
        [Fact]
        public void SilentSignInGivesTheAccount_AndSignOutForgetsIt()
        {
            new Application().Resources["AccountServiceName"] = "drive";
            NoAService service = new NoAService();
            IAccount signedIn = null;
            service.SignInSucceeded += account => signedIn = account;
            service.SignInFailed += status => Assert.Fail("sign-in failed: " + status);
            service.SignIn(true);

            Assert.True(service.IsSignedIn);
            Assert.Equal(signedIn.Token, service.Token);
            Assert.Equal(signedIn.AccountId, service.AccountId);

            ErrorStatus? signedOut = null;
            service.SignOutResponseEvent += status => signedOut = status;
            service.SignOut();
            Assert.Equal(ErrorStatus.None, signedOut);
            Assert.False(service.IsSignedIn);
            Assert.Null(service.Token);
            Assert.Null(service.Country);
        }

        [Fact]
        public void AnAccountResourceThatIsNotText_StopsTheService()
        {
            new Application().Resources["AccountConsumerKey"] = 42;
            Assert.Throws<InvalidCastException>(() => new NoAService());
        }
    }
}
