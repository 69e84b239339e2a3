/*
 * Contract for storing a car location model and a single car image. The details go through a
 * MyCarLocationModel object, while the image is saved from a stream and loaded back as a
 * BitmapImage.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Drive.Entities;

namespace Drive.Services
{
    public interface IMyCarLocationStore
    {
        MyCarLocationModel GetCarLocationModel();
        void SaveCarDetails( MyCarLocationModel myCarLocationModel );
        void SaveCarImage( Stream imageStream );
        /// <summary>
        /// One overload reads the image from a stream the caller supplies; the other takes no
        /// source, so the store itself has to know where the image lives.
        /// </summary>
        BitmapImage LoadCarImage( Stream imageStream );
        BitmapImage LoadCarImage();
        void DeleteCarImage();
    }
}
