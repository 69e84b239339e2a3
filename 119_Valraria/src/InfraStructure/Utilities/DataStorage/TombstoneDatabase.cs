/*
 * Defines a Sterling database that holds page view models so their state can be kept across
 * tombstoning. Name supplies the database identifier, and RegisterTables declares one table per
 * view model type. Every table is keyed by a bool whose selector returns true for any instance.
 */
using System.Collections.Generic;
using Wintellect.Sterling.Database;
using Valraria.ViewModel;


namespace Valraria.InfraStructure.Utilities.DataStorage
{
    /// <summary>
    /// Provides access to the database for storing tombstone data, if it is needed.
    /// </summary>
    public class TombstoneDatabase : BaseDatabaseInstance
    {
        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        public override string Name
        {
            // Saved data is tied to this identifier, so it must stay stable for earlier saves to
            // be found.
            get { return "ValrariaTombstoneDB"; }
        }

        /// <summary>
        /// Stores the list of tables that can be used with this database.
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Normal for a registration method")]
        protected override List<ITableDefinition> RegisterTables()
        {
            // Because every instance of a type maps to the same key, true, each table holds at
            // most one entry per view model type. A view model type must be listed here before the
            // database can store it.
            return new List<ITableDefinition>
            {
				CreateTableDefinition<MainViewModel, bool>(c => true),
				CreateTableDefinition<VideoDetailsViewModel, bool>(c => true),
				CreateTableDefinition<ChannelsViewModel, bool>(c => true),
				CreateTableDefinition<VideoPlayerViewModel, bool>(c => true),
				CreateTableDefinition<MyVideosViewModel, bool>(c => true),
				CreateTableDefinition<SearchViewModel, bool>(c => true),
				CreateTableDefinition<ShareViewModel, bool>(c => true),
				CreateTableDefinition<ChannelDetailsViewModel, bool>(c => true),
				CreateTableDefinition<CategoryDetailsViewModel, bool>(c => true),
				CreateTableDefinition<AccountViewModel, bool>(c => true),
				CreateTableDefinition<CollectionsViewModel, bool>(c => true),
				CreateTableDefinition<AlbumDetailsViewModel, bool>(c => true),
				CreateTableDefinition<GroupDetailsViewModel, bool>(c => true),
				CreateTableDefinition<UploadViewModel, bool>(c => true),
				CreateTableDefinition<NewUploadViewModel, bool>(c => true),
				CreateTableDefinition<PasswordViewModel, bool>(c => true),
				CreateTableDefinition<ChoosePeopleViewModel, bool>(c => true),
				CreateTableDefinition<CommentsViewModel, bool>(c => true),
            };
        }
    }
}
