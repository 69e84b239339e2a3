  /*
   * Builds and sends the request that adds a playlist to the favorites, using the playlist source
   * and name. Each parameter property returns its ready-encoded query fragment, or nothing when
   * unset, and GetList joins them after the ADDFAV path and the mid parameter. OnSuccess does
   * nothing with the reply, so callers learn only the result code raised by PRBase.
   */
  using Platform;
  using System.Net;
  using System.Windows;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    /// <summary>
    /// API to add a playlist to the list of favorite playlist.
    /// </summary>
    internal class PRAddFavorite : PRBase
    {
      #region Members

      private string playlist;
      private string playlistname;

      #region Required Parameters
      #endregion Required Parameters

      #region Optional Parameters

      #endregion Optional Parameters

      #endregion Members

      #region Properties

      internal string Playlist
      {
        get
        {
          // An unset value leaves the parameter out of the query entirely rather than sending it
          // empty.
          if (string.IsNullOrEmpty(playlist))
          {
            return (string.Empty);
          }

          return ("&playlist_src=" + HttpUtility.UrlEncode(playlist));
        }

        set
        {
          playlist = value;
        }
      }

      internal string PlaylistName
      {
        get
        {
          if (string.IsNullOrEmpty(playlistname))
          {
            return (string.Empty);
          }

          return ("&playlist_name=" + HttpUtility.UrlEncode(playlistname));
        }

        set
        {
          playlistname = value;
        }
      }

      #endregion Properties

      internal PRAddFavorite()
      {
      }

      ~PRAddFavorite()
      {
      }

      internal void GetList()
      {
        // With playlist "12" and name "Rock", this yields
        // "/RADDFAV?mid=...&playlist_src=12&playlist_name=Rock".
        string work = APIConstants.ADDFAV + MiroviaID +
            Playlist + PlaylistName;

        SubmitGet(work, APIConstants.API_URL);
      }

      protected override void OnError()
      {
      }

      protected override void OnFail()
      {
      }

      protected override void OnCancel()
      {
      }

      protected override void OnSuccess(XDocument Result)
      {
      }
    } // End of class.
  } // End of namespace.
