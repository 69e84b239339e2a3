/*
 * Defines an enumeration with exactly two directions: BACK and FORWARD.
 */
#region Imports

using System.Windows ;
using Media.Playlist;
using Media;
using Mirovia.Media;
using Logger.Log;
using Platform;

#endregion // Imports


namespace Mirovia.Media
{
public enum DIAL
{
  BACK,
  FORWARD
}
}
