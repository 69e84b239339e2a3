  /*
   * Holds the two server base URLs and the path prefixes that the request classes place in front
   * of their query strings; for example, MENU followed by MiroviaID gives "/RMENU?mid=...". Each
   * caller chooses which base URL a path goes to: PRMenu sends MENU to API_MENU_URL, while
   * PRAddFavorite sends ADDFAV to API_URL.
   */
  using System;

  namespace PersonalRadio.PersonalAPI
  {
    static class APIConstants
    {
      internal static readonly string API_URL = Platform.Platform.PersonalServerUrl;
      internal static readonly string API_MENU_URL = Platform.Platform.ContentServerUrl;

      internal static readonly String RECOMMEND = "/PPRECOMMEND";
      internal static readonly String CREATE = "/PPCREATE";
      internal static readonly String REMOVE = "/PPREMOVE";
      internal static readonly String LIST = "/PPLIST";
      internal static readonly String SIMILAR = "/PPSIMILAR";
      internal static readonly String PREFER = "/PPPREF";
      internal static readonly String MATCH = "/MATCH";
      internal static readonly String LYRICS = "/LYRICS";
      internal static readonly String MENU = "/RMENU";
      internal static readonly String PLAYLIST = "/RPLAYLIST";

      // menu apis
      internal static readonly String ADDFAV = "/RADDFAV";
      internal static readonly String DELFAV = "/RDELFAV";
      internal static readonly String LISTFAV = "/RLISTFAV";
    } // End of class.
  } // End of namespace.
