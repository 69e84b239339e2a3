  /*
   * Builds the request that records a love, hate or remove preference for a disc-cut, optionally
   * tied to a playlist id. GetPreference joins the dc, pid and type fragments after the PREFER
   * path and the mid parameter, and always appends "&h=1&xml". OnSuccess ignores the reply.
   */
  using System;

  using Platform;
  using System.Net;
  using System.Windows;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    internal class PRPreference : PRBase
    {
      internal enum PREFERENCE
      {
        LOVE = 0,
        HATE,
        REMOVE
      };

      #region Members

      /// <summary>
      /// Indexed by PREFERENCE values, so HATE at 1 maps to "hate".
      /// </summary>
      private string[] PREFERENCES = { "love", "hate", "remove" };

      #region Required Parameters

      private string disccut;
      private int playlist;
      private string type;

      #endregion Required Parameters

      #region Optional Parameters
      #endregion Optional Parameters

      #endregion Members

      #region Properties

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

      internal string Playlist
      {
        get
        {
          // The id is held as an int, so 0 doubles as unset and a playlist id of 0 is never sent.
          if (0 == playlist)
          {
            return (string.Empty);
          }

          return ("&pid=" + HttpUtility.UrlEncode(playlist.ToString()));
        }

        set
        {
          // int.Parse throws on null, empty or non-numeric text, so only numeric ids can be
          // assigned. For example, "42" is stored as 42 and sent as "&pid=42".
          playlist = int.Parse(value);
        }
      }

      private string Type
      {
        get
        {
          if (string.IsNullOrEmpty(type))
          {
            return (string.Empty);
          }

          return ("&type=" + HttpUtility.UrlEncode(type));
        }

        set
        {
          type = value;
        }
      }

      internal void SetType(PREFERENCE type)
      {
        this.type = PREFERENCES[(int)type];
      }

      #endregion Properties

      internal PRPreference()
      {
      }

      ~PRPreference()
      {
      }

      internal void GetPreference()
      {
        string work = APIConstants.PREFER + MiroviaID +
          DiscCut + Playlist + Type + "&h=1&xml";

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
