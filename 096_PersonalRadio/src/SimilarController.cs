  /*
   * Runs similarity searches through PRSimilar, capped at 50 returns, in either artist or song
   * mode. Each search method fills the request's artist, title and output fields, records the mode
   * in state and sends the request. ResultEvent then uses the saved state to decide how to read
   * the reply. Only artist mode publishes anything, as ArtistMatchResults; a song-mode reply is
   * received but not read.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Platform;
  using System.Xml.Linq;
  using System.Collections;
  using PersonalRadio.PersonalAPI;

  namespace PersonalRadio
  {
    public class SimilarController : Controller
    {
      #region Private Types

      private enum STATE
      {
        ARTIST = 0,
        SONG
      }

      #endregion Private Types

      #region Private Members

      /// <summary>
      /// Shared between the search methods and ResultEvent. Starting a second search before the
      /// first reply arrives changes how that reply is read.
      /// </summary>
      private STATE state;
      private IEnumerable<XElement> artistmatchresults;

      #endregion Private Members

      #region Public Properties

      public IEnumerable<XElement> ArtistMatchResults
      {
        get
        {
          return (artistmatchresults);
        }

        private set
        {
          if (value != artistmatchresults)
          {
            artistmatchresults = value;
            NotifyPropertyChanged("ArtistMatchResults");
          }
        }
      }

      #endregion Public Properties

      #region Constructors

      public SimilarController(String mspotid)
          : base(mspotid)
      {
      }

      #endregion Constructors

      #region Public Methods

      public void SearchByArtist(String artist)
      {
        PRSimilar similar = personalradio as PRSimilar;

        similar.Artist = artist;
        similar.Title = artist;
        similar.Output = "artist";

        state = STATE.ARTIST;

        similar.GetSimilar();
      }

      public void SearchBySong(String song)
      {
        PRSimilar similar = personalradio as PRSimilar;

        similar.Title = song;
        // Clearing the artist keeps a name from an earlier artist search out of this query,
        // because an empty value drops the parameter.
        similar.Artist = string.Empty;
        similar.Output = "song";

        state = STATE.SONG;

        similar.GetSimilar();
      }

      #endregion Public Methods

      #region Private Methods

      protected override void Init(string mspotid)
      {
        personalradio = new PRSimilar
        {
          MiroviaID = mspotid,
          MaxReturns = (50).ToString()
        };
      }

      protected override void ResultEvent(WEBAPI_RESULT result)
      {
        if (WEBAPI_RESULT.SUCCESS == result)
        {
          switch (state)
          {
            case STATE.ARTIST:
              {
                // The query is deferred, so the artist elements are read from ServerResults only
                // when listeners enumerate ArtistMatchResults.
                ArtistMatchResults = from c in personalradio.ServerResults.Element("table").Elements("item")
                                     select c.Element("artist");
              }
              break;

            case STATE.SONG:
              {
              }
              break;
          }
        }
      }

      #endregion Private Methods

    } // End of class.
  } // End of namespace.
