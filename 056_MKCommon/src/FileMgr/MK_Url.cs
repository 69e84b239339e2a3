using System;
using System.Collections.Generic;

using ElvaZo;
using MKCommon;


namespace FileMgr
{
    // We use start and continue for non-live.
    // We use live for live.
    // We use fragment for any additional fragments a player would want for live.
    public class MK_Url
    {

        public static String START_CMD            = "start";
        public static String CONTINUE_CMD         = "continue";
        public static String LIVE_CMD             = "live";
        public static String FRAGMENT_CMD         = "fragment";
        public static String FRAGMENT_FIRST       = "1";
        public static String MFRA_CMD             = "mfra";
        public static String MOOV_CMD             = "moov";
        public static String INIT_CMD             = "init";
        /// <summary>
        /// BNDW_CMD is not among the tokens the path scan in MK_DataChainHTTP_ParseUrlList stops
        /// at, so a bndw segment is not taken as the command there.
        /// </summary>
        public static String BNDW_CMD            = "bndw";


        /// <summary>
        /// A fixed set of up to 64 query pairs held in parallel key and value arrays; mCnt counts
        /// the slots in use, starting at index 0.
        /// </summary>
        public class Query
        {
            private static UInt32 _MK_URL_MAXQUERY     = 64;


            public String[]             mKeys;
            public String[]             mVals;

            public UInt32       mCnt;

            //

            public Query()
            {
                mKeys           = new String[_MK_URL_MAXQUERY];
                mVals           = new String[_MK_URL_MAXQUERY];

                mCnt            = 0;
            }
        }

        public Query            mQuery = new Query();
        private String          mHost, mPort;
        private String          mPrefix, mChannel, mVariant;
        private String          mFileName;
        private String          mCmd, mArg;
        private String          mQueryString;

        /** 
        * -->
        * @param    aList
        * @return   ElvaZo.MKResult code 
        **/	
        public int MK_DataChainHTTP_ParseUrlList(List<String> aList)
        {
            String      mystr   = null;


            // Host is first.

            if ((mystr = aList[0]) != null)
            {
                int     k   = 0;

                // Splits at the first colon, so "host:8080" gives host "host" and port "8080";
                // without a colon, mPort keeps whatever it held.
                if (-1 != (k = mystr.IndexOf(":")))
                {
                    mHost       = mystr.Substring(0, k);
                    mPort       = mystr.Substring(k+1);
                }
                else
                {
                    mHost       = mystr;
                }
            }
            else
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }


            // Prefix.

            if (aList.Count < 4 || (mPrefix      = aList[1]) == null)
            {
                // Host and port are already stored before this length check, so a list of fewer
                // than four segments fails with them set.
                return ElvaZo.MKResult.MK_E_FAIL;
            }


            // Variant
            
            if ((mVariant     = aList[2]) == null)
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }


            // Channel.

            if ((mChannel     = aList[3]) == null)
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }


            // We either have:
            // f  Filename
            // c  Command ( on-demand or live )
            //   
            //   OR
            //      
            //   Filename
            //   Command

            int     i = 4;
            // i and j advance together, so both end at the index of the first command token;
            // tokens are matched case-sensitively.
            int     j = 4;

            // The scan stops at the end of the list; a list that runs out before a command token
            // returns a failure code.
            while (j < aList.Count && (mystr = aList[j]) != null)
            {
                if (mystr.Equals(LIVE_CMD)                  || 
                    mystr.Equals(START_CMD)                 || 
                    mystr.Equals(CONTINUE_CMD)              || 
                    mystr.Equals(MOOV_CMD)                  || 
                    mystr.Equals(INIT_CMD)                  || 
                    mystr.Equals(MFRA_CMD)                  || 
                    mystr.Equals(FRAGMENT_CMD))
                {
                    break;
                }

                j++;
                i++;
            }

            if (j >= aList.Count)
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }

            // A command at index 4 means there is no filename, and at index 5 the segment before
            // it is the filename; any later position fails. Example: [host, pre, var, chan, file,
            // start, 1] stops at 5, giving filename "file", command "start" and arg "1".
            if (i == 4)
            {
                mCmd        = aList[i];
            }

            else if (i == 5)
            {

                mFileName   = aList[i-1];
                mCmd        = aList[i];
            }
            else
            {
                return ElvaZo.MKResult.MK_E_FAIL;
            }


            // Parse args.

            if (i+1 < aList.Count)
            {
                // Only the one segment after the command is kept as the argument; any later
                // segments are ignored.
                mArg    = aList[i+1];
            }


            return ElvaZo.MKResult.MK_S_OK;
        }

        /** 
        * @param    aStr
        * @return   ElvaZo.MKResult code 
        **/	
        public int MK_Url_Parse(String aStr)
        {
            int         retVal      = ElvaZo.MKResult.MK_S_OK;
            String      mystr       = null;
            String      prefix      = "http://";

            mystr                   = aStr.Substring( prefix.Length );


            // Query?

            int     k   = 0;

            mQueryString            = null;

            // The query is cut off first, at the first '?', and kept verbatim in mQueryString
            // rather than split into mQuery pairs.
            if (-1 != (k = mystr.IndexOf("?")))
            {
                mQueryString        = mystr.Substring(k+1);
                mystr               = mystr.Substring(0, k);
            }


            // Strip off '.fmp4'

            if ( -1 != (k = mystr.IndexOf(".fmp4")))
            {
                // Everything from the first ".fmp4" onward, before the query, is dropped, so
                // "chan/start/5.fmp4" becomes "chan/start/5".
                mystr = mystr.Substring(0, k);
            }


            List<String>    aList       = new List<String>(mystr.Split('/'));

            // On failure the code is logged and returned, and fields set before the failing step
            // stay set.
            if (ElvaZo.MKResult.MK_FAIL(retVal = MK_DataChainHTTP_ParseUrlList(aList)))
            {
                Log.MK_LOGERR("MK_DataChainHTTP_ParseUrlList failed {0:x}", retVal);
            }

            return retVal;
        }
    
        public String MK_Url_WriteAbsPath()
        {
            // Starts from null, which C# string concatenation treats as empty, so the path begins
            // with "/".
            String      aStr        = null;
            UInt32      i;


            // Absolute path.
            // /client/variant/channel/[filename/]cmd/arg[?Query-String]

            aStr    += "/";

            aStr    += mPrefix;
            aStr    += "/";

            aStr    += mVariant;
            aStr    += "/";

            aStr    += mChannel;
            aStr    += "/";


            if (mFileName != null)
            {
                aStr    += mFileName; 
                aStr    += "/";
            }

            aStr    += mCmd;
            

            if (mArg != null)
            {
                aStr    += "/";
                aStr    += mArg;
            }



            // We can get Query String two ways!
            // 1.)  Without parsing out the inbound             /...cmd/[Arg?QueryString]
            // 2.)  By setting query string pairs.              /...cmd/[Arg?]k=v&k=v

            if (mQueryString != null || 0 < mQuery.mCnt)
            {
                aStr    += "?";
            }
            if (mQueryString != null)
            {
                aStr    += mQueryString;
            }

            for (i = 0; i < mQuery.mCnt; i++)
            {
                // The first pair gets no separator only when there is no raw query string: raw
                // "a=1" plus the pair x/y gives "?a=1&x=y".
                String      sep = ((i == 0) && (mQueryString == null) ? null : "&");

                if (sep != null)
                {
                    aStr += sep;
                }

                aStr += mQuery.mKeys[i];
                aStr += "=";
                // An empty value is written as "N/A", so key "x" with value "" appears as "x=N/A".
                aStr += 0 != String.Compare("", mQuery.mVals[i]) ? mQuery.mVals[i] : "N/A";
            }


            

            return aStr;
        }
        public String MK_Url_Write()
        {
            String      aStr        = null;


            aStr    += "http://";

            aStr    += mHost;
            if (mPort != null)
            {
                aStr    += ":";
                aStr    += mPort;
            }

            // Host and port are appended before this check, but the whole result is null when any
            // of prefix, variant, channel or command is missing.
            if (mPrefix == null || mVariant == null || mChannel == null || mCmd == null)
            {
                return null;
            }


            // Absolute path.
            aStr    += MK_Url_WriteAbsPath();


            return aStr;
        }
        public static MK_Url MK_Url_Copy(MK_Url aUrl)
        {
            MK_Url      u       = null;
            String      s       = null;

            // The copy is made by writing and re-parsing, so it exists only when MK_Url_Write
            // succeeds, and pairs from mQuery end up in the copy's raw mQueryString rather than
            // its mQuery.
            if ((s = aUrl.MK_Url_Write()) != null)
            {
                u   = new MK_Url();
                u.MK_Url_Parse(s);


                s   = null;
            }


            return u;
        }

        /// <summary>
        /// Nulls the first mCnt key and value slots but leaves mCnt itself unchanged.
        /// </summary>
        public void _MK_Url_Query_Clear()
        {
            UInt32  i;


            for (i = 0; i < mQuery.mCnt; i++)
            {
                mQuery.mKeys[i] = null;
                mQuery.mVals[i] = null;
            }
        }
        public void MK_Url_Nullify()
        {
            mHost = mPort           = null;
            mPrefix                 = null;
            mChannel                = null;
            mVariant                = null;
            mFileName               = null;
            mCmd                    = null;
            mQueryString            = null;

            _MK_Url_Query_Clear();

            mArg                    = null;
        }
        public String MK_Url_GetVariant()
        {
            return mVariant;
        }
        public void MK_Url_SetVariant(String aVariant)
        {
            mVariant                = null;
            mVariant                = aVariant;
        }
        public String MK_Url_GetArg()
        {
            return mArg;
        }
        public void MK_Url_SetArg(String aArg)
        {
            mArg                    = null;
            mArg                    = aArg;
        }
        public String MK_Url_GetFilename()
        {
            return mFileName;
        }
        public void MK_Url_SetFilename(String aName)
        {
            mFileName               = null;
            mFileName               = aName;
        }
        public bool MK_Url_IsFragment()
        {
            // Only live, start, fragment and continue count as fragment commands; moov, init,
            // mfra, bndw or a null command give false.
            if (MK_Url_GetCmd()         == MK_Url.LIVE_CMD          ||
                MK_Url_GetCmd()         == MK_Url.START_CMD         ||
                MK_Url_GetCmd()         == MK_Url.FRAGMENT_CMD      ||
                MK_Url_GetCmd()         == MK_Url.CONTINUE_CMD)
            {
                return MKResult.MK_TRUE;
            }
            return MKResult.MK_FALSE;
        }
        public String MK_Url_GetCmd()
        {
            return mCmd;
        }
        public void MK_Url_SetCmd(String aCmd)
        {
            mCmd                    = null;
            mCmd                    = aCmd;
        }		
        public String MK_Url_GetHost()
        {
            return mHost;
        }
        public String MK_Url_GetPort()
        {
            // A URL parsed without a port reports "80", while MK_Url_Write still omits the port in
            // that case.
            return mPort == null ? "80" : mPort;
        }
        public void MK_Url_SetQuery(String[] aKeys, String[] aVals, UInt32 aN)
        {
            UInt32      i;

            // Clearing first removes pairs left from an earlier, longer set. aN must not exceed
            // 64, the array size, or the copy throws IndexOutOfRangeException, and aKeys and aVals
            // need at least aN entries.
            _MK_Url_Query_Clear();

            for (i = 0; i < aN; i++)
            {
                mQuery.mKeys[i]     = aKeys[i];
                mQuery.mVals[i]     = aVals[i];
            }

            mQuery.mCnt             = aN;
        }

        public int MK_Url_Update(String aVar, String aName, String aCmd, String aArg)
        {
            if (aVar    != null)
            {
                MK_Url_SetVariant(aVar);
            }
            if (aName   != null)
            {
                MK_Url_SetFilename(aName);
            }
            if (aCmd    != null)
            {
                MK_Url_SetCmd(aCmd);
            }
            // A null variant, filename or command leaves that field as it is, but the argument is
            // always replaced, so a null aArg removes it.
            MK_Url_SetArg(aArg);

    
            return MKResult.MK_S_OK;
        }
    }
}
