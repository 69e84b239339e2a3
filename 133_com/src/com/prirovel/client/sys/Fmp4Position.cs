/*
 * A playback position: the current item's URL, its time and the total time.
 */
namespace com.prirovel.client.sys
{
    public struct Fmp4Position
    {
        public string url;
        public long itemtime;
        public long totaltime;
    }
}
