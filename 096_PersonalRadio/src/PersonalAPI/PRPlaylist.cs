  /*
   * Builds the playlist request from a playlist id and sequence, plus an optional codec, bitrate,
   * Html flag and bitstream format. Each property returns its own encoded query fragment or
   * nothing when unset. GetPlaylist joins these fragments after the PLAYLIST path and the mid
   * parameter, then sends them to API_URL. The enum setters translate enum values into query
   * strings through arrays indexed by the enum value. OnSuccess ignores the parsed reply, so this
   * class never updates ServerResults.
   */
  using Platform;
  using System.Net;
  using System.Windows;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    internal class PRPlaylist : PRBase
    {
      #region Data types

      internal enum CODEC
      {
        MP3 = 0,
        AAC = 1,
        MSX = 2,
      };

      internal enum BITRATE
      {
        BR32 = 0,
        BR48 = 1,
        BR64 = 2,
        BR128 = 3,
      };

      internal enum BSFORMAT
      {
        ADTS = 0,
        M4A = 1,
        GP3 = 2
      };

      private string[] CODEC_NAMES = { "mp3", "aac", "msx" };
      private string[] BS_FORMAT = { "adts", "m4a", "3gp" };
      /// <summary>
      /// BIT_RATES follows BITRATE order, so BR32 at 0 gives "32" and BR128 at 3 gives "128".
      /// Adding an enum member requires a matching array entry.
      /// </summary>
      private string[] BIT_RATES = { "32", "48", "64", "128" };

      #endregion Data types

      #region Members

      #region Required Parameters

      private string playlist;

      private string sequence;

      #endregion Required Parameters

      #region Optional Parameters

      private string codec;
      private string bitrate;
      private bool html;
      private string bsformat;

      #endregion Optional Parameters

      #endregion Members

      #region Properties

      internal string Playlist
      {
        get
        {
          if (string.IsNullOrEmpty(playlist))
          {
            return (string.Empty);
          }

          // The playlist id is sent under the name id, not playlist.
          return ("&id=" + HttpUtility.UrlEncode(playlist));
        }

        set
        {
          playlist = value;
        }
      }

      internal string Sequence
      {
        get
        {
          if (string.IsNullOrEmpty(sequence))
          {
            return (string.Empty);
          }

          return ("&sequence=" + HttpUtility.UrlEncode(sequence));
        }

        set
        {
          sequence = value;
        }
      }

      private string Codec
      {
        get
        {
          if (string.IsNullOrEmpty(codec))
          {
            return (string.Empty);
          }

          return ("&codec=" + HttpUtility.UrlEncode(codec));
        }

        set
        {
          codec = value;
        }
      }

      internal void SetCodec(CODEC codec)
      {
        this.codec = CODEC_NAMES[(int)codec];
      }

      private string Bitrate
      {
        get
        {
          if (string.IsNullOrEmpty(bitrate))
          {
            return (string.Empty);
          }

          return ("&bitrate=" + HttpUtility.UrlEncode(bitrate));
        }

        set
        {
          bitrate = value;
        }
      }

      internal void SetBitrate(BITRATE bitrate)
      {
        // SetBitrate(BITRATE.BR64) stores "64", which the Bitrate getter turns into "&bitrate=64".
        this.bitrate = BIT_RATES[(int)bitrate];
      }

      internal string Html
      {
        get
        {
          // Always present in the query, as h=1 or h=0, because the bool has no unset state.
          return ("&h=" + HttpUtility.UrlEncode(html ? "1" : "0"));
        }

        set { html = (value == "0") ? false : true; }
      }

      private string BSFormat
      {
        get
        {
          if (string.IsNullOrEmpty(bsformat))
          {
            return (string.Empty);
          }

          return ("&bsformat=" + HttpUtility.UrlEncode(bsformat));
        }

        set
        {
          bsformat = value;
        }
      }

      internal void SetBSFormat(BSFORMAT bsformat)
      {
        this.bsformat = BS_FORMAT[(int)bsformat];
      }

      #endregion Properties

      internal PRPlaylist()
      {
      }

      ~PRPlaylist()
      {
      }

      internal void GetPlaylist()
      {
        // For playlist "7", sequence "2" and only BR48 set, the query reads
        // "/RPLAYLIST?mid=...&id=7&sequence=2&bitrate=48&h=0".
        string work = APIConstants.PLAYLIST + MiroviaID +
          Playlist + Sequence + Codec + Bitrate + Html + BSFormat;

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
