using System.Linq;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace Alrovia.UI
{
    /// <summary>
    /// The application tile and the background agent (017's ScheduledAgent) that shows the ETA on its back.
    /// </summary>
    public static class TilesHelper
    {
        public const string BackgroundAgentName = "AlroviaETATileAgent";

        // The tile's back goes blank; the agent fills it again with the next ETA.
        public static void ResetApplicationTile()
        {
            ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault();
            if (tile != null)
            {
                tile.Update(new FlipTileData { BackTitle = string.Empty, BackContent = string.Empty, WideBackContent = string.Empty });
            }
        }

        public static void RegisterBackgroundAgent()
        {
            if (ScheduledActionService.Find(BackgroundAgentName) == null)
            {
                ScheduledActionService.Add(new PeriodicTask(BackgroundAgentName) { Description = "Updates the tile with the time to home and work." });
            }
        }
    }
}
