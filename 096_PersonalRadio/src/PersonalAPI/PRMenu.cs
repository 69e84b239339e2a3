  /*
   * Builds the menu request that lists a content folder. It takes required partner, profile and
   * folder ids plus optional depth, user, codec and bitstream-format settings. Each parameter
   * property returns its own encoded "&name=value" fragment, or nothing when unset, so GetMenu can
   * concatenate them all after the MENU path and end with version=5. SetDepth, SetCodec and
   * SetBSFormat translate enum values through string arrays indexed by those values. OnSuccess
   * keeps the parsed reply in ServerResults, where controllers read it once the result event
   * fires.
   */
  using Platform;
  using System.Net;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    internal class PRMenu : PRBase
    {
      internal enum DEPTH
      {
        SINGLE = 0,
        MULTIPLE,
        BOTH
      };

      internal enum CODEC
      {
        MP3 = 0,
        AAC = 1,
        MSX = 2
      };

      internal enum BSFORMAT
      {
        ADTS = 0,
        M4A = 1,
        GP3 = 2
      };

      #region Members

      /// <summary>
      /// Indexed by the DEPTH enum's value, so the array order must match the enum order; SINGLE is
      /// 0 and gives "s".
      /// </summary>
      private string[] DEPTHS = { "s", "m", "b" };

      /// <summary>
      /// CODEC_NAMES and BS_FORMAT are likewise indexed by CODEC and BSFORMAT values. A cast value
      /// outside 0 to 2 throws IndexOutOfRangeException.
      /// </summary>
      private string[] CODEC_NAMES = { "mp3", "aac", "msx" };
      private string[] BS_FORMAT = { "adts", "m4a", "3gp" };

      #region Required Parameters

      private string partnerid;
      private string profileid;
      private string folderid;

      #endregion Required Parameters

      #region Optional Parameters

      private string depth;
      private string userid;
      private bool html;
      private string codec;
      private string bsformat;

      #endregion Optional Parameters

      #endregion Members

      #region Properties

      internal string PartnerID
      {
        get
        {
          if (string.IsNullOrEmpty(partnerid))
          {
            return (string.Empty);
          }

          return ("&partnerid=" + HttpUtility.UrlEncode(partnerid));
        }

        set
        {
          partnerid = value;
        }
      }

      internal string ProfileID
      {
        get
        {
          if (string.IsNullOrEmpty(profileid))
          {
            return (string.Empty);
          }

          return ("&profileid=" + HttpUtility.UrlEncode(profileid));
        }

        set
        {
          profileid = value;
        }
      }

      internal string FolderID
      {
        get
        {
          if (string.IsNullOrEmpty(folderid))
          {
            return (string.Empty);
          }

          return ("&id=" + HttpUtility.UrlEncode(folderid));
        }

        set
        {
          folderid = value;
        }
      }

      private string Depth
      {
        get
        {
          if (string.IsNullOrEmpty(depth))
          {
            return (string.Empty);
          }

          return ("&depth=" + HttpUtility.UrlEncode(depth));
        }

        set
        {
          depth = value;
        }
      }

      internal void SetDepth(DEPTH depth)
      {
        this.depth = DEPTHS[(int)depth];
      }

      internal string UserID
      {
        get
        {
          if (string.IsNullOrEmpty(userid))
          {
            return (string.Empty);
          }

          return ("&uid=" + HttpUtility.UrlEncode(userid));
        }

        set
        {
          userid = value;
        }
      }

      internal string Html
      {
        get
        {
          // Html is always sent, as h=1 or h=0, because the flag is a bool that defaults to false
          // and has no unset state.
          return ("&h=" + HttpUtility.UrlEncode(html ? "1" : "0"));
        }

        // Any string other than "0", including null, turns the flag on.
        set { html = (value == "0") ? false : true; }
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

      internal PRMenu()
      {
      }

      ~PRMenu()
      {
      }

      internal void GetMenu()
      {
        // With the settings PRUrlController applies, the query reads
        // "/RMENU?mid=...&partnerid=...&profileid=...&id=...&depth=s&h=1&version=5". UserID, Codec
        // and BSFormat add nothing because they were never set.
        string work = APIConstants.MENU + MiroviaID + PartnerID +
          ProfileID + FolderID +
          Depth + UserID +
          Html + Codec + BSFormat + "&version=5";

        SubmitGet(work, APIConstants.API_MENU_URL);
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
        // ServerResults is replaced on every successful reply, including with null when the body
        // is empty.
        ServerResults = Result;
      }
    } // End of class.
  } // End of namespace.
