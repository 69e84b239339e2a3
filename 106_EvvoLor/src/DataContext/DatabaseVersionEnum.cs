/*
 * Schema versions numbered 0 to 4; currentVersion aliases Version4, value 4.
 */
namespace EvvoLor.DataContext
{
    public enum DatabaseVersionEnum
    {
        Version0=0,
        Version1=1,
        Version2=2,
        Version3=3,
        Version4=4,
        currentVersion=Version4
    }
}
