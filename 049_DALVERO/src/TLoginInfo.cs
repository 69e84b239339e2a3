/*
 * Login details: a list of allowed entries plus timezone and locale strings.
 */
using System;
using System.Collections.Generic;

namespace DALVERO
{
    public class TLoginInfo
    {
        public List<String> allowed { get; set; }
        public String timezone { get; set; }
        public String locale { get; set; }
    }
}
