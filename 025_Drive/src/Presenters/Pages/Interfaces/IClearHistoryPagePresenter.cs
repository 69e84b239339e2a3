using Drive.NoA;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object ClearHistoryPagePresenter as its callers see it.
    /// </summary>
    public interface IClearHistoryPagePresenter
    {
        bool IsFavoriteEmpty { get; }
        bool IsRecentDestinationsEmpty { get; }
        bool IsSearchHistoryEmpty { get; }
        bool IsCommutesDataEmpty { get; }
        void ClearFavorites();
        void ClearRecentDestinations();
        void ClearSearchHistory();
        Task ClearCommutesAsync();
    }
}
