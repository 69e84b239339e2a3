/*
 * Exposes the car location details page to its presenter. Its events are forwarded to the note
 * text box, the two clear buttons and the image container. Model makes one MyCarLocationModel the
 * data context of the bound controls. The image members set, clear and test the displayed bitmap.
 */
using Drive.Common;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Drive.Pages
{
    /// <summary>
    ///   Implementation of IMyCarLocationDetailsPage interface. See that interface for API contract documentation.
    /// </summary>
    public partial class MyCarLocationDetailsPage : ApplicationPage, IMyCarLocationDetailsPage
    {
        public event RoutedEventHandler CarNoteLostFocus
        {
            add { CarNoteTextBox.LostFocus += value; }
            remove { CarNoteTextBox.LostFocus -= value; }
        }

        public event RoutedEventHandler CarNoteGotFocus
        {
            add { CarNoteTextBox.GotFocus += value; }
            remove { CarNoteTextBox.GotFocus -= value; }
        }

        public event RoutedEventHandler CarNoteClearButtonClicked
        {
            add { BtnClearNote.Click += value; }
            remove { BtnClearNote.Click -= value; }
        }

        /// <summary>
        /// Uses the gesture Tap event of the image container rather than a button click, so
        /// handlers receive GestureEventArgs.
        /// </summary>
        public event EventHandler<System.Windows.Input.GestureEventArgs> CarImageOnTap
        {
            add { CarImageContainer.Tap += value; }
            remove { CarImageContainer.Tap -= value; }
        }

        public event RoutedEventHandler CarImageClearButtonClicked
        {
            add { BtnClearImage.Click += value; }
            remove { BtnClearImage.Click -= value; }
        }

        public string CarNote
        {
            // Read-only; returns whatever text the note box holds at the moment of the call.
            get { return CarNoteTextBox.Text; }
        }

        public MyCarLocationModel Model
        {
            set
            {
                // One chained assignment gives all six controls the same model, so their bindings
                // resolve against it.
                CarLocationTextBlock.DataContext = CarImage.DataContext = CarNoteTextBox.DataContext =
                    LastUpdateTextBlock.DataContext = BtnClearImage.DataContext = BtnClearNote.DataContext = value;
            }
        }

        public MyCarLocationDetailsPage()
        {
            InitializeComponent();
        }

        public void SetCarImage(BitmapImage img)
        {
            CarImage.Source = img;
        }

        public void ClearCarImage()
        {
            // When the source is a BitmapImage, its UriSource is cleared before the image is
            // detached. Any other source type is simply detached, and HasCarImage then returns
            // false.
            var image = CarImage.Source as BitmapImage;
            if (image != null)
            {
                image.UriSource = null;
            }
            CarImage.Source = null;
        }

        public bool HasCarImage()
        {
            // True for any non-null source; SetCarImage(null) makes this false.
            return CarImage.Source != null;
        }
    }
}
