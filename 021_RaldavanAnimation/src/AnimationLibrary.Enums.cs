using System;
using System.Windows.Media.Animation;

namespace Raldavan.Animation
{
    /// <summary>
    /// Defines supported animation states.
    /// </summary>
    public enum AnimationState
    {
        /// <summary>
        /// The animation is running.
        /// </summary>
        Running,
        /// <summary>
        /// The animation is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// The animation is stopped.
        /// </summary>
        Stopped
    }

    /// <summary>
    /// Behavior a animation stops used when stopping an animation.
    /// </summary>
    [Flags]
    public enum AnimationStopBehavior
    {
        /// <summary>
        /// The animation reaches its endvalue (as defined by the animation).
        /// </summary>
        ReachEndValue = 1 << 0,
        /// <summary>
        /// The animation will reset the property back to its startvalue (as defined by the animation).
        /// </summary>
        ResetStartValue = 1 << 1,
        /// <summary>
        /// The animation retains its current value.
        /// </summary>
        StopAndKeepValue = 1 << 2,
        /// <summary>
        /// Requests that a completed event is fired.
        /// </summary>
        FireCompleted = 1 << 3
    }

    /// <summary>
    /// Defines the supported animation properties
    /// </summary>
    public enum EnumAnimationProperties
    {
        /// <summary>
        /// Translation in x direction.
        /// </summary>
        TranslateX = 0,
        /// <summary>
        /// Translation in y direction.
        /// </summary>
        TranslateY = 1,
        /// <summary>
        /// Rotation around the z axis
        /// </summary>
        RotateZ = 2,
        /// <summary>
        /// Rotation around the y axis
        /// </summary>
        RotateY = 3,
        /// <summary>
        /// Rotation around the x axis
        /// </summary>
        RotateX = 4,
        /// <summary>
        /// Changes the opacity of the element.
        /// </summary>
        Opacity = 5,
        /// <summary>
        /// Scales the element in the x direction
        /// </summary>
        ScaleX = 6,
        /// <summary>
        /// Scales the element in the y direction
        /// </summary>
        ScaleY = 7,
        /// <summary>
        /// Custom (user defined) animation property.
        /// </summary>
        Custom = 8

    }
}
