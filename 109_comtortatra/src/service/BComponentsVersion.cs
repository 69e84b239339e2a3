/*
 * Holds a single component version code, 300.
 */
namespace com.tortatra.service
{
    public class BComponentsVersion
    {
        public const int VERSION_CODE = 300;
    }
}
