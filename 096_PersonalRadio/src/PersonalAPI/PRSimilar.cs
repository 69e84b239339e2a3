  using Platform;
  using System.Net;
  using System.Net.Browser;
  using System.Windows;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    internal class PRSimilar : PRBase
    {
      internal enum SORTORDER
      {
        RELEVANCE = 0,
        RANDOM
      };

      /// <summary>
      /// Indexed by SORTORDER, so the array and the enum must keep the same order.
      /// </summary>
      private string[] SORT_ORDER = { "relevance", "random" };

      #region Members

      #region Required Parameters

      private string output;
      private string artist;
      private string title;
      private string disccut;

      #endregion Required Parameters

      #region Optional Parameters

      private string sort;
      private int maxreturns;

      #endregion Optional Parameters

      #endregion Members

      #region Properties

      /// <summary>
      /// Required Field.
      /// Either artist or song.
      /// 
      /// If this parameter is left out then it will default to “song”.
      /// </summary>
      internal string Output
      {
        get
        {
          if (string.IsNullOrEmpty(output))
          {
            return (string.Empty);
          }

          // Each parameter getter returns an empty string when unset, so unused parameters drop
          // out of the URL.
          return ("&output=" + HttpUtility.UrlEncode(output));
        }

        set
        {
          output = value;
        }
      }

      /// <summary>
      /// Required Field.
      /// 
      /// The name of the artist to look up.  Spaces and special characters
      /// should be encoded.
      /// 
      /// If there are multiple artists matching this value then a list of
      /// artists will be returned in step 2 of this request, See response 
      /// below.  A second request can be made with the same player ID, an
      /// output of “song” and the user selected artist.  A list of similar
      /// songs by the selected artist will then be returned in the second 
      /// response.  Calls to similar are cached by both the player and the
      /// server for performance.
      /// </summary>
      internal string Artist
      {
        get
        {
          if (string.IsNullOrEmpty(artist))
          {
            return (string.Empty);
          }

          return ("&artist=" + HttpUtility.UrlEncode(artist));
        }

        set
        {
          artist = value;
        }
      }

      /// <summary>
      /// Required Field.
      /// 
      /// If the output type is “song” then this parameter is the name of the
      /// song to look up.
      /// 
      /// This field is not allowed when the output is “artist”.  Multiple 
      /// songs with a matching name could have been added to the library.
      /// In this case a list of multiple songs and corresponding artists
      /// will be returned, see response below.  A second requests can be 
      /// made with the same player ID, output of song and the disc cut
      /// parameter added.
      /// 
      /// If the output type is “playlist” then the value “recommend” will
      /// cause a recommended playlist to be returned.  Any other value will
      /// default to title of the recommended playlist.
      /// </summary>
      internal string Title
      {
        get
        {
          if (string.IsNullOrEmpty(title))
          {
            return (string.Empty);
          }

          return ("&title=" + HttpUtility.UrlEncode(title));
        }

        set
        {
          title = value;
        }
      }

      internal string DiscCut
      {
        get
        {
          if (string.IsNullOrEmpty(disccut))
          {
            return (string.Empty);
          }

          return ("&dc=" + HttpUtility.UrlEncode(disccut));
        }

        set
        {
          disccut = value;
        }
      }

      /// <summary>
      /// Optional Field.
      /// 
      /// "sort" can be set to “relevance” or “random”.  By default the results
      /// returned are sorted by relevance which is a combination of similarity
      /// and album rating.  By setting sort=random the results returned are 
      /// ordered randomly.
      /// </summary>
      private string Sort
      {
        get
        {
          if (string.IsNullOrEmpty(sort))
          {
            return (string.Empty);
          }

          return ("&sort=" + HttpUtility.UrlEncode(sort));
        }

        set
        {
          sort = value;
        }
      }

      internal void SetSort(SORTORDER sort)
      {
        // Picks the name by enum position, for example RANDOM (1) gives "random".
        this.sort = SORT_ORDER[(int)sort];
      }

      /// <summary>
      /// Optional Field.
      /// 
      /// Number of song results to be returned.  By default 50 song results 
      /// will be returned.  Passing the value of "-1" turns off the returns 
      /// filter and all matching results will be returned.
      /// </summary>
      internal string MaxReturns
      {
        get
        {
          if (0 == maxreturns)
          {
            return (string.Empty);
          }

          // Zero means unset and is left out; -1 is sent as "&max=-1".
          return ("&max=" + HttpUtility.UrlEncode(maxreturns.ToString()));
        }

        set
        {
          // int.Parse throws on null or on text that is not a number.
          maxreturns = int.Parse(value);
        }
      }

      #endregion Properties

      /// <summary>
      /// Constructor.
      /// </summary>
      internal PRSimilar()
      {
      }

      /// <summary>
      /// Destructor.
      /// </summary>
      ~PRSimilar()
      {
      }

      internal void GetSimilar()
      {
        // "&sort=relevance" is appended only when no sort was set, so the query carries one sort.
        string work = APIConstants.SIMILAR + MiroviaID +
          Output + Artist + Title + DiscCut +
          Sort + MaxReturns + (string.IsNullOrEmpty(sort) ? "&sort=relevance" : string.Empty) + "&h&xml";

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

      /// <summary>
      /// Keeps the parsed reply so the controller can read it in its result handler.
      /// </summary>
      protected override void OnSuccess(XDocument Result)
      {
        ServerResults = Result;
      }
    } // End of class.
  } // End of namespace.
