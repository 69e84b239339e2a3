/*
 * Contract for loading a YouTube feed URL as a list of video items; the implementation completes
 * with null on any failure.
 */
using CareUI.ContentProvider.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CareUI.ContentProvider.Providers.Interfaces
{
    public interface IYouTubeFeedlink
    {
        Task<List<FeedlinkItem>> GetFeedlinks(string youTubeFeedlink);        
    }
}
