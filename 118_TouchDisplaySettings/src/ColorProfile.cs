/*
 * Four named color profiles, each pinned to an integer from 0 to 3.
 */
namespace TouchDisplaySettings
{
    public enum ColorProfile
    {
        Standard = 0,
        Vivid = 1,
        Cool = 2,
        Advanced = 3
    }
}
