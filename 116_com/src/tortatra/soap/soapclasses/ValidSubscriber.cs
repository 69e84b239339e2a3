using com.tortatra.basis;
using System.Windows.Threading;

namespace com.tortatra.soap.soapclasses
{
    /// <summary>
    /// Result text of isValidSubscriber, expected to compare against VALIDSUB or INVALIDSUB; it is
    /// "default" until set.
    /// </summary>
    public class ValidSubscriber
    {
        // Result of the isValidSubscriber() API
        private string _result;

        #region [ Initialisation Block ]

        /// <summary>
        /// default constructor for ValidSubscriber object.
        /// </summary>
        /// 
        public ValidSubscriber() {
            _result = "default";
        }

        /// <summary>
        /// constructor with result_action.
        /// </summary>
        /// <param name="result">result of isValidSubscriber() API response<param>
        public ValidSubscriber(string result) {
            _result = result;
        }

        #endregion

        #region [ Setter and Getter Block ]

        /// <summary>
        /// Getter & Setter for result
        /// </summary>
        public string Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        #endregion
    }
}
