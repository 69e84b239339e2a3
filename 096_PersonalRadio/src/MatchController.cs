  /*
   * Runs an artist search through PRMatch, capped at 50 returns, and exposes the matching artist
   * elements as MatchResults for binding. SearchByArtist sets the artist and sends the request. On
   * success, ResultEvent projects each item in the reply's table to its artist child.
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
    public class MatchController : Controller
    {
      #region Private Members

      private IEnumerable<XElement> matchresults;

      #endregion Private Members

      #region Public Properties

      public IEnumerable<XElement> MatchResults
      {
        get
        {
          return (matchresults);
        }

        private set
        {
          if (value != matchresults)
          {
            matchresults = value;
            NotifyPropertyChanged("MatchResults");
          }
        }
      }

      #endregion Public Properties

      #region Constructors

      public MatchController(String mspotid)
          : base(mspotid)
      {
      }

      #endregion Constructors

      #region Public Methods

      public void SearchByArtist(String artist)
      {
        PRMatch match = personalradio as PRMatch;

        match.Artist = artist;

        match.GetMatch();
      }

      #endregion Public Methods

      #region Private Methods

      protected override void Init(string mspotid)
      {
        personalradio = new PRMatch
        {
          MiroviaID = mspotid,
          MaxReturns = (50).ToString()
        };
      }

      protected override void ResultEvent(WEBAPI_RESULT result)
      {
        if (WEBAPI_RESULT.SUCCESS == result)
        {
          // The query is deferred, so the elements are read when a listener enumerates
          // MatchResults, not here. Each success creates a new query object, which is a different
          // reference, so MatchResults is raised even when the contents equal the last search's.
          MatchResults = from c in personalradio.ServerResults.Element("table").Elements("item")
                         select c.Element("artist");
        }
      }

      #endregion Private Methods

    } // End of class
  } // End of namespace
