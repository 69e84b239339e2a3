using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// Positioning with road data from map matching on top of plain position and status.
    /// </summary>
    public interface IPositioningService : ISimplePositioningService
    {
        /// <summary>
        /// Time the GPS signal was last lost.
        /// </summary>
        DateTime GpsLostTime { get; }
        bool GpsReady { get; }
        bool DeviceLocationSettingEnabled { get; }
        bool IsOnMotorway { get; }
        bool PositionWithinTunnel { get; }
        string RouteName { get; }
        string RoadName { get; }
        /// <summary>
        /// Speed limit for the current road position.
        /// </summary>
        double SpeedLimit { get; }
        bool IsPositionMapMatched { get; }
        bool Enabled { get; }

        void Suspend( IDictionary<string, object> state );
        /// <summary>
        /// comingFromTombstoning tells the service whether the app process was restarted, rather
        /// than just resumed.
        /// </summary>
        void Resume( IDictionary<string, object> state, bool comingFromTombstoning );

        /// <summary>
        /// This method is available since we needed a way to
        /// get the first position before the crashtoolkit started
        /// the app. 
        /// </summary>
        Task<GeoCoordinate> GetPositionAsync();
    }
}
