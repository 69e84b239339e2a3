/*
 * Manages a Windows Phone HTTP push channel, driven by an observable on/off flag. Each flag value,
 * handled on the registration scheduler, either unregisters the named channel's URI and closes the
 * channel, or finds or creates the channel and hands its URI to the registrar. When the channel
 * URI updates, the channel is bound to shell tiles and toasts. Raw notifications from the channel
 * are pushed into one shared subject that callers observe. The constructor starts observation at
 * once, and Dispose releases it.
 */
using Microsoft.Phone.Notification;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using velneNex.Umbrella;
using System.Net;
using System.IO;

namespace velneNex.Umbrella.Phone.Utilities.Push
{
    /// <summary>
    /// Defines a service to manage push notifications.
    /// </summary>
    public class PushNotificationService : IPushNotificationService, IDisposable
    {
        private const string SettingKey = "PushNotificationService.IsEnabled";

        /// <summary>
        /// Holds the flag subscription and the raw-notification serial disposable, so disposing it
        /// stops both.
        /// </summary>
        private readonly CompositeDisposable _subscriptions =
            new CompositeDisposable();

        /// <summary>
        /// Assigning a new subscription here disposes the previous one, so re-enabling replaces the
        /// old raw-notification handler instead of adding a second one.
        /// </summary>
        private readonly SerialDisposable _rawNotificationSubscription =
            new SerialDisposable();

        /// <summary>
        /// This one subject outlives channel re-creation, so a caller who subscribes once keeps
        /// receiving notifications after the flag is toggled off and on.
        /// </summary>
        private readonly Subject<IRawNotification> _rawNotifications =
            new Subject<IRawNotification>();

        private readonly IScheduler _registrationScheduler;
        private readonly IScheduler _initScheduler;
        private readonly IObservable<bool> _isEnabled;
        private readonly string _channelName;
        private readonly IPushRegistrar _registrar;

        /// <summary>
        /// Constructs a new instance of the <see cref="PushNotificationService"/> class.
        /// </summary>
        /// <param name="registration">The registration scheduler.</param>
        ///  <param name="initScheduler">The init scheduler.</param>
        /// <param name="isEnabled">The push notification enablement setting.</param>
        /// <param name="registrar">The service used to register Push Channel URIs and Tile Uris</param>
        /// <param name="channelName">The name of the notification channel to create.</param>
        public PushNotificationService(IScheduler registration, IScheduler initScheduler, IObservable<bool> isEnabled, IPushRegistrar registrar, string channelName)
        {
            _registrationScheduler = registration;
            _initScheduler = initScheduler;
            _isEnabled = isEnabled;
            _registrar = registrar;
            _channelName = channelName;

            _subscriptions.Add(_rawNotificationSubscription);

            // Observation starts inside the constructor, so every field must already be assigned
            // before this call.
            ObserveEnabled();
        }

        private void ObserveEnabled()
        {
            // SelectMany merges the operation started for each flag value, so quick toggles can
            // overlap. An error reaching Subscribe is logged and ends the observation, and later
            // flag values are then ignored.
            _isEnabled
                .ObserveOn(_registrationScheduler)
                .SelectMany(isEnabled =>
                {
                    if (!isEnabled)
                    {
                        return UnregisterChannel();
                    }
                    return CreateChannel();
                })
                .SubscribeOn(_initScheduler)
                .Subscribe(
                	_  => this.Log().DebugFormat("Push notification status changed."),
                	e => this.Log().Error("Push notification observation failed", e)
                )
                .DisposeWith(_subscriptions);
        }

        private IAsyncValue<Unit> UnregisterChannel()
        {
            // Declared outside the deferred lambda so that Finally can close whatever Find
            // returned, even when the Where below filters it out for having no URI.
            HttpNotificationChannel channel = null;
            return
                AsyncValue.DeferredStart(() => channel = HttpNotificationChannel.Find(_channelName), _registrationScheduler)
                    .Where(c => c != null && c.ChannelUri != null)
                    .AsAsyncValue()
                    .SelectValue(c =>
                        _registrar.UnregisterDevice(c.ChannelUri)
                    )
                    .Finally(() =>
                    {
                        if(channel != null)
                        {
                            channel.Close();
                        }
                    })
                    .AsAsyncValue();
        }

        private IAsyncValue<Unit> CreateChannel()
        {
            // Only a channel made here gets Open called on it; a channel returned by Find is used
            // without reopening.
            bool justCreated = false;

            var channel = HttpNotificationChannel.Find(_channelName);
            if (channel == null)
            {
                justCreated = true;
                channel = new HttpNotificationChannel(_channelName);
            }

            // Merges three sources: the current URI, each updated URI, and channel errors turned
            // into OnError.
            var registrationUris =
                Observable.Merge(

                    // Produces an existing ChannelUri when not null
                    Observable.Return(channel.ChannelUri)
                        .Where(u => u != null),

                    // Produces new uris when they become available/change
                    Observable.FromEventPattern<NotificationChannelUriEventArgs>(
                            h => channel.ChannelUriUpdated += h,
                            h => channel.ChannelUriUpdated -= h
                        )
                        .SelectMany(e =>
                            _registrar.GetTileNotificationUris()
                                .Select(n => new {TileUris = n, EventArgs = e.EventArgs})
                        )
                        .Do(e => ChannelChannelUriUpdated(channel, e.EventArgs.ChannelUri, e.TileUris))
                        .Select(e => e.EventArgs.ChannelUri),

                    // Produces update errors and throws
                    Observable.FromEventPattern<NotificationChannelErrorEventArgs>(
                            h => channel.ErrorOccurred += h,
                            h => channel.ErrorOccurred -= h
                        )
                        .SelectMany(ex =>
                            Observable.Throw<Uri>(new Exception(ex.EventArgs.Message))
                        )
                    );

            // Opening the channel and hooking raw notifications are deferred until the result is
            // subscribed.
            return registrationUris
                .DoOnSubscribe(() =>
                    {
                        if (justCreated)
                        {
                            channel.Open();
                        }

                        // Replaces any handler left from an earlier CreateChannel call. Each
                        // received notification is wrapped and forwarded to the shared subject.
                        _rawNotificationSubscription.Disposable = Observable.FromEventPattern<HttpNotificationEventArgs>(
                                n => channel.HttpNotificationReceived += n,
                                n => channel.HttpNotificationReceived -= n
                            )
                            .Do(n => _rawNotifications.OnNext(new RawNotification(n.EventArgs.Notification)))
                            .Subscribe(
                                _ => this.Log().DebugFormat("Received raw notification for channel [{0}]", _channelName),
                                  e => this.Log().ErrorFormat("Error while observing raw notifications for channel [{0}]", _channelName));
                    })
                .Catch<Uri, Exception>(ex =>
                    {
                        // Swallowing the error as an empty sequence keeps a channel failure from
                        // reaching ObserveEnabled's subscription, so later flag changes are still
                        // handled.
                        this.Log().Error("Push notification channel failed", ex);
                        return Observable.Empty<Uri>();
                    })
                .AsAsyncValue()
                .SelectValue(_registrar.RegisterDevice);
        }

        private void ChannelErrorOccurred(object sender, NotificationChannelErrorEventArgs e)
        {
            this.Log().DebugFormat("Failed to create subscription: {0}", e.Message);
        }

        /// <summary>
        /// The SupportsTiles and SupportsToasts flags decide which bindings are made. Both, one or
        /// neither can apply.
        /// </summary>
        private void ChannelChannelUriUpdated(
            HttpNotificationChannel channel, Uri newUri, Uri[] tileUris)
        {
            this.Log().DebugFormat("Got Channel URI subscription: {0}", newUri);

            if (_registrar.SupportsTiles)
            {
                // The tile URI array is copied into a Collection for BindToShellTile.
                channel.BindToShellTile(new Collection<Uri>(tileUris.ToList()));
            }
            if (_registrar.SupportsToasts)
            {
                channel.BindToShellToast();
            }
        }

        public void Dispose()
        {
            // Ends flag observation and detaches the current raw-notification handler.
            _subscriptions.Dispose();
        }



        public IObservable<IRawNotification> ObserveRawNotifications()
        {
            // Returns the subject itself, so subscribers only see notifications that arrive after
            // they subscribe.
            return _rawNotifications;
        }
    }

    /// <summary>
    /// Exposes a notification's body and headers by reading them from the wrapped object on each
    /// access.
    /// </summary>
    class RawNotification : IRawNotification
    {
        private readonly HttpNotification _notification;

        public RawNotification(HttpNotification notification)
        {
            _notification = notification;
        }


        public Stream Body { get { return _notification.Body; } }
        public WebHeaderCollection Headers { get { return _notification.Headers; } }
    }




}
