/*
 * Carries a web service reply: success and network-exception flags, error code and message, and an
 * untyped model object.
 */
using System;
using System.ComponentModel;

namespace FenreVo.Model.Shared
{
    public class TalnonoWSResponse
    {
        public Boolean Succeeded { get; set; }
        [DefaultValue(false)]
        public Boolean HasNetworkException { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public Object model;
    }
}
