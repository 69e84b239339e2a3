using System;
using System.Globalization;
using System.Reactive.Concurrency;
using Microsoft.Phone.Controls;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using Valraria.Extensions;
using Valraria.InfraStructure.Utilities;
using Valraria.ViewModel;
using Windows.Phone.Media.Capture;
using Windows.Storage;
using Windows.Storage.Streams;
using Size = Windows.Foundation.Size;

namespace Valraria.View.Upload
{
    /// <summary>
    /// Records a video with the back camera into a file at the root of the app's local folder (the
    /// recordings the app deletes on closing), then hands the file to the new upload form.
    /// </summary>
    public partial class CapturePage : PhoneApplicationPage
    {
        private static readonly Size Resolution = new Size(640, 480);
        private AudioVideoCaptureDevice _device;
        private IRandomAccessStream _stream;
        private StorageFile _file;

        public CapturePage()
        {
            InitializeComponent();
        }

        private static IScheduler UiScheduler
        {
            get { return ServiceLocator.Current.GetInstance<ISchedulers>().Dispatcher; }
        }

        private void Record_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var scheduler = UiScheduler;
            var name = "video_" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".mp4";
            CameraSensorLocation.Back.Open(Resolution, scheduler)
                .SelectValue(device =>
                {
                    _device = device;
                    return device.SetCaptureResolution(Resolution, scheduler);
                })
                .SelectValue(_ => AsyncValue.FromTask(() => ApplicationData.Current.LocalFolder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting).AsTask(), scheduler))
                .SelectValue(file =>
                {
                    _file = file;
                    return file.Open(FileAccessMode.ReadWrite, scheduler);
                })
                .SelectValue(stream =>
                {
                    _stream = stream;
                    return _device.StartRecordingToStream(stream, scheduler);
                })
                .Subscribe(_ => Status.Text = "recording " + name, Failed);
        }

        private void Stop_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (_device == null || _stream == null)
            {
                return;
            }

            AsyncValue.FromTask(() => _device.StopRecordingAsync().AsTask(), UiScheduler)
                .Subscribe(_ =>
                {
                    var size = (long)_stream.Size;
                    _stream.Dispose();
                    _device.Dispose();
                    _stream = null;
                    _device = null;

                    var newUpload = ViewModelLocator.NewUploadStatic;
                    newUpload.VideoFile = _file.Name;
                    newUpload.VideoSize = size;
                    ViewHandler.ChangeView(ViewHandler.Views.NewUploadView);
                }, Failed);
        }

        private void Failed(Exception ex)
        {
            this.Log().Error("Recording failed", ex);
            Status.Text = ex.Message;
        }
    }
}
