/*
 * Passes the given IApi to DraneNoAPIV3Base when constructing the user client.
 */
using Raldavan.Common.REST;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        public UserAPI(IApi api) : base(api)
        {
        }
    }
}
