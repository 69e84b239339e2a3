// Stands in for how the phone names camera properties (Windows Runtime): each known property is a Guid;
// here the Guid is made from the property's name, so it is stable and distinct.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Windows.Phone.Media.Capture
{
    internal static class CameraPropertyId
    {
        internal static Guid Of(string name)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("camera property " + name)));
            }
        }
    }
}
