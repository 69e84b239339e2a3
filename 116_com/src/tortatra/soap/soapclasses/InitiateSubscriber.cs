using System;

namespace com.tortatra.soap.soapclasses
{
    /// <summary>
    /// Result of initiateSubscriber; a new instance reports false until Status is set.
    /// </summary>
    public class InitiateSubscriber
    {
        // Response status for reponse initiatesubscriber() API.
        private Boolean _status;

        #region [ Initialisation Block ]
        /// <summary>
        /// default constructor for InitiateSubscriber response object.
        /// </summary>
        /// 
        public InitiateSubscriber() {
            _status = false;
        }

        /// <summary>
        /// constructor with status.
        /// </summary>
        /// <param name="status">boolean to know if the initiateSubscriber is successfull<param>
        public InitiateSubscriber(Boolean status) {
            _status = status;
        }
        #endregion

        #region [ Setter and Getter Block ]

        /// <summary>
        /// Getter & Setter for status
        /// </summary>
        public Boolean Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
        #endregion

    }
}
