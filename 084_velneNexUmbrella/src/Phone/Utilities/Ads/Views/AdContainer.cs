/*
 * Shows ads from an ads service inside a templated control. Changes to ServiceInfo or
 * Configuration, and applying the template, all lead to one Update call. Update asks the service
 * for a stream of views and puts each view into the template's presenter on the dispatcher.
 * Property changes are ignored until OnApplyTemplate has created the presenter and scheduler, and
 * that method then replays the current values. Each update replaces the previous subscription, so
 * only the latest service and configuration drive the content.
 */
namespace velneNex.Umbrella.Phone.Utilities.Ads.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Utilities.Core.Ads;
    using velneNex.Umbrella.Views.Extensions;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;

    [TemplatePart(Name = PresenterPartName, Type = typeof(ContentPresenter))]
    public class AdContainer : Control
    {
        public const string PresenterPartName = "PART_presenter";

        public static readonly DependencyProperty ServiceInfoProperty = DependencyProperty.Register("ServiceInfo", typeof(object), typeof(AdContainer), new PropertyMetadata(null, OnServiceInfoChanged));
        private IDisposable _subscription;
        private ContentPresenter _presenter;
        private bool _isReady;
        private IScheduler _dispatcher;

        /// <summary>
        /// The new service info is paired with whatever configuration the control currently holds.
        /// </summary>
        private static void OnServiceInfoChanged(DependencyObject snd, DependencyPropertyChangedEventArgs e)
        {
            var container = (AdContainer)snd;
            var ai = (IAdsServiceInfo)e.NewValue;
            container.Update(ai, container.Configuration);
        }

        public IAdsServiceInfo ServiceInfo
        {
            get { return (IAdsServiceInfo)GetValue(ServiceInfoProperty); }
            set { SetValue(ServiceInfoProperty, value); }
        }

        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(object), typeof(AdContainer), new PropertyMetadata(null, OnConfigurationChanged));

        /// <summary>
        /// The new configuration is combined with the current ServiceInfo. While that is still
        /// null, Update does nothing and the configuration waits for a service.
        /// </summary>
        private static void OnConfigurationChanged(DependencyObject snd, DependencyPropertyChangedEventArgs e)
        {
            var container = (AdContainer)snd;
            var config = e.NewValue;
            container.Update(container.ServiceInfo, config);
        }

        public object Configuration
        {
            get { return GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        public AdContainer()
        {
            DefaultStyleKey = typeof(AdContainer);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template lacks the part, a presenter outside the visual tree is used, so
            // later content assignments never hit null.
            _presenter = (GetTemplateChild(PresenterPartName) as ContentPresenter) ?? new ContentPresenter();
            _dispatcher = new DispatcherScheduler(Dispatcher).AsSafe();
            _isReady = true;
            Update();
        }

        private void Update()
        {
            Update(ServiceInfo, Configuration);
        }

        private void Update(IAdsServiceInfo serviceInfo, object configuration)
        {
            if (!_isReady || serviceInfo == null)
            {
                return;
            }

            // Disposing first stops the old stream from writing into the presenter once the new
            // one starts. A null service returns earlier and leaves the old subscription and
            // content in place.
            _subscription.SafeDispose();
            _subscription = serviceInfo
                .GetViews(new AdContainerInfo(this, configuration, _dispatcher))
                .ObserveOn(_dispatcher)
                .Do(view =>
                {
                    _presenter.Content = view;
                })
                .SubscribeToElement(this, _ => { }, e => this.Log().Error("Failled to get the view for ads", e), () => { });
        }
    }
}
