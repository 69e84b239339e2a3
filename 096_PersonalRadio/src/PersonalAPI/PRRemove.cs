  using Platform;
  using System.Net;
  using System.Windows;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    /// <summary>
    /// A playlist is user’s playlist that contains tracks that are stored in this user’s locker on the server.
    /// This API is to remove a playlist that was created by the user.
    /// </summary>
    internal class PRRemove : PRBase
    {
      #region Members

      private string pid;

      #region Required Parameters
      #endregion Required Parameters

      #region Optional Parameters

      #endregion Optional Parameters

      #endregion Members

      internal PRRemove()
      {
      }

      ~PRRemove()
      {
      }

      #region Properties

      internal string PID
      {
        get
        {
          if (string.IsNullOrEmpty(pid))
          {
            return (string.Empty);
          }

          return ("&pid=" + HttpUtility.UrlEncode(pid));
        }

        set
        {
          pid = value;
        }
      }

      #endregion Properties

      internal void GetRemove()
      {
        // If no PID is set, the request still goes out, carrying only the user id.
        string work = APIConstants.REMOVE + MiroviaID +
          PID;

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
