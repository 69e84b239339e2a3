/*
 * Holds the data source that every data-driven tile property reads. The constructor records the
 * flip builder and its tile type builder. Source wraps the data factory in a ReplayAsyncValue on
 * the default scheduler, and SourceValue returns null until Source is called.
 */
using System;
using System.Reactive.Subjects;
using Microsoft.Phone.Info;
using velneNex.Umbrella;
using velneNex.Umbrella.Observables;
using velneNex.Umbrella.Presentation;
using System.Reactive.Linq;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Utilities.Tiles.Layouts.Flip
{
    public class FlipDataTileBuilder<TData> : IFlipDataTileBuilder<TData> where TData : class
    {
        private ReplayAsyncValue<TData> _source;

        public FlipDataTileBuilder(IFlipTileBuilder builder)
        {
            Parent = builder;
            TypeBuilder = builder.Parent;
        }


        public IFlipDataTileBuilder<TData> Source(Func<IAsyncValue<TData>> dataSource)
        {
            _source = new ReplayAsyncValue<TData>(Schedulers.Default, dataSource);

            return this;
        }

        public IFlipTileBuilder Parent { get; set; }
        public ITileTypeBuilder TypeBuilder { get; set; }
        public IAsyncValue<TData> SourceValue { get { return _source; } }
    }
}
