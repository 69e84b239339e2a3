using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Alrovia.Foundation.Network;
using protocol = com.alrovia.framework.protocol;

namespace BackgroundScheduledTaskAgent
{
    /// <summary>
    /// Class that returns the HomeOrWork ETA call Result
    /// </summary>
    public class HomeOrWorkETAResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether Result is successful.
        /// </summary>
        public bool IsSuccessful { get; set; }

        
        /// <summary>
        /// Gets or sets the error. This error message has,
        ///     <ul>
        ///         <li>The error type.</li>
        ///         <li>A message describing the error in detail.</li>
        ///     </ul>
        /// </summary>
        /// <value>The error.</value>
        public NetworkRequestError Error { get; set; }

        /// <summary>
        /// Represents the ETA time for Home/work
        /// Gets or sets the ETA for home/work address.
        /// </summary>
        public int EtaTime { get; set; }

        /// <summary>
        /// Difference between the dynamic and static ETA returned by the server, in the same units
        /// as EtaTime.
        /// </summary>
        public int DelayTime { get; set; }

    }
}
