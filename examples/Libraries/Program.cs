// The libraries that no program of the repository reaches, each doing what its caller would, one command a library:
//   jpeg FILE [reframed|edited]         042 with 043: the JPEG's application segments and edit detection; marking writes FILE.marked.jpg
//   metadata FILE [LAT LON]             073: the JPEG's EXIF and XMP; a position tags a copy, FILE.tagged.jpg
//   care feed URL | care social SERVER  019: a video feed's links; which social services the care server offers
//   accessory TYPE NAME ADDRESS COUNT   033: the toast for a connected accessory and the app tile for COUNT connected
//   account NAME [TEXT]                 034 with 072: the account's shared storage (TEXT written, then read) and the device facts
//   nca USER PASSWORD DEVICE            060: the local agent's status and notifications for a few seconds
//   vault EMAIL PASSWORD [get ID | new TITLE SECRET | edit ID TITLE SECRET]  044: login, then a record read, created or edited
//   animate PROPERTY TO [SECONDS]       021 with 022: a loaded page's element animated until it completes; its state before and after
//   counter PART [START-URI]            024: the memory counter turned on for the part's app; what it shows
using System;

namespace LibrariesExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : string.Empty;
            string[] rest = args.Length > 0 ? args[1..] : args;
            switch (command)
            {
                case "jpeg": return Jpeg.Run(rest);
                case "metadata": return Metadata.Run(rest);
                case "care": return Care.Run(rest);
                case "accessory": return Accessory.Run(rest);
                case "account": return Account.Run(rest);
                case "nca": return Nca.Run(rest);
                case "vault": return Vault.Run(rest);
                case "animate": return Animate.Run(rest);
                case "counter": return MemoryCounter.Run(rest);
                default:
                    Console.Error.WriteLine("usage: jpeg FILE [reframed|edited] | metadata FILE [LAT LON] | care feed URL | care social SERVER"
                        + " | accessory TYPE NAME ADDRESS COUNT | account NAME [TEXT] | nca USER PASSWORD DEVICE"
                        + " | vault EMAIL PASSWORD [get ID | new TITLE SECRET | edit ID TITLE SECRET]"
                        + " | animate PROPERTY TO [SECONDS] | counter PART [START-URI]");
                    return 2;
            }
        }
    }
}
