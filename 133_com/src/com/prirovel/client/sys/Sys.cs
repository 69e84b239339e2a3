namespace com.prirovel.client.sys
{
    /// <summary>
    /// The system services that the script bindings reach: log, paint and screen, the schedule,
    /// events, network, media, device, cache, utilities and location.
    /// </summary>
    public class Sys
    {
        public readonly Log log;
        public readonly Paint paint;
        public readonly Screen screen;
        public readonly Schedule schedule;
        public readonly Event evnt;
        public readonly Net net;
        public readonly Media media;
        public readonly Device device;
        public readonly Cache cache;
        public readonly Util util;
        public readonly Gps gps;

        public Sys(Log log, Paint paint, Screen screen, Schedule schedule, Event evnt, Net net, Media media,
                   Device device, Cache cache, Util util, Gps gps)
        {
            this.log = log;
            this.paint = paint;
            this.screen = screen;
            this.schedule = schedule;
            this.evnt = evnt;
            this.net = net;
            this.media = media;
            this.device = device;
            this.cache = cache;
            this.util = util;
            this.gps = gps;
        }
    }
}
