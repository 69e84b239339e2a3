/*
 * Adds a builder step that turns a paged source into a paging collection view and publishes every
 * view it builds on one static stream.
 */
using System.Collections.Generic;
using velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging;

namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    using System;
    using System.Reactive.Subjects;

    public static class AsyncValueViewModelPagingExtensions
    {
        /// <summary>
        /// A plain Subject shared by all callers keeps no history, so subscribers see only views
        /// built after they subscribe.
        /// </summary>
        private static Subject<IAsyncPagingCollectionView> _registeredPagedViewModels = new Subject<IAsyncPagingCollectionView>();

        public static IObservable<IAsyncPagingCollectionView> NewPagedViewModels
        {
            get { return _registeredPagedViewModels; }
        }
        
        /// <summary>
        /// Executes the builder with a paged collection view configured by the paging handler
        /// </summary>
        public static IAsyncValueViewModelBuilder<IEnumerable<TSource>, TResult> ExecuteWithPaging<TSource, TResult>(this IAsyncValueViewModelBuilder<IEnumerable<TSource>, TResult> builder, Action<IAsyncPagedCollectionBuilder<IEnumerable<TSource>, TSource, TResult>> pagingHandler)
            where TSource : class
        {
            var pagingBuilder = new AsyncPagedCollectionBuilder<TSource, TResult>(builder);

            // The handler configures the paging builder before Execute is called. Build runs only
            // inside the delegate passed to Execute, so each run of that delegate builds and
            // publishes a new view.
            pagingHandler(pagingBuilder);

            builder.Execute(() =>
                            {
                                IAsyncPagingCollectionView<TSource> pagedView = pagingBuilder.Build();
                                _registeredPagedViewModels.OnNext(pagedView);
                                return pagedView.InitialAsyncValue;
                            });

            return builder;
        }
    }


}
