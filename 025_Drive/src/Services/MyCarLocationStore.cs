using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Device.Location;
using System.Windows.Media.Imaging;
using Drive.Entities;

namespace Drive.Services
{
    /// <summary>
    /// Keeps where the car was left (position, address, note, time) in the app's settings and its
    /// photo in isolated storage.
    /// </summary>
    public class MyCarLocationStore : IMyCarLocationStore
    {
        private const string LatitudeKey = "MyCarLocation.Latitude";
        private const string LongitudeKey = "MyCarLocation.Longitude";
        private const string AddressKey = "MyCarLocation.Address";
        private const string NoteKey = "MyCarLocation.Note";
        private const string TimeKey = "MyCarLocation.Time";
        private const string ImageFile = "MyCarLocation.jpg";

        private static IsolatedStorageSettings Settings { get { return IsolatedStorageSettings.ApplicationSettings; } }

        /// <summary>The saved car location; its CarLocation is null when none was saved.</summary>
        public MyCarLocationModel GetCarLocationModel()
        {
            double latitude, longitude;
            if (!Settings.TryGetValue(LatitudeKey, out latitude) || !Settings.TryGetValue(LongitudeKey, out longitude))
                return new MyCarLocationModel { HasImage = HasImage() };
            string address, note;
            DateTime time;
            Settings.TryGetValue(AddressKey, out address);
            Settings.TryGetValue(NoteKey, out note);
            return new MyCarLocationModel
            {
                CarLocation = new GeoCoordinate(latitude, longitude),
                Address = address,
                Note = note,
                LastUpdate = Settings.TryGetValue(TimeKey, out time) ? time : (DateTime?)null,
                HasImage = HasImage()
            };
        }

        public void SaveCarDetails(MyCarLocationModel model)
        {
            if (model == null || model.CarLocation == null)
            {
                foreach (var key in new[] { LatitudeKey, LongitudeKey, AddressKey, NoteKey, TimeKey })
                    Settings.Remove(key);
            }
            else
            {
                Settings[LatitudeKey] = model.CarLocation.Latitude;
                Settings[LongitudeKey] = model.CarLocation.Longitude;
                Settings[AddressKey] = model.Address;
                Settings[NoteKey] = model.Note;
                Settings[TimeKey] = model.LastUpdate ?? DateTime.Now;
            }
            Settings.Save();
        }

        public void SaveCarImage(Stream imageStream)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(ImageFile, FileMode.Create, FileAccess.Write))
                imageStream.CopyTo(file);
        }

        public BitmapImage LoadCarImage(Stream imageStream)
        {
            var image = new BitmapImage();
            image.SetSource(imageStream);
            return image;
        }

        public BitmapImage LoadCarImage()
        {
            return FileManager.LoadImage(ImageFile);
        }

        public void DeleteCarImage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists(ImageFile))
                    store.DeleteFile(ImageFile);
        }

        private static bool HasImage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.FileExists(ImageFile);
        }
    }
}
