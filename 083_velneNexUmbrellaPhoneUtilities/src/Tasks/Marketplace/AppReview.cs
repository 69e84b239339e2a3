/*
 * Hands AsyncValue.DeferredStart a callback and Scheduler.Immediate. The callback shows the
 * marketplace review task and yields Unit.Default as the result value.
 */
using System.Reactive;
using System.Runtime.CompilerServices;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Core.Tasks.Marketplace;
using Microsoft.Phone.Tasks;
using System.Reactive.Linq;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Marketplace
{
 public class AppReview : IAppReview
 {
	 public IAsyncValue<Unit> ReviewAsync()
	 {
		 return AsyncValue.DeferredStart(() =>
			 {
				 var marketplaceReviewTask = new MarketplaceReviewTask();

				 marketplaceReviewTask.Show();

				 return Unit.Default;
			 }, Scheduler.Immediate); 
	 }
 }
}
