namespace ElvaZo
{
    public class URL
    {
        /// <summary>
        /// The values run in order from 0 to 8. MK_URL_NPARTS equals the number of parts (9), so it
        /// can serve as a count or array size.
        /// </summary>
        public enum eUrlParts
        {
          MK_URL_SCHEME     /* 0 URI Scheme Name */
        , MK_URL_USER       /* 1 Optional User Name Portion */
        , MK_URL_PASS       /* 2 Optional Password Portion */
        , MK_URL_HOST       /* 3 Valid DNS or IP + Port Portion */
        , MK_URL_SERVICE    /* 4 Valid Service/Port Name Portion */
        , MK_URL_PATH       /* 5 Path Name To Resource Portion */
        , MK_URL_PARAMS     /* 6 Optional Param(eter) Portion */
        , MK_URL_QUERY      /* 7 Optional Query/Search Portion */
        , MK_URL_FRAGMENT   /* 8 Optional Fragment Portion */
        , MK_URL_NPARTS     /* 9 Not A URL Part */
        };

        public URL() { }
    }
}
