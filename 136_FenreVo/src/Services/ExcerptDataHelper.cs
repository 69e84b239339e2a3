/*
 * Subclasses IssueDataHelper without adding members, so it only inherits the base class's
 * behaviour.
 */
using FenreVo.Model;
using FenreVo.Constants;

namespace FenreVo.Services
{
    public class ExcerptDataHelper: IssueDataHelper
    {
         public ExcerptDataHelper():base()
        {
            
        }

    }
}
