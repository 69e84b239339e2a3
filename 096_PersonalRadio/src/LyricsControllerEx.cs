  using Platform;
  using PersonalRadio.PersonalAPI;
  using System.ComponentModel;

  namespace PersonalRadio
  {
    public class LyricsControllerEx : Controller
    {
      #region Members

      LyricsController lyricscontroller;
      DiscCutController disccutcontroller;

      #endregion Members

      #region Public Properties

      private string lyrics;
      public string Lyrics
      {
        get
        {
          // Null and empty both read back as an empty string, so bound views never receive null.
          return string.IsNullOrEmpty(lyrics) ? "" : lyrics;
        }

        private set
        {
          if (value != lyrics)
          {
            lyrics = value;
            NotifyPropertyChanged("Lyrics");
          }
        }
      }

      private string writer;
      public string Writer
      {
        get
        {
          return string.IsNullOrEmpty(writer) ? "" : writer;
        }

        private set
        {
          if (value != writer)
          {
            writer = value;
            NotifyPropertyChanged("Writer");
          }
        }
      }

      private string copyright;
      public string Copyright
      {
        get
        {
          return string.IsNullOrEmpty(copyright) ? "" : copyright;
        }

        private set
        {
          if (value != copyright)
          {
            copyright = value;
            NotifyPropertyChanged("Copyright");
          }
        }
      }

      private bool haslyrics;
      public bool HasLyrics
      {
        get
        {
          return (haslyrics);
        }

        private set
        {
          if (value != haslyrics)
          {
            haslyrics = value;
          }

          // Raised on every set, even when the value is unchanged, so a repeated false still tells
          // listeners the lookup ended without lyrics.
          NotifyPropertyChanged("HasLyrics");
        }
      }

      #endregion Public Properties

      /// <param name="mspotid">Unique ID for this user.</param>
      public LyricsControllerEx(string mspotid)
          : base(mspotid)
      {
        // Builds both child controllers and the PRLyrics request whose result event carries
        // failures outward.
        Init(mspotid);
      }

      protected override void ResultEvent(WEBAPI_RESULT result)
      {
      }

      protected override void Init(string mspotid)
      {
        disccutcontroller = new DiscCutController(mspotid);
        disccutcontroller.AddWebResultEventHandle(DiscCutResultEvent);
        disccutcontroller.PropertyChanged += DiscCutController_PropertyChanged;

        lyricscontroller = new LyricsController(mspotid);

        personalradio = new PRLyrics
        {
          MiroviaID = mspotid
        };
      }

      public void GetLyrics(string artist, string album, string title)
      {
        disccutcontroller.FindDiscCut(artist, album, title);
      }

      private void DiscCutResultEvent(WEBAPI_RESULT result)
      {
        // A successful reply can still carry no match. In that case DiscCutController's catch
        // block sets Disc and Cut to null, so this handler treats it as a failure too.
        if (result != WEBAPI_RESULT.SUCCESS ||
            string.IsNullOrEmpty(disccutcontroller.Disc) ||
            string.IsNullOrEmpty(disccutcontroller.Cut))
        {
          HasLyrics = false;

          if (null != personalradio.WebAPIResultEvent)
          {
            personalradio.WebAPIResultEvent(result);
          }
        }
      }

      private void DiscCutController_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // Only the Cut notification triggers the lyrics call, and only when both values are
        // non-empty. The notifications from a cleared or failed match arrive with null values and
        // are ignored.
        if (e.PropertyName == "Cut" &&
            (!string.IsNullOrEmpty(disccutcontroller.Disc) && !string.IsNullOrEmpty(disccutcontroller.Cut)))
        {
          lyricscontroller.AddWebResultEventHandle(LyricsResultEvent);
          lyricscontroller.GetLyrics(disccutcontroller.Disc, disccutcontroller.Cut);
        }
      }

      private void LyricsResultEvent(WEBAPI_RESULT result)
      {
        if (WEBAPI_RESULT.SUCCESS == result)
        {
          HasLyrics = true;
          Writer = lyricscontroller.Writer;
          Copyright = lyricscontroller.Copyright;
          Lyrics = lyricscontroller.Lyrics;
        }
      }

    } // End of class.
  } // End of namespace.
