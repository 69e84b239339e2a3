/*
 * Carries a pde host and port as public strings, both null from the parameterless constructor,
 * plus a static table of mode names whose first entry is empty.
 */
namespace com.prirovel.client.sys {
	public class GpsOptions {
		public string pde_host;
        public string pde_port;

        public GpsOptions():this(null, null) {
		}

        public GpsOptions(string pde_host, string pde_port) {
            this.pde_host = pde_host;
            this.pde_port = pde_port;
        }

    }

	public struct Gps_Modes {
		public static string[] modes = { "", "gps", "agps", "cell" };
	}
}
