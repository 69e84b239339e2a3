/*
 * Declares two void delegate types that take no arguments.
 */
#region Imports

using System.Windows.Controls;

#endregion // Imports


namespace Media.Playlist
{
  public delegate void MetaDataReadyDelagate() ;
  public delegate void PlayListRefreshCompleteDelegate();
}
