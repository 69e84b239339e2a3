using System.Threading.Tasks;
using EvvoLor.DataModel;

namespace EvvoLor.Async
{
    /// <summary>
    /// The client's operations as tasks: each completes with the operation's first response (in the automatic scope
    /// that is the local store's, the service's follows into the store).
    /// </summary>
    public static class MelsanorClientAsyncExtensions
    {
        public static Task<MelsanorListResponse<T>> RetrieveAllAsync<T>(this IMelsanorClient client, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new()
        {
            var source = new TaskCompletionSource<MelsanorListResponse<T>>();
            client.RetrieveAll<T>(response => source.TrySetResult(response), scope);
            return source.Task;
        }

        public static Task<MelsanorSynchronizeResponse<T>> SynchronizeAsync<T>(this IMelsanorClient client) where T : MelsanorObject, new()
        {
            var source = new TaskCompletionSource<MelsanorSynchronizeResponse<T>>();
            client.Synchronize<T>(response => source.TrySetResult(response));
            return source.Task;
        }

        public static Task<MelsanorResponse<T>> UpdateAsync<T>(this IMelsanorClient client, T localObject, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new()
        {
            var source = new TaskCompletionSource<MelsanorResponse<T>>();
            client.Update(localObject, response => source.TrySetResult(response), scope);
            return source.Task;
        }
    }
}
