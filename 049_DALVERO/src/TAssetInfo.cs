using System;

namespace DALVERO
{
    /** Represents details regarding an asset that should be tracked.  */
    public  class TAssetInfo
  {
    /** The friendly name of the child that should associated with this asset. (Ex. Billy)  */
    public String displayName { get; set; }

    /** The phone number for this child that is to be tracked.  */
    public String mdn { get; set; }

    /** The contact phone number used to notify the parent of a locate notification. */
    public String notification { get; set; }

    /// <summary>
    /// This is a plain field with a fixed name in the signup sub-namespace. The class does not
    /// derive from DTO.
    /// </summary>
    public String class_ = "com.branovia.finder.core.v1.dto.signup.TAssetInfo";
  }
}
