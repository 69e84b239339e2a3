// 073: reads a JPEG's EXIF and XMP metadata; a position is written into a copy with the GPS tags.
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using MetaDataLibrary;

namespace LibrariesExample
{
    internal static class Metadata
    {
        public static int Run(string[] args)
        {
            var lib = new MetaDataLib();
            if (!lib.LoadImageAndMetaData(File.ReadAllBytes(args[0])))
            {
                Console.WriteLine(args[0] + ": no JPEG metadata could be read");
                return 1;
            }
            Print(lib);
            if (args.Length > 2)
            {
                if (lib.GetExifOrientation() == 0)
                {
                    // No EXIF to add the position to: a basic one is made for the picture first.
                    lib.CreateBasicExif("Example", (ushort)lib.Width, (ushort)lib.Height, 72);
                    lib.LoadNewImageData(File.ReadAllBytes(args[0]));
                }
                lib.SetGPSLocation(new GeoCoordinate(double.Parse(args[1], CultureInfo.InvariantCulture), double.Parse(args[2], CultureInfo.InvariantCulture)));
                using (var stored = File.Create(args[0] + ".tagged.jpg"))
                    lib.StoreImageAndMetaData(stored);
                var read = new MetaDataLib();
                read.LoadImageAndMetaData(File.ReadAllBytes(args[0] + ".tagged.jpg"));
                Console.WriteLine(args[0] + ".tagged.jpg:");
                Print(read);
            }
            return 0;
        }

        private static void Print(MetaDataLib lib)
        {
            GeoCoordinate where = lib.GetGPSLocation();
            Console.WriteLine("Size: " + lib.Width + "x" + lib.Height);
            Console.WriteLine("Orientation: " + lib.GetExifOrientation() + " (" + lib.GetMetaData().ImageOrientation + " degrees)");
            Console.WriteLine("Software: " + (lib.GetExifSoftwareTag() ?? string.Empty).TrimEnd('\0'));
            Console.WriteLine("Position: " + (where == null || where.IsUnknown ? "none" : where.Latitude.ToString("0.0000", CultureInfo.InvariantCulture) + ", " + where.Longitude.ToString("0.0000", CultureInfo.InvariantCulture)));
        }
    }
}
