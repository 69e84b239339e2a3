using nokia.test.applicationtestlib.Enums;


namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Describes where a pointer action happened so playback can find the same element again.
    /// </summary>
    public interface IPointBaseRecorderItem
    {

        /// <summary>
        /// X and Y coordinates where the target was. Used to resolve target the target.
        /// </summary>
        double CoordinateX { get; set; }
        /// <summary>
        /// Screen coordinates depend on PageOrientation; replay in another orientation may hit a
        /// different element.
        /// </summary>
        double CoordinateY { get; set; }


        /// <summary>
        /// X and Y coordinates where the target was relative to target's internal screen size
        /// </summary>
        double InternalCoordinateX { get; set; }
        /// <summary>
        /// Relative to the target's own size, so the point remains valid when the element moves.
        /// </summary>
        double InternalCoordinateY { get; set; }


        /// <summary>
        /// Target name. Used to resolve target the target.
        /// </summary>
        string ElementName { get; set; }

        /// <summary>
        /// Target identification on how to find target name, coordinates or both.
        /// </summary>
        TargetBy TargetCoordinatesBy { get; set; }


        /// <summary>
        /// Defines is the action done in certain popup. Optional parameter.
        /// </summary>
        int? PopupIndex { get; set; }


        /// <summary>
        /// Recorded Item specifies the page orientation when action was done. Coordinates and target most likely differ on different orientations.
        /// </summary>
        DeviceOrientationEnum PageOrientation{get;set;}

    }

}
