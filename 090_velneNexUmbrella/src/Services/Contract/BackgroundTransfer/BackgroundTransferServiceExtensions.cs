/*
 * Shorthands over IBackgroundTransferService that build the expression filters it expects,
 * matching items by Id within a scope.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Linq.Expressions;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
	public static class BackgroundTransferServiceExtensions
    {
        public static IAsyncValue<IEnumerable<IBackgroundTransferItemStatusObservable>> GetQueue(this IBackgroundTransferService service, String scope, Int32 page, Int32 perPage, IScheduler scheduler)
        {
            // This filter accepts every item, so only the scope and paging limit the result.
            return service.GetQueue(scope, _ => true, page, perPage, scheduler);
        }

        public static IAsyncValue<Boolean> IsInQueue(this IBackgroundTransferService service, String scope, IBackgroundTransferItem item, IScheduler scheduler)
        {
            // Id is read once and captured, so the expression compares against its value at call
            // time.
            var id = item.Id;
            return service.IsInQueue(scope, _ => _.Id == id, scheduler);
        }

		public static IAsyncValue<IEnumerable<KeyValuePair<T, Boolean>>> AreInQueue<T>(this IBackgroundTransferService service, String scope, IEnumerable<T> items, IScheduler scheduler)
			where T : IBackgroundTransferItem
		{
			// For each item, the factory builds a filter matching that item's Id.
			return service.AreInQueue(scope, items, item => i => i.Id == item.Id, scheduler);
		}
    }
}
