using System;

namespace MediaKit
{
    /// <summary>
    /// The player's result descriptions: DRM codes (which include the common ones), then the HTTP
    /// codes of the network layer.
    /// </summary>
    public class Result
    {
        public static string MK_Player_GetResultDesc(int aRes, ref string aName)
        {
            string desc = DRM.DRMResult.MK_DRM_GetResultDesc(aRes, ref aName);
            if (null == desc)
            {
                desc = MKNet.MKResult.GetResultDesc(aRes, ref aName);
            }
            return desc ?? "Unknown";
        }
    }
}
