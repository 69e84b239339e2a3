// 042 with 043: reads a JPEG's application segments and its edit detection; marking adds the edit detection code.
using System;
using System.IO;
using Lumia.JpegApplicationDataParserLibrary;
using Lumia.JpegEditDetectionLibrary;

namespace LibrariesExample
{
    internal static class Jpeg
    {
        public static int Run(string[] args)
        {
            byte[] data = File.ReadAllBytes(args[0]);
            var parser = new JpegApplicationDataParser(data);
            if (!parser.Success)
            {
                Console.WriteLine(args[0] + ": not a JPEG");
                return 1;
            }
            foreach (JpegApplicationDataParser.KnownApplicationMarkers marker in Enum.GetValues(typeof(JpegApplicationDataParser.KnownApplicationMarkers)))
            {
                byte[] segment = parser.GetApplicationMarkerSegment(marker);
                Console.WriteLine(marker + ": " + (segment == null ? "none" : segment.Length + " bytes"));
            }
            Console.WriteLine("Edit detection: " + JpegEditDetection.Detect(data));
            if (args.Length > 1)
            {
                var action = (ActionCodes)Enum.Parse(typeof(ActionCodes), args[1], true);
                byte[] marked = JpegEditDetection.AddEditDetectionCode(data, action);
                File.WriteAllBytes(args[0] + ".marked.jpg", marked);
                Console.WriteLine(args[0] + ".marked.jpg: " + JpegEditDetection.Detect(marked));
            }
            return 0;
        }
    }
}
