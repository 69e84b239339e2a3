/*
 * Contract for publishing a URI over NFC as an observable result and receiving inbound URIs as a
 * stream.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using Windows.Foundation;
namespace Valraria.Business.Contracts {
    public interface INfcService : IDisposable {
        IObservable<INfcUriPublication> PublishUri(Uri uri);
        IObservable<Uri> InboundUris { get; }
    }
}
