/*
 * Leaderboard ranking kinds numbered 0 to 5; TopFollowedUsers is the default.
 */
namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	public enum LeaderBoardCategory {
		TopFollowedUsers = 0,
		TopThankedLists = 1,
		TopListedApps = 2,
		TopAppListCreators = 3,
		TopAppAdders = 4,
		TopDownloaders = 5,
	}
}
