  using System;
  using Platform;
  using PersonalRadio.PersonalAPI;

  namespace PersonalRadio
  {
    public class DiscCutController : Controller
    {
      #region Properties

      private string disc;
      public string Disc
      {
        get
        {
          return (disc);
        }

        private set
        {
          if (value != disc)
          {
            disc = value;
            NotifyPropertyChanged("Disc");
          }
        }
      }

      private string cut;
      public string Cut
      {
        get
        {
          return (cut);
        }

        private set
        {
          if (value != cut)
          {
            cut = value;
            NotifyPropertyChanged("Cut");
          }
        }
      }

      #endregion Properties

      #region Constructors

      public DiscCutController(String mspotid)
          : base(mspotid)
      {
      }

      #endregion Constructors

      #region Public Methods

      public void FindDiscCut(string artist, string album, string title)
      {
        PRMatch match = personalradio as PRMatch;

        match.Artist = artist;
        match.Album = album;
        match.Title = title;

        match.GetMatch();
      }

      #endregion Public Methods

      #region Private Methods

      protected override void Init(string mspotid)
      {
        // Requests up to 50 matches, but only the first item is used.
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
          try
          {
            // Disc is set before Cut, because the lyrics controller starts only when Cut changes
            // and reads Disc at that point. Cut is cleared first, so that a match with the same
            // cut number as the last one (another disc, or the same song again) still changes it.
            Cut = null;
            Disc = personalradio.ServerResults.Element("table").Element("item").Element("disc").Value;
            Cut = personalradio.ServerResults.Element("table").Element("item").Element("cut").Value;
          }
          catch (Exception)
          {
            // No usable match: clear both so listeners see that no disc/cut was found.
            Disc = null;
            Cut = null;
          }
        }
      }

      #endregion Private Methods

    } // End of class
  } // End of namespace
