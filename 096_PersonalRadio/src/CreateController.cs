  /*
   * Wraps a PRCreate request so a caller can build a playlist from an artist name and then read
   * the new playlist's id through change notifications. CreateByArtist records the artist for
   * binding, loads the request's parameters and sends it. When a successful result arrives,
   * ResultEvent pulls the id out of the reply XML into PlaylistID. Both properties have private
   * setters and raise NotifyPropertyChanged only when the value actually changes.
   */
  using System;

  using Platform;
  using PersonalRadio.PersonalAPI;
  using Microsoft.Xna.Framework.GamerServices;
  using System.Windows;
  using System.Windows.Controls;
  using Microsoft.Devices;
  using Microsoft.Xna.Framework.Media;
  using Microsoft.Xna.Framework;
  using System.Linq;
  using System.Windows.Ink;
  using System.Windows.Media.Animation;
  using Microsoft.Phone;

  namespace PersonalRadio
  {
    public class CreateController : Controller
    {
      #region Properties

      private string artist;
      public string Artist
      {
        get
        {
          return (artist);
        }

        private set
        {
          // Because the value is compared before it is assigned, setting the same artist twice
          // raises no Artist notification.
          if (value != artist)
          {
            artist = value;
            NotifyPropertyChanged("Artist");
          }
        }
      }

      private string playlistid;
      public string PlaylistID
      {
        get
        {
          return (playlistid);
        }

        private set
        {
          if (value != playlistid)
          {
            playlistid = value;
            NotifyPropertyChanged("PlaylistID");
          }
        }
      }

      #endregion Properties

      #region Constructors

      public CreateController(String mspotid)
          : base(mspotid)
      {
      }

      #endregion Constructors

      #region Public Methods

      /// <summary>
      /// Create a playlist by using an artist.
      /// </summary>
      /// <param name="artist">artist to create a playlist from</param>
      /// <param name="title">title of the playlist</param>
      public void CreateByArtist(String artist, string title)
      {
        // The cast relies on Init having stored a PRCreate in personalradio. With any other
        // request type, create is null and the assignments below throw.
        PRCreate create = personalradio as PRCreate;

        // Save the current string for binding.
        Artist = artist;

        // Set the parameters.
        create.Artist = artist;
        create.Playlist = title;

        // Make the call
        create.GetCreate();
      }

      #endregion Public Methods

      protected override void Init(string mspotid)
      {
        personalradio = new PRCreate
        {
          MiroviaID = mspotid
        };
      }

      protected override void ResultEvent(WEBAPI_RESULT result)
      {
        if (WEBAPI_RESULT.SUCCESS == result)
        {
          // Reads playlist/result/id from the parsed reply. If any element on that path is
          // missing, Element returns null and the Value access throws here.
          PlaylistID = personalradio.ServerResults
              .Element("playlist")
              .Element("result")
              .Element("id")
              .Value;
        }
      }

    } // End of class.
  } // End of namespace.
