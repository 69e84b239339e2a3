/*
 * Defines one request class per playlist-service call, each deriving from PRBase. Each class turns
 * its settable fields into optional URL query fragments, appends them to an APIConstants prefix
 * and the MiroviaID, and passes the URL to SubmitGet with API_URL. PRLyrics, PRMatch and PRCreate
 * store the reply XML in ServerResults, where a caller such as LyricsController reads it. The
 * other classes leave their success handlers empty, and the error, failure and cancel handlers of
 * every class do nothing.
 */
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Xml.Linq;
namespace PersonalRadio.PersonalAPI
{
  internal class PRLyrics : PRBase
  {
    /// <summary>
    /// Both fields stay null until set, and a null or empty value drops the matching fragment from
    /// the URL.
    /// </summary>
    private string disc = null;
    private string cut = null;

    internal PRLyrics()
    {
    }

    ~PRLyrics()
    {
    }

    /// <summary>
    /// The getter returns "&amp;disc=" plus the URL-encoded value, or an empty string when the
    /// value is unset, so the result can be concatenated without a check.
    /// </summary>
    internal string Disc
    {
      set
      {
        this.disc = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.disc))
          return string.Empty;

        return "&disc=" + HttpUtility.UrlEncode(this.disc);
      }
    }

    internal string Cut
    {
      set
      {
        this.cut = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.cut))
          return string.Empty;

        return "&cut=" + HttpUtility.UrlEncode(this.cut);
      }
    }

    /// <summary>
    /// Sent as "&amp;preview=1" or "&amp;preview=0"; unlike disc and cut, this parameter is always
    /// included in the URL.
    /// </summary>
    internal bool IsPreview { get; set; }

    internal void GetLyrics()
    {
      // For disc "12", cut "3" and no preview, the part after the ID is
      // "&disc=12&cut=3&preview=0".
      string url = APIConstants.LYRICS + this.MiroviaID + this.Disc + this.Cut + "&preview=" + (this.IsPreview ? "1":"0");
      this.SubmitGet(url, APIConstants.API_URL);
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
      // Keeps the reply for LyricsController.ResultEvent, which reads the first table/item element
      // from it.
      this.ServerResults = Result;
    }
  }

  internal class PRDeleteFavorite : PRBase
  {
    private string playlist = null;
    private string playlistname = null;

    /// <summary>
    /// Sent under the name playlist_src, while PlaylistName goes out as playlist_name.
    /// </summary>
    internal string Playlist
    {
      set
      {
        this.playlist = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.playlist))
          return string.Empty;

        return "&playlist_src=" + HttpUtility.UrlEncode(this.playlist);
      }
    }

    internal string PlaylistName
    {
      set
      {
        this.playlistname = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.playlistname))
          return string.Empty;

        return "&playlist_name=" + HttpUtility.UrlEncode(this.playlistname);
      }
    }

    internal PRDeleteFavorite()
    {
    }

    ~PRDeleteFavorite()
    { 
    }

    /// <summary>
    /// Submits the DELFAV request with the playlist source and name fragments, each omitted when
    /// null or empty.
    /// </summary>
    internal void GetList()
    {
      string url = APIConstants.DELFAV + this.MiroviaID + this.Playlist + this.PlaylistName;
      this.SubmitGet(url, APIConstants.API_URL);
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
  }

  internal class PRMatch : PRBase
  {
    private int maxreturns;

    private string artist = null;
    private string album = null;
    private string title = null;

    internal PRMatch()
    {
    }

    ~PRMatch()
    {
    }


    /// <summary>
    /// int.Parse throws on non-numeric text, and zero, the field's default, leaves "&amp;max" out
    /// of the URL.
    /// </summary>
    internal string MaxReturns
    {
      set
      {
        maxreturns = int.Parse(value);
      }
      get
      {
        if (maxreturns == 0)
          return string.Empty;

        return "&max=" + HttpUtility.UrlEncode(maxreturns.ToString());
      }
    }

    internal string Artist
    {
      set
      {
        this.artist = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.artist))
          return string.Empty;

        return "&artist=" + HttpUtility.UrlEncode(this.artist);
      }
    }

    internal string Album
    {
      set
      {
        this.album = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.album))
          return string.Empty;

        return "&album=" + HttpUtility.UrlEncode(this.album);
      }
    }

    internal string Title
    {
      set
      {
        this.title = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.title))
          return string.Empty;

        return "&title=" + HttpUtility.UrlEncode(this.title);
      }
    }


    internal void GetMatch()
    {
      // Fixed search options, appended after the optional max, artist, album and title fragments.
      string part = "&ft=med&order=rlv&curpage=1&interest=personal_state&xml" + "&ft=full";

      string url  = APIConstants.MATCH + this.MiroviaID + this.MaxReturns + this.Artist + this.Album + this.Title + part;


      this.SubmitGet(url, APIConstants.API_URL);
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
      this.ServerResults = Result;
    }


  }

  internal class PRListFavorite: PRBase
  {
    private int maxreturns;

    internal PRListFavorite()
    {
    }

    ~PRListFavorite()
    { 
    }

    internal string MaxReturns
    {
      set
      {
        maxreturns = int.Parse(value);
      }
      get
      {
        if (maxreturns == 0)
          return string.Empty;

        return "&max=" + HttpUtility.UrlEncode(maxreturns.ToString());
      }
    }

    internal void GetFavoritesList()
    {
      // "&xml" is appended in every case, after the optional max fragment.
      string url = APIConstants.LISTFAV + this.MiroviaID + this.MaxReturns + "&xml";

      this.SubmitGet(url, APIConstants.API_URL);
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
  }

  internal class PRList : PRBase
  {
    internal PRList()
    { }

    ~PRList()
    { }

    internal void GetList()
    {
      // Sends only the LIST prefix and the ID, with no extra parameters.
      string url = APIConstants.LIST + this.MiroviaID;

      this.SubmitGet(url, APIConstants.API_URL);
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
  }



  internal class PRCreate : PRBase
  {
    private string artist = null;
    private string song = null;
    private string playlist = null;

    internal string Artist
    {
      set
      {
        this.artist = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.artist))
          return string.Empty;

        // The artist goes out as artist_seed, and the playlist goes out as playlist_name.
        return "&artist_seed=" + HttpUtility.UrlEncode(this.artist);
      }
    }

    internal string Song
    {
      set
      {
        this.song = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.song))
          return string.Empty;

        return "&song_seed=" + HttpUtility.UrlEncode(this.song);
      }
    }

    internal string Playlist
    {
      set
      {
        this.playlist = value;
      }
      get
      {
        if (string.IsNullOrEmpty(this.playlist))
          return string.Empty;

        return "&playlist_name=" + HttpUtility.UrlEncode(this.playlist);
      }
    }


   internal PRCreate()
    {}

   ~PRCreate()
   { }

   internal void GetCreate()
   {
     // The order is ID, artist_seed, playlist_name, then "&xml"; for artist "abc" and playlist
     // "mix", the suffix is "&artist_seed=abc&playlist_name=mix&xml".
     string url = APIConstants.CREATE + this.MiroviaID + this.Artist + this.Playlist +"&xml";
     
     this.SubmitGet(url, APIConstants.API_URL);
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
     // Stores the reply in ServerResults, as PRLyrics and PRMatch do.
     this.ServerResults = Result;
   }
  }
}
