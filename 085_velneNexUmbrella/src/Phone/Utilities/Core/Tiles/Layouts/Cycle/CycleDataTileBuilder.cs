/*
 * Holds the data source for one cycle tile. Source wraps the given factory in a ReplayAsyncValue
 * on the default scheduler, and the data extensions read that shared value back through
 * SourceValue.
 */
using System;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Observables;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles.Layouts.Cycle
{
	public class CycleDataTileBuilder<TData> : ICycleDataTileBuilder<TData>
		where TData : class
	{
		/// <summary>
		/// Null until Source is called. The extensions read SourceValue only inside their property
		/// factories, so Source may be called after them.
		/// </summary>
		private ReplayAsyncValue<TData> _source;

		public CycleDataTileBuilder( ICycleTileBuilder builder )
		{
			Parent = builder;
			TypeBuilder = builder.Parent;
		}

		public ICycleDataTileBuilder<TData> Source( Func<IAsyncValue<TData>> dataSource )
		{
			_source = new ReplayAsyncValue<TData>( Schedulers.Default, dataSource );
			return this;
		}

		#region Implementation of ICycleDataTileBuilder<TData>

		public ICycleTileBuilder Parent { get; set; }

		public ITileTypeBuilder TypeBuilder { get; set; }

		public IAsyncValue<TData> SourceValue
		{
			get { return _source; }
		}

		#endregion
	}

}
