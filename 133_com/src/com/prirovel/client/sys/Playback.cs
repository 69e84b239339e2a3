/*
 * Control of one media stream: start, stop, pause and close, time and volume, license and policy,
 * and a URL or playlist tied to a UIElement. setPolicy accepts either a string[][] or a JSON
 * string, and state changes go to the closure set with setCallback.
 */
using System.Windows;

namespace com.prirovel.client.sys
{
    public interface Playback
    {
        Fmp4Position Fmp4Time { get; }
        int MediaTime { get; set; }
        int Volume { get; set; }
        int Duration { get; }
        void start();
        void stop();
        void pause();
        void close();
        bool setLicense(UIElement e, string license);
        void setPolicy(string[][] policy);
        void setPolicy(string json_policy);
        void setCallback(com.prirovel.client.luaj.SysClosureCallback callback);
        void setUrl(UIElement e, string url);
        void setPlaylist(UIElement e, PlaylistItem[] playlist);
        void queuePlaylist(UIElement e, PlaylistItem[] playlist);
    }
}
