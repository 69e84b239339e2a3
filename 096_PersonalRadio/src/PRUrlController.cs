  /*
   * Looks up one station's stream address by fetching a single-level menu folder and picking the
   * entry whose id matches. GetStationUrl records the wanted id in StationID and sends the menu
   * request. When the reply arrives, ResultEvent searches its content elements for that id and
   * publishes uri, formattype and title as notifying properties. StationID is shared between the
   * two calls, so a second GetStationUrl made before the first reply arrives changes which entry
   * that reply is matched against.
   */
  using System;

  using Platform;
  using PersonalRadio.PersonalAPI;
  using System.Xml.Linq;
  using Microsoft.Devices;
  using Microsoft.Xna.Framework.Media;
  using System.Linq;

  namespace PersonalRadio
  {
    public class PRUrlController : Controller
    {
      #region Private Members

      private string StationID;

      #endregion Private Members

      #region Properties

      private string stationuri;
      public string StationUri
      {
        get
        {
          return (stationuri);
        }

        private set
        {
          if (value != stationuri)
          {
            stationuri = value;
            NotifyPropertyChanged("StationUri");
          }
        }
      }

      private string formattype;
      public string FormatType
      {
        get
        {
          return (formattype);
        }

        private set
        {
          if (value != formattype)
          {
            formattype = value;
            NotifyPropertyChanged("FormatType");
          }
        }
      }

      private string title;
      public string Title
      {
        get
        {
          return (title);
        }

        private set
        {
          if (value != title)
          {
            title = value;
            NotifyPropertyChanged("Title");
          }
        }
      }

      #endregion Properties

      #region Constructors

      public PRUrlController(String mspotid)
          : base(mspotid)
      {
      }

      #endregion Constructors

      #region Public

      public void GetStationUrl(string StationID)
      {
        PRMenu menu = personalradio as PRMenu;

        this.StationID = StationID;

        menu.GetMenu();
      }

      #endregion Public

      #region Helpers

      protected override void Init(string mspotid)
      {
        String profileid = string.Empty;

        // The profile id is read from a different stored property on the emulator than on a
        // device. If the property is not a string, the cast gives null and PRMenu's ProfileID
        // leaves the parameter out of the query.
        if (DeviceType.Emulator == Microsoft.Devices.Environment.DeviceType)
        {
          profileid = Platform.PropertiesManager.GetProperty("profile_id_sim") as string;
        }
        else
        {
          profileid = Platform.PropertiesManager.GetProperty("profile_id") as string;
        }

        PRMenu menu = new PRMenu
      {
          MiroviaID = mspotid,
          ProfileID = profileid,
          PartnerID = "ixnotia",
          FolderID = Platform.PropertiesManager.GetProperty("mirovia_root_id_personal_radio") as string,
          Html = "1"
        };

        // SINGLE becomes depth=s in the query.
        menu.SetDepth(PRMenu.DEPTH.SINGLE);

        personalradio = menu;
      }

      protected override void ResultEvent(WEBAPI_RESULT result)
      {
        if (WEBAPI_RESULT.SUCCESS == result)
        {
          var results =
            from p in personalradio.ServerResults.Element("menu").Elements("content")
            where (p.Element("id").Value == StationID)
              select p;

          // If no entry has a matching id, the three properties keep their previous values.
          if (0 < results.Count())
          {
            // The first match wins. A matching entry that lacks uri, formattype or title throws on
            // its Value.
            StationUri = results.ElementAt(0).Element("uri").Value;
            FormatType = results.ElementAt(0).Element("formattype").Value;
            Title = results.ElementAt(0).Element("title").Value;
          }
        }
      }

      #endregion Helpers
    } // End of class.
  } // End of namespace.
