// Stands in for the phone's System.Windows.Media.Imaging.BitmapImage (Silverlight): an image by URI or stream.
// A file URI or stream is read for its size and raises ImageOpened. An image created without DelayCreation is
// loaded at once, as the phone does, and opened on the dispatcher: the app package's (a relative URI) or a web
// image, downloaded on a worker (ImageFailed if it can't be had); other URIs are kept (nothing is downloaded).
using System;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : BitmapSource
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register("UriSource", typeof(Uri), typeof(BitmapImage), new PropertyMetadata(null, OnUriSourceChanged));
        public static readonly DependencyProperty CreateOptionsProperty = DependencyProperty.Register("CreateOptions", typeof(BitmapCreateOptions), typeof(BitmapImage), new PropertyMetadata(BitmapCreateOptions.DelayCreation, OnUriSourceChanged));
        public static readonly DependencyProperty DecodePixelWidthProperty = DependencyProperty.Register("DecodePixelWidth", typeof(int), typeof(BitmapImage), new PropertyMetadata(0));
        public static readonly DependencyProperty DecodePixelHeightProperty = DependencyProperty.Register("DecodePixelHeight", typeof(int), typeof(BitmapImage), new PropertyMetadata(0));

        public BitmapImage() { }

        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public Uri UriSource { get { return (Uri)GetValue(UriSourceProperty); } set { SetValue(UriSourceProperty, value); } }
        public BitmapCreateOptions CreateOptions { get { return (BitmapCreateOptions)GetValue(CreateOptionsProperty); } set { SetValue(CreateOptionsProperty, value); } }
        public int DecodePixelWidth { get { return (int)GetValue(DecodePixelWidthProperty); } set { SetValue(DecodePixelWidthProperty, value); } }
        public int DecodePixelHeight { get { return (int)GetValue(DecodePixelHeightProperty); } set { SetValue(DecodePixelHeightProperty, value); } }
        public DecodePixelType DecodePixelType { get; set; }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        public override void SetSource(Stream streamSource)
        {
            try { base.SetSource(streamSource); }
            catch (Exception e)
            {
                if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs(e));
                return;
            }
            if (ImageOpened != null) ImageOpened(this, new RoutedEventArgs { OriginalSource = this });
        }

        private static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BitmapImage image = (BitmapImage)d;
            Uri uri = image.UriSource;
            if (uri == null) return;
            if (uri.IsAbsoluteUri && uri.IsFile)
            {
                if (File.Exists(uri.LocalPath)) using (FileStream stream = File.OpenRead(uri.LocalPath)) image.SetSource(stream);
                return;
            }
            if ((image.CreateOptions & BitmapCreateOptions.DelayCreation) != 0) return;
            System.Windows.Threading.Dispatcher dispatcher = Deployment.Current.Dispatcher;
            if (!uri.IsAbsoluteUri)
            {
                dispatcher.BeginInvoke(delegate
                {
                    System.Windows.Resources.StreamResourceInfo package = Application.GetResourceStream(uri);
                    if (package == null) image.Fail(new FileNotFoundException("No image " + uri.OriginalString + " in the app."));
                    else using (package.Stream) image.SetSource(package.Stream);
                });
            }
            else if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                System.Threading.Tasks.Task.Run(async delegate
                {
                    try
                    {
                        using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                        {
                            byte[] bytes = await client.GetByteArrayAsync(uri);
                            dispatcher.BeginInvoke(delegate { image.SetSource(new MemoryStream(bytes)); });
                        }
                    }
                    catch (Exception ex)
                    {
                        dispatcher.BeginInvoke(delegate { image.Fail(ex); });
                    }
                });
            }
        }

        private void Fail(Exception e)
        {
            if (ImageFailed != null) ImageFailed(this, new ExceptionRoutedEventArgs(e));
        }
    }
}
