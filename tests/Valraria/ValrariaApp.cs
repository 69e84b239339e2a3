using System;
using System.IO;
using System.Threading;
using PhoneHost;
using ValrariaServer;
using Xunit;

namespace Tests.Valraria
{
    /// <summary>
    /// The video app (119) and its agent (120) on the host, against one replacement video service for the test run
    /// (its own data file, stubs/ValrariaServer/valraria.json), which VALRARIA_SERVER names.
    /// </summary>
    internal static class ValrariaApp
    {
        internal static readonly ValrariaService Server = StartServer();

        private static ValrariaService StartServer()
        {
            string folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "ValrariaServer", "valraria.json")))
                folder = Path.GetDirectoryName(folder);
            ValrariaService server = new ValrariaService(File.ReadAllText(Path.Combine(folder, "stubs", "ValrariaServer", "valraria.json")));
            Environment.SetEnvironmentVariable("VALRARIA_SERVER", server.Address.ToString());
            return server;
        }

        /// <summary>The app started again at the hub (or the given page): the view models of the last start dropped, as closing it does.</summary>
        internal static Host Start(string startUri = null)
        {
            Assert.NotNull(Server);
            global::Valraria.ViewModel.ViewModelLocator.Cleanup();
            Host host = new Host();
            host.Start("Valraria", startUri);
            return host;
        }

        /// <summary>The app started and signed in as anna, back at the hub with her feed.</summary>
        internal static Host SignIn()
        {
            Host host = Start();
            Until(host, "StaffPickButton (Button) content=\"Harbour at Dawn\"");
            host.Execute("tap SignInButton");
            host.Execute("text EmailTextBox anna@example.com");
            host.Execute("text PasswordBox secret");
            Until(host, "WelcomeText (TextBlock) text=\"Welcome, Anna Berg\"", "appbar done");
            return host;
        }

        /// <summary>Runs the command, then shows the screen until it has the text (the service answers meanwhile); returns all that was printed.</summary>
        internal static string Until(Host host, string text, string command = "show")
        {
            string output = host.Execute(command);
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !output.Contains(text) && DateTime.UtcNow < end; Thread.Sleep(50))
                output += host.Execute("show");
            Assert.True(output.Contains(text), "\"" + text + "\" not in:\n" + output);
            return output;
        }
    }
}
