/*
 * Accepts a warning id and message and ignores both.
 */
namespace winphone_csi_lib.com.prirovel.client.sys.util
{
	public static class SysWarning
	{
		public static void ShowWarning(warning_id _warning_id, string message)
		{
			// intentionally a no-op
		}
	}
}
