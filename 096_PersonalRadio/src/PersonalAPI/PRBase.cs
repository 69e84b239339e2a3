  /*
   * Base for the request classes. It turns the user id into the leading mid query parameter and
   * parses each text response into a document. HandleResponseString calls OnSuccess or OnError
   * first and raises WebAPIResultEvent only afterwards. As a result, a subclass that stores the
   * document in OnSuccess has it in place before listeners read it.
   */
  using Platform;
  using System.Net;
  using System.Xml;
  using System.Xml.Linq;

  namespace PersonalRadio.PersonalAPI
  {
    internal abstract class PRBase : WebAPIWrapper
    {
      #region Members

      protected string mspotid;

      #endregion Members

      #region Properties

      public string MiroviaID
      {
        get
        {
          // MiroviaID always starts the query, so its getter supplies the "?" and every other
          // parameter fragment starts with "&".
          return ("?mid=" + HttpUtility.UrlEncode(mspotid));
        }

        set
        {
          mspotid = value;
        }
      }

      #endregion Properties

      protected PRBase()
      {
      }

      protected override void HandleResponseString(string ResponseString)
      {
        XDocument document;

        try
        {
          // An empty body is reported as success with a null document. A subclass that stores the
          // document, as PRMenu does, is left with a null ServerResults.
          if (string.IsNullOrEmpty(ResponseString))
          {
            OnSuccess(null);

            if (null != WebAPIResultEvent)
            {
              WebAPIResultEvent(WEBAPI_RESULT.SUCCESS);
            }

            return;
          }

          document = XDocument.Parse(ResponseString);
        }
        catch (XmlException)
        {
          OnError();

          if (null != WebAPIResultEvent)
          {
            WebAPIResultEvent(WEBAPI_RESULT.ERROR);
          }

          return;
        }

        OnSuccess(document);

        if (null != WebAPIResultEvent)
        {
          WebAPIResultEvent(WEBAPI_RESULT.SUCCESS);
        }
      }

      protected override void HandleXMLResults(XDocument Results)
      {
      }
    } // End of class.
  } // End of namespace.
