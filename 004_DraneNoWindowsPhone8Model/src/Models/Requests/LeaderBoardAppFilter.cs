/*
 * Leaderboard app filter with values 0 to 2; All is the zero default.
 */
namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	public enum LeaderBoardAppFilter {
		All = 0,
		Games = 1,
		NonGames = 2,
	}
}
