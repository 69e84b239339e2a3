using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Utilities.Core.Ads;
using velneNex.Umbrella.Utilities.Core.Ads.Entity;
using velneNex.Umbrella.Utilities.Tasks.Browser;
using velneNex.Umbrella.Views.Extensions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Utilities.Ads.Views
{
	/// <summary>
	/// Both parts are optional; missing ones are replaced in OnApplyTemplate.
	/// </summary>
	[TemplatePart(Name = VisualRootPartName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = ContentPresenterPartName, Type = typeof(ContentPresenter))]
	public class AdsControl : ContentControl
	{
		private const string VisualRootPartName = "PART_VisualRoot";
		private const string ContentPresenterPartName = "PART_ContentPresenter";

		/// <summary>Identifies the <see cref="TextTemplate" /> dependency property.</summary>
		public static readonly DependencyProperty TextTemplateProperty = DependencyProperty.Register(
			"TextTemplate",
			typeof (DataTemplate),
			typeof (AdsControl),
			new PropertyMetadata(null));

		/// <summary>Identifies the <see cref="ImageTemplate" /> dependency property.</summary>
		public static readonly DependencyProperty ImageTemplateProperty = DependencyProperty.Register(
			"ImageTemplate",
			typeof (DataTemplate),
			typeof (AdsControl),
			new PropertyMetadata(null));

		/// <summary>Identifies the <see cref="XhtmlTemplate" /> dependency property.</summary>
		public static readonly DependencyProperty XhtmlTemplateProperty = DependencyProperty.Register(
			"XhtmlTemplate",
			typeof (DataTemplate),
			typeof (AdsControl),
			new PropertyMetadata(null));

		/// <summary>Identifies the <see cref="ErrorTemplate" /> dependency property.</summary>
		public static readonly DependencyProperty ErrorTemplateProperty = DependencyProperty.Register(
			"ErrorTemplate",
			typeof (DataTemplate),
			typeof (AdsControl),
			new PropertyMetadata(null));

		/// <summary>Identifies the <see cref="EmptyContent" /> dependency property.</summary>
		public static readonly DependencyProperty EmptyContentProperty = DependencyProperty.Register(
			"EmptyContent",
			typeof (object),
			typeof (AdsControl),
			new PropertyMetadata(null));

		/// <summary>
		/// Both services come from the constructor and are used without null checks, so they must
		/// be non-null.
		/// </summary>
		private readonly IAdsService _service;
		private readonly IBrowser _browser;

		private ContentPresenter _contentPresenter;
		private FrameworkElement _visualRoot;
		private bool _isReady;
		private AdDefinition _currentAd;

		/// <summary>Gets or sets the text Template.</summary>
		public DataTemplate TextTemplate
		{
			get { return (DataTemplate) GetValue(TextTemplateProperty); }
			set { SetValue(TextTemplateProperty, value); }
		}

		/// <summary>Gets or sets the template for image ads.</summary>
		/// <value>The template.</value>
		public DataTemplate ImageTemplate
		{
			get { return (DataTemplate) GetValue(ImageTemplateProperty); }
			set { SetValue(ImageTemplateProperty, value); }
		}

		/// <summary>Gets or sets the template for xhtml ads.</summary>
		/// <value>The xhtml template.</value>
		public DataTemplate XhtmlTemplate
		{
			get { return (DataTemplate) GetValue(XhtmlTemplateProperty); }
			set { SetValue(XhtmlTemplateProperty, value); }
		}

		/// <summary>Gets or sets the template for errors with ads (i.e. the ad service is down).</summary>
		/// <value>The error template.</value>
		public DataTemplate ErrorTemplate
		{
			get { return (DataTemplate) GetValue(ErrorTemplateProperty); }
			set { SetValue(ErrorTemplateProperty, value); }
		}

		/// <summary>Gets or sets the content to be displayed when empty.</summary>
		/// <value>The empty content.</value>
		public object EmptyContent
		{
			get { return GetValue(EmptyContentProperty); }
			set { SetValue(EmptyContentProperty, value); }
		}

		/// <summary>Default constructor.</summary>
		/// <remarks>This is required to support design time instantiation.</remarks>
		public AdsControl()
			: this(ServiceLocator.Current.GetInstance<IAdsService>(), ServiceLocator.Current.GetInstance<IBrowser>())
		{
		}

		/// <summary>Public constructor for service injection.</summary>
		public AdsControl(IAdsService service, IBrowser browser)
		{
			// Set style key for custom control default template
			DefaultStyleKey = typeof(AdsControl);

            _service = service;
            _browser = browser;
			
			Loaded += OnLoaded;
		}

		/// <summary>Invoked when the application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application.</summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Get visual root
			_visualRoot = GetTemplateChild(VisualRootPartName) as FrameworkElement
			              ?? new Border();

			// Get Content Presenter
			_contentPresenter = GetTemplateChild(ContentPresenterPartName) as ContentPresenter
			                    ?? new ContentPresenter();

			// With no EmptyContent the control stays collapsed until an ad with a template
			// arrives; otherwise the placeholder is shown instead.
			if (EmptyContent==null)
			{
				_visualRoot.Visibility = Visibility.Collapsed;
			}
			else
			{
				_contentPresenter.Content = EmptyContent;
				_visualRoot.Visibility = Visibility.Visible;
			}

			_isReady = true;
		}

		/// <summary>
		/// Each Loaded event starts a new subscription that lasts only until the next Unloaded, so
		/// reloading the control does not stack subscriptions. Ads that arrive before
		/// OnApplyTemplate has set _isReady are dropped, because the presenter and root do not
		/// exist yet.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Subscribe to ad service
			_service.GetAds().TakeUntil(this.ObserveUnloaded())
				.Where(ad => _isReady)
				.DistinctUntilChanged()
				.ObserveOn(new DispatcherScheduler(Dispatcher).AsSafe())
				.Subscribe(RefreshAd, err => this.Log().Error("Ads service subscription failed", err));
		}

		/// <summary>Called before the <see cref="E:System.Windows.Controls.ContentControl.Tap"/> event occurs.</summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnTap(System.Windows.Input.GestureEventArgs e)
		{
			// A failure while starting navigation is logged rather than thrown, and base.OnTap
			// always runs in the finally block so the Tap event is still raised.
			try
			{
				// If we have an ad and a valid click url, navigate to it
				if (_currentAd!=null && _currentAd.ClickUrl.HasValue())
				{
					// Marked handled only when there is a link to open, so taps on an ad without a
					// click URL still reach parent elements.
					e.Handled = true;

					// Navigation completes asynchronously; a false result or an error is only
					// logged, and the tap is not retried.
					_browser.NavigateToAsync(_currentAd.ClickUrl)
						.Subscribe(x => { if (!x) this.Log().Error("Browser navigation failed"); },
						           err => this.Log().Error(err.Message, err));
				}
			}
			catch (Exception err)
			{
				this.Log().Error(err);
			}
			finally
			{
				base.OnTap(e);
			}
		}

		/// <summary>
		/// Runs on the dispatcher through ObserveOn, since it touches visual elements. An ad type
		/// with no matching template, or a template left null, collapses the whole control instead
		/// of showing an empty frame.
		/// </summary>
		private void RefreshAd(AdDefinition ad)
		{
			// The check avoids formatting the message when debug logging is off.
			if (this.Log().IsDebugEnabled)
			{
				this.Log().DebugFormat("Displaying new [{0}] ad [{1}]", ad.Type, ad.ClickUrl);
			}

			DataTemplate template = null;
			switch (ad.Type)
			{
				case AdType.Text:
					template = TextTemplate;
					break;
				case AdType.Image:
					template = ImageTemplate;
					break;
				case AdType.Xhtml:
					template = XhtmlTemplate;
					break;
				case AdType.Error:
					template = ErrorTemplate;
					break;
			}

			// Stored before the template check so a tap still follows the latest ad's click URL
			// even when that ad is not displayed.
			_currentAd = ad;
			if (template==null)
			{
				_visualRoot.Visibility = Visibility.Collapsed;
				return;
			}

			_contentPresenter.ContentTemplate = template;
			_contentPresenter.Content = ad;
			_visualRoot.Visibility = Visibility.Visible;
		}
	}
}
