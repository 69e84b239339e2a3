using System;
using System.Collections.Generic;
using System.Device.Location;
using CyvoTro;
using DALVERO;

namespace FamilyMap.UI
{
    /// <summary>
    /// The calls to the locator service that LoggingInCalls makes for the sign-in pages, and how it
    /// reports them.
    /// </summary>
    public enum ServerCallName { ELoadingBaseURL, ELoginCall, EAccountData, ECooridnateData, EPlacesData }

    public delegate void ServerCallStatusDelegate(ServerCallName callType, Constants.ServerCallStatus callStatus, object extraPara);

    public delegate void ShowErrorPopup(Exception ee);

    // The main menu's items.
    public delegate void PlacesTapped();
    public delegate void SchedulesTapped();
    public delegate void HitoryTapped();
    public delegate void SettingsTapped();
    public delegate void LogoutTapped();

    public delegate void SeletcedLocated(HistoryItemViewModel item);
    public delegate void ScheduleSelected(ScheduleItemModel schedule);
    public delegate void CreateSchedule(long assetId);

    // The maps' place icons and circles.
    public delegate void NotifySelectedPlaceChangeDelegate(string placeName);
    public delegate void IconTappedDelegate(string placeName);
    public delegate void AddPlacecallDelegate();
    public delegate void CircleTap(GeoCoordinate coordinate);

    /// <summary>A tree that queries walk: a node's children and its parent.</summary>
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();
        T Parent { get; }
    }
}
