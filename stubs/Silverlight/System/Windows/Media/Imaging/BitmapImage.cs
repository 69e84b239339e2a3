// Stands in for the phone's System.Windows.Media.Imaging.BitmapImage (Silverlight): an image by URI or stream.
// A URI is kept (nothing is downloaded); a file URI or stream is read for its size and raises ImageOpened.
using System;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : BitmapSource
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register("UriSource", typeof(Uri), typeof(BitmapImage), new PropertyMetadata(null, OnUriSourceChanged));
        public static readonly DependencyProperty CreateOptionsProperty = DependencyProperty.Register("CreateOptions", typeof(BitmapCreateOptions), typeof(BitmapImage), new PropertyMetadata(BitmapCreateOptions.DelayCreation));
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
            Uri uri = e.NewValue as Uri;
            if (uri == null || !uri.IsAbsoluteUri || !uri.IsFile || !File.Exists(uri.LocalPath)) return;
            using (FileStream stream = File.OpenRead(uri.LocalPath)) image.SetSource(stream);
        }
    }
}
