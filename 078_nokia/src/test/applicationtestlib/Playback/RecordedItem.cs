/*
 * Abstract base for recorded playback steps that holds the data every step shares: the context and
 * time offset it was recorded at, a pause time, application, device and synchronization IDs, a
 * step number, a selection flag and a free-text comment. GetProperties appends the names of these
 * properties to the list the base class returns, and subclasses extend that same list in turn. The
 * TargetCoordinatesBy setter accepts only values that ApplicableTargetsBy yields, so a subclass
 * that supports other targeting modes widens that sequence by overriding it. Subclasses supply the
 * two descriptions and can build on GetDescriptionForTimeOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using System.Collections.Generic;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// KnownType names the derived types a DataContractSerializer may meet where a RecordedItem is
    /// declared, so a new concrete step type may need its own entry here to deserialize.
    /// </summary>
    [DataContract(Name = "RecordedItem", Namespace = "http://www.vendor.example/UITestManager")]
    [KnownType(typeof(UserActionBase))]
    [KnownType(typeof(RequestToPhoneBase))]
    [KnownType(typeof(AnotherDeviceAction))]
    [KnownType(typeof(RecordedXmlScreenshot))]
    [KnownType(typeof(ResponseFromPhoneBase))]
    [KnownType(typeof(UserActionScreenDialog))]
    public abstract class RecordedItem : BaseItem, ITimeOffsetedRecordedItem, ISynchronizedRecordedItem
    {
        /// <summary>
        /// Starts at NotApplicable, the one value the base ApplicableTargetsBy yields.
        /// </summary>
        TargetBy _targetCoordinatesBy = TargetBy.NotApplicable;        
        /// <summary>
        /// New items start selected.
        /// </summary>
        bool _isSelected = true;
        int _stepNumber = 0;
        /// <summary>
        /// Comment starts as an empty string rather than null.
        /// </summary>
        string _comment = string.Empty;
        public abstract string DescriptionShort { get; }
        public abstract string DescriptionLong { get; }

        public RecordedItem(ContextType contextType, double timeOffset)
        {
            this.ContextType = contextType;
            this.TimeOffset = timeOffset;
        }

        ContextType _contextType;
        public ContextType ContextType
        {
            get { return this._contextType; }
            set { this._contextType = value; }
        }

        double _timeOffset;
        public virtual double TimeOffset
        {
            get { return this._timeOffset; }
            set { this._timeOffset = value; }
        }
        double _pauseTime;
        public double PauseTime
        {
            get { return this._pauseTime; }
            set { this._pauseTime = value; }
        }

        string _applicationID;
        public string ApplicationID
        {
            get { return this._applicationID; }
            set { this._applicationID = value; }
        }

        public TargetBy TargetCoordinatesBy
        {
            get
            {
                return _targetCoordinatesBy;
            }
            set
            {
                // Any value missing from ApplicableTargetsBy is replaced by its first element, so
                // with the base sequence every assignment ends as NotApplicable; an override that
                // yields nothing makes the [0] index throw ArgumentOutOfRangeException.
                List<TargetBy> applicableTargets = new List<TargetBy>(this.ApplicableTargetsBy);
                if (!applicableTargets.Contains(value))
                {
                    value = applicableTargets[0];
                }                

                if (_targetCoordinatesBy == value)
                {
                    return;
                }
                else
                {
                    _targetCoordinatesBy = value;
                }

            }
        }

        /// <summary>
        /// Names are appended after the base class's own, each matching a public property of this
        /// class, so renaming one of these properties also means renaming its string here.
        /// </summary>
        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("ContextType");
            retVal.Add("TimeOffset");
            retVal.Add("IsSelected");
            retVal.Add("TargetCoordinatesBy");
            retVal.Add("ApplicationID");
            retVal.Add("PauseTime");
            retVal.Add("SynchronizationID");
            retVal.Add("DeviceID");
            retVal.Add("StepNumber");
            retVal.Add("Comment");
            return retVal;
        }


        public virtual bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                else
                {
                    _isSelected = value;
                }

            }
        }

        public virtual int StepNumber
        {
            get
            {
                return _stepNumber;
            }
            set
            {
                if (_stepNumber == value)
                {
                    return;
                }
                else
                {
                    _stepNumber = value;
                }

            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (_comment == value)
                {
                    return;
                }
                else
                {
                    _comment = value;
                }

            }
        }

        /// <summary>
        /// The offset is cast to int, dropping the fraction: DeviceID "A1" and 12.7 give
        /// "DeviceID:A1; Time:12;", while a null or empty DeviceID gives just "Time:12;".
        /// </summary>
        protected string GetDescriptionForTimeOffset(double timeOffset)
        {
            return string.Format("{0}Time:{1};", string.IsNullOrEmpty(DeviceID) ? "" : string.Format("DeviceID:{0}; ", DeviceID), (int)timeOffset);
        }

        /// <summary>
        /// Overrides list the modes a step type supports; the first one yielded is the fallback the
        /// TargetCoordinatesBy setter uses.
        /// </summary>
        public virtual IEnumerable<TargetBy> ApplicableTargetsBy
        {
            get 
            {
                yield return TargetBy.NotApplicable;
            }
        }


        string _synchonizationID;

        public string SynchronizationID
        {
            get { return this._synchonizationID; }
            set { this._synchonizationID = value; }
        }

        string _deviceID;

        public string DeviceID
        {
            get { return this._deviceID; }
            set { this._deviceID = value; }
        }
    }
}
