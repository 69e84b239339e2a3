/*
 * Builds the query string for a recommendation request and submits it as a GET. Each property
 * getter returns an empty string when its field is unset or zero, or else a ready-made
 * "&name=value" fragment with the value URL-encoded. GetReccomend joins these fragments after the
 * RECOMMEND prefix and the ID.
 */
using System.Net.NetworkInformation;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
namespace PersonalRadio.PersonalAPI
{
  internal class PRRecomend : PRBase
  {
    internal enum CODEC
    {
      MP3 = 0,
      MSX = 1,
    };
    internal enum BITRATE
    {
      BR32 = 0,
      BR48,
      BR64,
      BR128,
    };

    /// <summary>
    /// These arrays are indexed by the CODEC and BITRATE enum values, so their order must match the
    /// enum order; for example, BITRATE.BR64 is 2 and maps to "64".
    /// </summary>
    private string[] CODEC_NAMES = { "mp3", "msx" };
    private string[] BIT_RATES = { "32", "48", "64", "128" };

    private string artists;
    private int playlist;
    private int maxreturns;
    private string codec;
    private string bitrate;

    internal PRRecomend()
    {}

    ~PRRecomend()
    {}

    internal string Artists
    {
      set
      {
        artists = value;
      }
      get
      {
        if (string.IsNullOrEmpty(artists))
          return string.Empty;

        return "&artists=" + HttpUtility.UrlEncode(artists);
      }
    }


    /// <summary>
    /// The setter parses text with int.Parse, which throws on non-numeric input, and a value of 0
    /// leaves the parameter out of the URL.
    /// </summary>
    internal string Playlist
    {
      set
      {
        playlist = int.Parse(value);
      }
      get
      {
        if (playlist == 0)
          return string.Empty;

        return "&playlist=" + HttpUtility.UrlEncode(playlist.ToString());
      }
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

    private string Codec
    {
      set
      {
        codec = value;
      }
      get
      {
        if (string.IsNullOrEmpty(codec))
          return string.Empty;

        return "&codec=" + HttpUtility.UrlEncode(codec);
      }
    }

    internal void SetCodec(CODEC codec)
    {
      this.codec = CODEC_NAMES[(int)codec];
    }


    private string Bitrate
    {
      set
      {
        bitrate = value;
      }
      get
      {
        if (string.IsNullOrEmpty(bitrate))
          return string.Empty;

        return "&bitrate=" + HttpUtility.UrlEncode(bitrate);
      }
    }

    internal void SetBitrate(BITRATE bitrate)
    {
      this.bitrate = BIT_RATES[(int)bitrate];
    }

    internal void GetReccomend()
    {
      // Fragments appear in this order; with only artists and max 10 set, the suffix after the ID
      // is "&artists=<encoded>&max=10".
      string url = APIConstants.RECOMMEND + this.MiroviaID + this.Artists + this.Playlist + this.MaxReturns + this.Codec + this.Bitrate;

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
}
