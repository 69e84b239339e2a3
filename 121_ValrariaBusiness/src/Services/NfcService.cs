/*
 * Sends and receives URIs over NFC, using an acknowledgement handshake between two copies of the
 * app. The proximity device is opened lazily on first use. Its matching custom records flow
 * through one connected stream, which feeds both the inbound URI stream and the waits for
 * acknowledgements. On each device arrival, PublishUri sends a custom record tagged with a fresh
 * Guid and waits up to 700 ms for an Ack carrying that Guid. If none arrives, it publishes a plain
 * NDEF URI message instead.
 */
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.Base;
using System;
using System.Linq;
using Windows.Networking.Proximity;
using ApplicationFramework.Ndef;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Threading;
using velneNex.Umbrella.WinRT.Utilities.Core.Proximity;
using velneNex.Umbrella;
using Valraria.Business.Contracts;
namespace Valraria.Business.Services
{
    public sealed class NfcService : INfcService, IDisposable
    {
        static readonly TimeSpan DelayForFallback = TimeSpan.FromMilliseconds(700);

        public NfcService(
           string ndefCustomTypePrefix,
           IScheduler scheduler)
        {
            _ndefCustomTypePrefix = ndefCustomTypePrefix;
            _scheduler = scheduler;
        }

        void Init()
        {
            // This is the fast path on the volatile flag. The second check inside the lock stops
            // two threads from both opening the device.
            if (_isInitialized)
            {
                return;
            }

            lock (this)
            {
                if (_isInitialized)
                {
                    return;
                }

                // The flag is set before the device is opened, so a failing or absent device is
                // never retried. _device then stays null, and both public members return
                // Observable.Never.
                _isInitialized = true;

                try
                {
                    _device = ProximityDevice.GetDefault();
                }
                catch
                {
                    _device = null;
                    return;
                }

                if (_device == null)
                {
                    return;
                }

                // Publish plus Connect creates one device subscription that starts at once and is
                // shared by the inbound stream and every pending ack wait. _disposables owns the
                // connection.
                var inboundRecords = _device
                    .SubscribeForCustomRecord(
                        _scheduler,
                        record => CustomUriNfcRecord.IsRecordType(_ndefCustomTypePrefix, record) ? new CustomUriNfcRecord(record) : null)
                    .Trim()
                    .Publish();
                _inboundRecords = inboundRecords;
                inboundRecords.Connect().DisposeWith(_disposables);

                // Publish and RefCount share this pipeline among all InboundUris subscribers. Each
                // record is acked once however many subscribers exist, and no acks are sent while
                // there are none.
                _inboundMessages = _inboundRecords
                    // Uri mode only
                    .Where(record => record.Mode == CustomUriNfcMode.Uri)
                    // auto ACK
                    .Do(record =>
                    {
                        // The reply copies the record with Mode set to Ack, keeping its Guid so
                        // the sender can match it. Sending stops after three publish emissions or
                        // 700 ms, and nothing awaits it.
                        var ack = new CustomUriNfcRecord(record) { Mode = CustomUriNfcMode.Ack };
                        var ackMessage = new NdefMessage { ack };
                        _device
                            .PublishMessage("NDEF", ackMessage, _scheduler)
                            .Take(3)
                            .SelectCompletedAsUnit()
                            .Timeout(DelayForFallback, Observable.Return(default(Unit)))
                            .Subscribe();
                    })
                    .Select(record => record.Uri)
                    .Publish()
                    .RefCount();
            }
        }

        IObservable<bool> PublishUriToDevice(
            ProximityDevice device,
            Uri publishingUri,
            TimeSpan delayForFallback)
        {
            // DeferredStart creates a new Guid for each subscription, so each arrived device gets
            // its own transaction id.
            return
            // first generate a new Guid
            AsyncValue
                .DeferredStart(() => Guid.NewGuid(), Scheduler.Immediate)
                .SelectMany(transactionId =>
                {
                    var customMessage = new NdefMessage { new CustomUriNfcRecord(_ndefCustomTypePrefix, default(CustomUriNfcMode), publishingUri, transactionId) };

                    // The ack wait starts only after the first publish emission, and the 700 ms
                    // timeout counts from that point. A matching Ack emits true. Otherwise the
                    // plain URI message is published once and false is emitted.
                    return device
                        .PublishMessage("NDEF", customMessage, _scheduler)
                        .Take(1)
                        .SelectMany(__ =>
                            _inboundRecords
                                // ACK record
                                .Where(record =>
                                    record.TransactionId == transactionId &&
                                    record.Mode == CustomUriNfcMode.Ack)
                                .Select(_ =>
                                    {
                                        this.Log().Debug("Custom NDEF app-to-app message acknowledged by other app.");
                                        return true;
                                    })
                                .Take(1)
                                .Timeout(delayForFallback,
                                Observable.Select(
                                // fallback to Uri message
                                    device.PublishUriMessage(publishingUri, _scheduler).Take(1), _ =>
                                    {
                                        this.Log().Debug("Fallback to NDEF:Uri message.");
                                        return false;
                                    })));
                });
        }

        #region INfcService Members

        public IObservable<INfcUriPublication> PublishUri(Uri uri)
        {
            Init();

            if (_device == null)
            {
                return Observable.Never<INfcUriPublication>();
            }

            // SelectMany runs one handshake per arriving device, so handshakes for devices that
            // arrive close together can overlap.
            return
                _device
                    .ListenDevicesArrived()
                    .SelectMany(device => PublishUriToDevice(device, uri, DelayForFallback))
                    .Select(
                        appToApp =>
                            new NfcUriPublication(appToApp));
        }

        /// <summary>
        /// Triggers initialisation; never emits when no proximity device is available.
        /// </summary>
        public IObservable<Uri> InboundUris
        {
            get
            {
                Init();
                return _inboundMessages ?? Observable.Never<Uri>();
            }
        }

        #endregion

        readonly string _ndefCustomTypePrefix;
        readonly IScheduler _scheduler;
        readonly CompositeDisposable _disposables = new CompositeDisposable();
        volatile bool _isInitialized;
        ProximityDevice _device;
        IObservable<Uri> _inboundMessages;
        IObservable<CustomUriNfcRecord> _inboundRecords;

        #region IDisposable Members

        /// <summary>
        /// Disposing ends the shared device subscription that Init connected.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }

        #endregion
    }
}
