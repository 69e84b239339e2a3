/*
 * MK_S32C returns its argument unchanged, and MK_ASSERT has an empty body, so it never checks or
 * stops anything.
 */
namespace ElvaZo
{
    public class MKType
    {
        public static int MK_S32C(int aVal)
        {
            return aVal ;
        }
        
        public static void MK_ASSERT(bool aVal)
        {}
    }
}
