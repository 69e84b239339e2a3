/*
 * Declares the callback delegate types through which request code reports results to listeners.
 * The requests cover assets, account, geocoding, history and URL lookups, and each kind has
 * separate success, failure and completion signatures. It also declares three small interfaces for
 * pages that expose a locating-time event, a rename-popup time event, or a popup-closed hook.
 * Nothing here holds state or runs logic; callers pick a signature and the receiving code supplies
 * the method body.
 */
using Windows.Networking.Proximity;
using DALVERO;
using System;
using System.Windows;
using Windows.Phone.Networking.Voip;

namespace LLDataManager
{
    public delegate void AssetImageUpdatedNotifier(Int64 assetId);

    public delegate void AssetsReqSuccessNotifier();

    public delegate void AssetsReqFailWithException(Exception ee);

    public delegate void AccountReqSuccessNotifier();

    public delegate void AccountReqSuccessNotifierWithObject(object obj);

    public delegate void AccountReqFailWithException(Exception ee);

    /// <summary>
    /// Carries the asset id together with an Int32 array, so a listener learns both which asset and
    /// what buffer the request produced.
    /// </summary>
    public delegate void AssetsReqforImage(long assetId, Int32[] buffer);

    public delegate void GeocodeReqSuccessNotifier(object result);

    public delegate void GeocodeReqFailWithException(Exception e);

    public delegate void GeocodeReqCompleteCallback();

    public delegate void HistoryReqSuccessNotifier(object result);

    public delegate void HistoryReqSuccessNotifierWithID(object result, Int64 id);

    public delegate void HistoryReqFailWithException(Exception ee);

    public delegate void HistoryReqCompleted();

    public delegate void AccountReqCompleted();

    public delegate void AssetsLocatingReqNotifier(Int64 assetId);

    public delegate void AssetsLocatingWebExceptionThrown(Exception ee, Int64 assetId);

    public delegate void AssetsLocatingWebExceptionThrownWithId(Exception ee, Int64 assetId);

    /// <summary>
    /// The TimeSpan is nullable, so a handler must accept a missing latency value for the given
    /// asset.
    /// </summary>
    public delegate void AssetsLocateLatency(TimeSpan? timeSpan, Int64 assetId);

    public delegate void AssetDeleteComplete();

    public delegate void AssetAddSucessNotifier(TAsset asset);

    public delegate void AssetRenamed(Int64 assetId, String name);

    public delegate void GetUrlSuccess(String url);

    public delegate void GetUrlFailed(Exception e);

    public delegate void AssetPointerChangeDelegate();

    /// <summary>
    /// Paired with AssetRemoved below: this one is for a notice before an asset goes, the next for
    /// after, both keyed by the asset id.
    /// </summary>
    public delegate void AssetWillGetRemoved(Int64 assetId);
    public delegate void AssetRemoved(Int64 assetId);

    public interface ILocatingTimeEvent
    {
        event EventHandler OnLocatingTimeEvent;
    }

    public interface IPopupPage
    {
        void PopupClosed();
    }

    public interface IRenamePopupTimeEvent
    {
        event EventHandler OnRenamePopupTimeEvent;
    }
}
