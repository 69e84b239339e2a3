/*
 * Declares the ICONIC and FLIP tile styles. It also declares the contract a background agent's
 * resources implement to refresh the tile and badge from an IBackgroundAgent code.
 */
using Microsoft.Phone.Controls;

using System.IO.IsolatedStorage;



using System.Windows.Resources;



using com.tortatra.backgroundagent;



namespace com.tortatra.backgroundagent
{
    public enum TypeOfTile
    {
        ICONIC = 0,
        FLIP = 1
    }
}

namespace PhonebackupBackgroundAgent
{
    public interface IBackgroundAgentResources
    {
        /// <summary>
        /// Update tile and badge
        /// </summary>
        /// <param name="a_Source">type specified in IBackgroundAgent</param>
        void UpdateNotification(int a_Source);
    }
}
