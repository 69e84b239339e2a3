// 044: the vault client against the vault service (stubs/VaultServer, FENMEZA_SERVER_URL): logs in, then reads,
// creates or edits a record, printing each reply.
using System;
using System.Threading;
using FenmeZa;

namespace LibrariesExample
{
    internal static class Vault
    {
        public static int Run(string[] args)
        {
            ServerResponse.LoginResponse login = null;
            ManualResetEvent replied = new ManualResetEvent(false);
            ServerRequest request = new ServerRequest { command = "login", email = args[0], auth_response = args[1] };
            request.Login += reply => { login = reply; replied.Set(); };
            if (!request.SendRequestNew() || !replied.WaitOne(10000)) return Fail("no reply");
            Console.WriteLine("login: " + login.result + (login.result == "success" ? "" : " " + login.result_code + " (" + login.message + ")"));
            if (login.result != "success" || args.Length < 3) return 0;

            ServerResponse reply = null;
            replied.Reset();
            request = new ServerRequest { command = args[2], session_token = login.session_token };
            if (args[2] == "get") request.id = int.Parse(args[3]);
            if (args[2] == "edit") request.id = int.Parse(args[3]);
            if (args[2] != "get")
            {
                request.title = args[args.Length - 2];
                request.secret2 = args[args.Length - 1];
            }
            request.GetRecord += r => { reply = r; replied.Set(); };
            request.CreateRecord += r => { reply = r; replied.Set(); };
            request.EditRecord += r => { reply = r; replied.Set(); };
            if (!request.SendRequest() || !replied.WaitOne(10000)) return Fail("no reply");
            ServerResponse.GetRecordResponse record = reply as ServerResponse.GetRecordResponse;
            ServerResponse.PassFailResponse passFail = reply as ServerResponse.PassFailResponse;
            Console.WriteLine(args[2] + ": " + reply.result + (reply.result == "success" ? "" : " " + reply.result_code)
                + (record != null && record.password != null ? " " + record.password.Title + " / " + record.password.Secret2 : "")
                + (passFail != null ? " id " + passFail.id : ""));
            return 0;
        }

        private static int Fail(string why)
        {
            Console.Error.WriteLine(why);
            return 1;
        }
    }
}
