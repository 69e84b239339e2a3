/*
 * Search result groups; a plain enum without data contract attributes, values 0 to 6.
 */
namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	public enum EnumSearchGroup {
		AppLists = 0,
		Users = 1,
		iPhoneApps = 2,
		iPadApps = 3,
		WP7Apps = 4,
		Windows8Apps = 5,
		WP8Apps = 6,
	}
}
