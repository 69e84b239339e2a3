using System;
using System.Linq;
using FenreVo.Common;

namespace FenreVo.Model.Library
{
    /// <summary>
    /// Information about an excerpt
    /// it is inherited from the object IssueInfo with and additional property ExcerptId..
    /// look at <see cref="IssueInfo"/>
    /// </summary>
    
    public class ExcerptInfo:IssueInfo
    { 
        public String ExcerptId { get; set; }
    }
}
