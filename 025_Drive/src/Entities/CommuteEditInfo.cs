using System;

namespace Drive.Entities
{
    /// <summary>
    /// The commute being set up or edited: its start, end and times, and which of them the user is
    /// picking now.
    /// </summary>
    public class CommuteEditInfo
    {
        public enum EditState
        {
            None,
            StartPoint,
            EndPoint
        }

        public EditState CurrentEditState { get; private set; }
        public bool IsCommuteEditMode { get { return CurrentEditState != EditState.None; } }
        public bool IsManualCreation { get; set; }
        public bool IsStartPointCurrentPosition { get; set; }
        public Destination StartPoint { get; set; }
        public Destination EndPoint { get; set; }
        public DateTime? ToTime { get; set; }
        public DateTime? BackTime { get; set; }
        public bool HasStartPoint { get { return StartPoint != null; } }
        public bool HasEndPoint { get { return EndPoint != null; } }
        public bool HasToTime { get { return ToTime.HasValue; } }

        public void SetCurrentEditState(EditState state)
        {
            CurrentEditState = state;
        }

        /// <summary>
        /// The picked place becomes the point being picked now; a start also says whether it is the phone's own place.
        /// </summary>
        public void SetEditedPoint(Destination point, bool isCurrentPosition)
        {
            if (CurrentEditState == EditState.StartPoint)
            {
                StartPoint = point;
                IsStartPointCurrentPosition = isCurrentPosition;
            }
            else
            {
                EndPoint = point;
            }
        }
    }
}
