/*
 * ImageEx shows a placeholder image and a main image loaded from Uris, switching between them with
 * visual states or, without animations, by setting opacities. Property change callbacks and
 * OnApplyTemplate all lead to SetImageSource, which skips a Uri that is already displayed and
 * loads the rest in one of three ways: the Image loads the Uri itself, a manual download decoded
 * into a BitmapImage, or a registered IImageDecoder. Sources only take effect once the template
 * parts exist, so OnApplyTemplate replays the current property values. The _imageShown flag stops
 * a late placeholder load from hiding a main image that is already visible, and ImageLoading
 * reports when each absolute-Uri load starts and ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Views.Behaviors;
using velneNex.Umbrella.Views.Extensions;
using System.Windows.Controls;
using System.Windows.Media;
using velneNex.Umbrella.Web.Phone;

namespace velneNex.Umbrella.Views.Controls
{
	/// <summary>
	/// If the template lacks either part, OnApplyTemplate creates a detached Image in its place, so
	/// code after template application can rely on both fields being non-null.
	/// </summary>
	[TemplatePart(Name = DefaultPartName, Type = typeof(Image))]
	[TemplatePart(Name = ImagePartName, Type = typeof(Image))]
	public class ImageEx : Control
	{
		private const string DefaultPartName = "PART_DefaultImage";
		private const string ImagePartName = "PART_Image";
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Shared by every ImageEx; GetDecoder uses the first registered decoder whose CanDecode
		/// accepts the stream, so registration order decides priority.
		/// </summary>
		private static readonly List<IImageDecoder> _decoders = new List<IImageDecoder>();
		/// <summary>
		/// Static, so replacing it changes the download path for every instance that loads with a
		/// manual download.
		/// </summary>
		private static IWebRequestCreate _webRequestProvider = new WebRequestCreate();
		/// <summary>
		/// Pushes true when an absolute-Uri load starts and false when that load's pipeline ends by
		/// completion, error or unsubscription, through Finally.
		/// </summary>
		private readonly Subject<bool> _imageLoading = new Subject<bool>();
		private Image _defaultImage;
		private Image _image;
		private IScheduler _dispatcher;
		/// <summary>
		/// True once the main image's load has finished and been revealed; cleared when the main
		/// source changes or is removed, and by UnloadImages.
		/// </summary>
		private bool _imageShown;

		public static void RegisterDecoder(IImageDecoder decoder)
		{
			_decoders.Add(decoder);
		}

		public static IWebRequestCreate WebRequestProvider
		{
			get
			{
				return _webRequestProvider;
			}
			set
			{
				_webRequestProvider = value;
			}
		}

		/// <summary>
		/// When true, every completed load runs ShowResolutionHints on the loaded image.
		/// </summary>
		public static bool ResolutionDebuggingHintsVisible { get; set; }
			
		public ImageEx()
		{
			DefaultStyleKey = typeof(ImageEx);
			// Captured at construction; SetImage uses it to move decoding and the Source
			// assignment back onto the UI thread.
			_dispatcher = DispatcherScheduler.Instance;
		}

		public Uri Source
		{
			get
			{
				return (Uri)GetValue(SourceProperty);
			}
			set
			{
				SetValue(SourceProperty, value);
			}
		}

		/// <summary>
		/// The callback forwards the new Uri to SetSource; before the template is applied there is
		/// no part to load into, and OnApplyTemplate loads it later.
		/// </summary>
		public static readonly DependencyProperty SourceProperty =
			DependencyProperty.RegisterAttached("Source", typeof(Uri), typeof(ImageEx),
				new PropertyMetadata(OnSourceChanged));

		public Uri DefaultSource
		{
			get
			{
				return (Uri)GetValue(DefaultSourceProperty);
			}
			set
			{
				SetValue(DefaultSourceProperty, value);
			}
		}

		public static readonly DependencyProperty DefaultSourceProperty =
			DependencyProperty.RegisterAttached("DefaultSource", typeof(Uri), typeof(ImageEx),
				new PropertyMetadata(OnDefaultSourceChanged));

		public Stretch Stretch
		{
			get
			{
				return (Stretch)GetValue(StretchProperty);
			}
			set
			{
				SetValue(StretchProperty, value);
			}
		}

		public static readonly DependencyProperty StretchProperty =
			DependencyProperty.RegisterAttached("Stretch", typeof(Stretch), typeof(ImageEx),
				new PropertyMetadata(Stretch.UniformToFill, OnStretchChanged));

		public Stretch? DefaultStretch
		{
			get
			{
				return (Stretch?)GetValue(DefaultStretchProperty);
			}
			set
			{
				SetValue(DefaultStretchProperty, value);
			}
		}

		/// <summary>
		/// Null means the placeholder follows Stretch as well; SetStretch checks this.
		/// </summary>
		public static readonly DependencyProperty DefaultStretchProperty =
			DependencyProperty.RegisterAttached("DefaultStretch", typeof(Stretch?), typeof(ImageEx),
				new PropertyMetadata(null, OnDefaultStretchChanged));

		/// <summary>
		/// Read when each load finishes, so a change applies from the next reveal onward.
		/// </summary>
		public bool UseAnimations
		{
			get
			{
				return (bool)GetValue(UseAnimationsProperty);
			}
			set
			{
				SetValue(UseAnimationsProperty, value);
			}
		}

		public static readonly DependencyProperty UseAnimationsProperty =
			DependencyProperty.RegisterAttached("UseAnimations", typeof(bool), typeof(ImageEx),
				new PropertyMetadata(true, OnUseAnimationsChanged));

		public static void OnSourceChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((ImageEx)d).SetSource(e.NewValue as Uri);
		}

		public static void OnDefaultSourceChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((ImageEx)d).SetDefaultSource(e.NewValue as Uri);
		}

		public static void OnStretchChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((ImageEx)d).SetStretch((Stretch)e.NewValue);
		}

		public static void OnDefaultStretchChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((ImageEx)d).SetDefaultStretch((Stretch?)e.NewValue);
		}

		public static void OnUseAnimationsChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			((ImageEx)d).SetUseAnimations((bool)e.NewValue);
		}

		public event EventHandler<RoutedEventArgs> DefaultImageOpened;

		public event EventHandler<RoutedEventArgs> ImageOpened;

		public event EventHandler<ExceptionRoutedEventArgs> DefaultImageFailed;

		public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

		/// <summary>
		/// When true, PNG and JPEG Uris are downloaded through WebRequestProvider and decoded into
		/// a BitmapImage, instead of being handed to the Image to load.
		/// </summary>
		public bool ForceManualDownload { get; set; }

		public IObservable<bool> ImageLoading
		{
			get
			{
				return _imageLoading;
			}
		}

		public BitmapCreateOptions ImageCreateOptions
		{
			get
			{
				return (BitmapCreateOptions)GetValue(ImageCreateOptionsProperty);
			}
			set
			{
				SetValue(ImageCreateOptionsProperty, value);
			}
		}

		public static readonly DependencyProperty ImageCreateOptionsProperty =
			DependencyProperty.Register("ImageCreateOptions", typeof(BitmapCreateOptions), typeof(ImageEx),
				new PropertyMetadata(BitmapCreateOptions.DelayCreation));

		public BitmapCreateOptions DefaultImageCreateOptions
		{
			get
			{
				return (BitmapCreateOptions)GetValue(DefaultImageCreateOptionsProperty);
			}
			set
			{
				SetValue(DefaultImageCreateOptionsProperty, value);
			}
		}

		public static readonly DependencyProperty DefaultImageCreateOptionsProperty =
			DependencyProperty.Register("DefaultImageCreateOptions", typeof(BitmapCreateOptions), typeof(ImageEx),
				new PropertyMetadata(BitmapCreateOptions.DelayCreation));

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_defaultImage = GetTemplateChild(DefaultPartName) as Image ?? new Image();
			_image = GetTemplateChild(ImagePartName) as Image ?? new Image();

			// Each part event is re-raised with this control as sender, so handlers never see the
			// inner Image.
			_defaultImage.ImageOpened += (snd, e) =>
			{
				DefaultImageOpened.Raise(this, e);
			};
			_image.ImageOpened += (snd, e) =>
			{
				ImageOpened.Raise(this, e);
			};
			_defaultImage.ImageFailed += (snd, e) =>
			{
				DefaultImageFailed.Raise(this, e);
			};
			_image.ImageFailed += (snd, e) =>
			{
				ImageFailed.Raise(this, e);
			};

			// Callbacks that fired before the parts existed had nothing to act on, so the current
			// values are applied here.
			SetDefaultStretch(DefaultStretch);
			SetStretch(Stretch);
			SetDefaultSource(DefaultSource);
			SetSource(Source);
		}

		/// <summary>
		/// Detaches both bitmaps but leaves the dependency properties unchanged, so ReloadImages
		/// can restore them from Source and DefaultSource.
		/// </summary>
		public void UnloadImages()
		{
			if (_defaultImage != null)
			{
				var source = _defaultImage.Source as BitmapImage;
				if (source != null)
				{
					source.UriSource = null;
					source = null;
				}

				_defaultImage.Source = null;
			}

			if (_image != null)
			{
				var source = _image.Source as BitmapImage;
				if (source != null)
				{
					source.UriSource = null;
					source = null;
				}

				_image.Source = null;
				_imageShown = false;
			}
		}

		/// <summary>
		/// After UnloadImages the Image sources are null, so SetImageSource finds no existing Uri
		/// and loads the same Uri again instead of skipping it.
		/// </summary>
		public void ReloadImages()
		{
			if (_defaultImage == null || _image == null)
			{
				return;
			}

			if(DefaultSource != null)
				SetDefaultSource(DefaultSource);

			SetSource(Source);
		}

		private void SetUseAnimations(bool useAnimations)
		{
		}

		private void SetDefaultStretch(Stretch? stretch)
		{
			if (_defaultImage != null && stretch.HasValue)
			{
				_defaultImage.Stretch = stretch.Value;
			}
		}

		/// <summary>
		/// The main image always follows Stretch; the placeholder follows it only while
		/// DefaultStretch is null.
		/// </summary>
		private void SetStretch(Stretch stretch)
		{
			if (_defaultImage != null)
			{
				if (!DefaultStretch.HasValue)
				{
					_defaultImage.Stretch = stretch;
				}
			}

			if (_image != null)
			{
				_image.Stretch = stretch;
			}
		}

		/// <summary>
		/// Revealing the placeholder goes to DefaultVisible; clearing it goes to the None state.
		/// </summary>
		private void SetDefaultSource(Uri uri)
		{
			SetImageSource(
				_defaultImage, _image, uri, "DefaultVisible", "None",
				DefaultImageCreateOptions);
		}

		/// <summary>
		/// Clearing the main source returns to DefaultVisible, so the placeholder appears again.
		/// </summary>
		private void SetSource(Uri uri)
		{
			SetImageSource(
				_image, _defaultImage, uri, "ImageVisible", "DefaultVisible",
				ImageCreateOptions);
		}

		private void SetImageSource(
			Image image, Image alternateImage,
			Uri uri, string visibleState, string invisibleState,
			BitmapCreateOptions createOptions)
		{
			// We try to avoid reload the image if the same uri is re-set as Source
			Uri existingUri = null;
			if (uri != null)
			{
				if (image != null && image.Source is BitmapImage)
				{
					// For example, setting Source again to the Uri already held by the main
					// image's BitmapImage makes the two Uris equal, so nothing reloads.
					existingUri = (image.Source as BitmapImage).SelectOrDefault(s => s.UriSource);								
				}

				// A Uri with an empty OriginalString, or one equal to the existing Uri, falls
				// through and leaves the current image and state untouched.
				if (image != null && !uri.OriginalString.IsNullOrEmpty() && uri != existingUri)
				{
					// Marking the main image as not shown lets a placeholder that finishes loading
					// in the meantime reveal itself.
					if (image == _image) _imageShown = false;
					Action onLoaded = () =>
					{								
						if (ResolutionDebuggingHintsVisible) ShowResolutionHints(image);
						// The default image never covers a main image that is already shown.
						if (image == _defaultImage && _imageShown) return;
						if (image == _image) _imageShown = true;
						if (UseAnimations)
						{
							VisualStateManager.GoToState(this, visibleState, true);
							
							if (_log.IsDebugEnabled) _log.DebugFormat("{0}: VisualState Show: {1} {2} {3}", GetHashCode(), visibleState, uri, existingUri);
						}
						else
						{
							// Without animations, the target image is made fully opaque and the
							// other one hidden directly.
							image.Opacity = 1;
							alternateImage.Opacity = 0;
						}
					};

					// Relative Uris are assigned synchronously and revealed at once, without any
					// ImageLoading notification.
					if (uri.IsAbsoluteUri)
					{
						_imageLoading.OnNext(true);

						// The extension is upper-cased, so ".png" and ".PNG" both pick the native
						// path; other extensions go to a decoder only if one claims the URL
						// (CanDecode gets a null stream here, so it can judge by URL alone).
						var extension = uri.GetExtension().ToUpperInvariant();
						var useNativeDecoder =
							extension == ".PNG"
							|| extension == ".JPG" || extension == ".JPEG"
							|| !uri.IsAbsoluteUri
							|| _decoders.Where(d => d.CanDecode(uri.AbsoluteUri, null)).None();

						IObservable<Unit> imageObservable;
						if (!useNativeDecoder)
							imageObservable = SetImage(image,
								uri, s => GetDecoder(s, uri, createOptions));
						else if (ForceManualDownload)
							imageObservable = SetImage(image, uri,										
								s => GetNativeDecoder(s, createOptions));
						else
							imageObservable = image.ObserveImageLoaded(uri, createOptions);

						// Loading stops if the control is unloaded. A failure is only logged: the
						// state does not change and _imageShown stays false.
						imageObservable
							.TakeUntil(this.ObserveUnloaded())
							.Finally(() => _imageLoading.OnNext(false))
							.Subscribe(
								_ => onLoaded(),
								e => _log.Error("Failed to load image [{0}]".InvariantCultureFormat(uri), e));
					}
					else
					{
						image.Source = new BitmapImage(uri) { CreateOptions = createOptions };
						onLoaded();
					}

					return;
				}
			}
			else
			{
				// With a null Uri the image is hidden and its source dropped.
				if (image == _image) _imageShown = false;
				if (UseAnimations)
				{
					VisualStateManager.GoToState(this, invisibleState, true);

					if (_log.IsDebugEnabled) _log.DebugFormat("{0}: VisualState Hide: {1} {2} {3}", GetHashCode(), invisibleState, existingUri, existingUri);
				}
				else
				{
					image.Opacity = 0;
				}

				image.Source = null;
			}
		}

		/// <summary>
		/// The stream is fetched on Schedulers.Default and a decoder is picked there. The returned
		/// Func is only invoked after ObserveOn, so the ImageSource is created and assigned on the
		/// UI dispatcher.
		/// </summary>
		private IObservable<Unit> SetImage(Image image, Uri uri, Func<Stream, Func<ImageSource>> decoderProvider)
		{
			return uri.GetStream(WebRequestProvider, Schedulers.Default)
				.Select(decoderProvider)
				.ObserveOn(_dispatcher)
				.Do(decode => image.Source = decode())
				.SelectUnit();
		}

		/// <summary>
		/// Here CanDecode sees the stream, so a decoder that accepted the URL earlier can still
		/// decline. If none accepts, the error is logged and the native BitmapImage decoder is
		/// used.
		/// </summary>
		private Func<ImageSource> GetDecoder(Stream stream, Uri uri, BitmapCreateOptions createOptions)
		{
			var url = uri.OriginalString;
			var decoder = _decoders
				.Where(d => d.CanDecode(url, stream))
				.Select(d => new Func<ImageSource>(() => d.Decode(url, stream, createOptions)))
				.FirstOrDefault();

			if (decoder != null)
				return decoder;

			_log.ErrorFormat("Failed to get decoder for image {0}. Use native decoder!", url);

			return GetNativeDecoder(stream, createOptions);
		}

		/// <summary>
		/// Decoding is deferred inside the Func so the BitmapImage is created only when SetImage
		/// invokes it on the dispatcher.
		/// </summary>
		private Func<ImageSource> GetNativeDecoder(Stream stream, BitmapCreateOptions createOptions)
		{
			return () =>
			{
				var image = new BitmapImage { CreateOptions = createOptions };
				image.SetSource(stream);

				return image;
			};
		}

		/// <summary>
		/// Marks the nearest parent Grid with a colored strip whose color tells how the bitmap's
		/// pixel size compares with the control's displayed size.
		/// </summary>
		private async void ShowResolutionHints(Image image)
		{
			if (!(System.Threading.SynchronizationContext.Current is System.Windows.Threading.DispatcherSynchronizationContext))
			{
				throw new InvalidOperationException("Call this method on the UI Thread");
			}

			var currentGrid = image.FindFirstParent<Grid>();

			var bitmapImage = image.Source.SelectOrDefault(s => s as BitmapImage);
			if (currentGrid == null || bitmapImage == null) return;

			var scaleFactor = Application.Current.Host.Content.ScaleFactor / 100;
			Color? color = null;

			// Before layout, ActualWidth and ActualHeight are zero, so the declared Width and
			// Height are used instead.
			var actualWidth = ActualWidth == 0 ? this.Width : ActualWidth;
			var actualHeight = ActualHeight == 0 ? this.Height : ActualHeight;
			var pixelHeight = bitmapImage.PixelHeight;
			var pixelWidth = bitmapImage.PixelWidth;

			// A relative package image can still report zero pixels, for example under
			// DelayCreation; it is reopened from the install folder with CreateOptions None to
			// read its real size.
			if (bitmapImage.UriSource != null && !bitmapImage.UriSource.IsAbsoluteUri && bitmapImage.PixelWidth == 0) // try to check resolution of file f image not absolute uri
			{
			    var fileName = Path.Combine(Windows.ApplicationModel.Package.Current.InstalledLocation.Path, bitmapImage.UriSource.OriginalString.TrimStart('/').Replace("/", "\\"));
				var picture = await Windows.Storage.StorageFile.GetFileFromPathAsync(fileName);
				using (var stream = await picture.OpenAsync(Windows.Storage.FileAccessMode.Read))
				{
					var newSource = new BitmapImage();
					newSource.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.None;
					newSource.SetSource(stream.AsStreamForRead());

					pixelHeight = newSource.PixelHeight;
					pixelWidth = newSource.PixelWidth;
				}
			}

			// Later checks overwrite earlier ones, so cyan beats orange and orange beats red.
			// Example: 100x100 displayed at scale 1 with a 200x100 bitmap is not red, becomes
			// orange, and then cyan because the aspect ratios are 1 and 0.5.
			if (actualHeight * scaleFactor > pixelHeight || actualWidth * scaleFactor > pixelWidth)
			{
				color = Colors.Red;
			}

			if (actualHeight * scaleFactor < pixelHeight || actualWidth * scaleFactor < pixelWidth)
			{
				color = Colors.Orange;
			}

			if (Math.Abs(actualHeight / (double)actualWidth - pixelHeight / (double)pixelWidth) > double.Epsilon)
			{
				color = Colors.Cyan;
			}

			if (color.HasValue)
			{
				// The strip is 5 pixels high, aligned to the top and inserted as the Grid's first
				// child; its background carries the chosen color.
				var existingHint = currentGrid.FindName("scaleHint") as Border;
				if (existingHint == null)
				{
					existingHint = new Border { Height = 5 };
					existingHint.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Top);
					currentGrid.Children.Insert(0, existingHint);
				}
				existingHint.Background = new SolidColorBrush(color.Value);
			}
		}
	}
}
