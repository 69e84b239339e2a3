using System;
using System.Threading;
using FenmeZa;
using VaultServer;
using Xunit;

namespace Tests.FenmeZa
{
    public class ServerRequestTests : IDisposable
    {
        private const string Accounts = "{ \"ann@example.com\": { \"auth_response\": \"correct horse\", \"records\": ["
            + "{ \"id\": 1, \"title\": \"Bank\", \"secret1\": \"ann\", \"secret2\": \"1234\" } ] } }";

        private readonly Vault vault = new Vault(Accounts, 0);

        public ServerRequestTests()
        {
            Environment.SetEnvironmentVariable("FENMEZA_SERVER_URL", vault.Address);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FENMEZA_SERVER_URL", null);
            vault.Dispose();
        }

        private static T Send<T>(ServerRequest request, Action<ServerRequest, Action<T>> subscribe, bool newPath = false) where T : class
        {
            T reply = null;
            ManualResetEvent replied = new ManualResetEvent(false);
            subscribe(request, r => { reply = r; replied.Set(); });
            Assert.True(newPath ? request.SendRequestNew() : request.SendRequest());
            Assert.True(replied.WaitOne(10000));
            return reply;
        }

        private static ServerResponse.LoginResponse Login(string password)
        {
            return Send<ServerResponse.LoginResponse>(new ServerRequest { command = "login", email = "ann@example.com", auth_response = password },
                (r, h) => r.Login += reply => h(reply), true);
        }

        [Fact]
        public void Login_GivesASessionToken_AndAWrongPasswordFails()
        {
            ServerResponse.LoginResponse wrong = Login("wrong");
            Assert.Equal("fail", wrong.result);
            Assert.Equal("auth_failed", wrong.result_code);

            ServerResponse.LoginResponse login = Login("correct horse");
            Assert.Equal("success", login.result);
            Assert.False(string.IsNullOrEmpty(login.session_token));
        }

        [Fact]
        public void ARecord_IsRead_Created_AndEdited()
        {
            string token = Login("correct horse").session_token;
            ServerResponse.GetRecordResponse bank = Send<ServerResponse.GetRecordResponse>(new ServerRequest { command = "get", id = 1, session_token = token },
                (r, h) => r.GetRecord += reply => h(reply));
            Assert.Equal("Bank", bank.password.Title);
            Assert.Equal("1234", bank.password.Secret2);

            ServerResponse.PassFailResponse created = Send<ServerResponse.PassFailResponse>(new ServerRequest { command = "new", title = "Mail", secret2 = "s3cret", session_token = token },
                (r, h) => r.CreateRecord += reply => h(reply));
            Assert.Equal("success", created.result);
            ServerResponse.PassFailResponse edited = Send<ServerResponse.PassFailResponse>(new ServerRequest { command = "edit", id = created.id, secret2 = "n3w", session_token = token },
                (r, h) => r.EditRecord += reply => h(reply));
            Assert.Equal("success", edited.result);

            ServerResponse.GetRecordResponse mail = Send<ServerResponse.GetRecordResponse>(new ServerRequest { command = "get", id = created.id, session_token = token },
                (r, h) => r.GetRecord += reply => h(reply));
            Assert.Equal("Mail", mail.password.Title);
            Assert.Equal("n3w", mail.password.Secret2);
        }
    }
}
