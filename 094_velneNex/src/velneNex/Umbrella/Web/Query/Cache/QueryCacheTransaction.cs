/*
 * Keeps a per-thread stack of cache transactions so code can read the policy and time-to-live of
 * the innermost open one. Constructing pushes and Dispose pops the top entry, so instances must be
 * disposed on the same thread in reverse order of creation, as using blocks do.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using velneNex.Umbrella.Patterns.Sources;

namespace velneNex.Umbrella.Web.Query.Cache
{
    public class QueryCacheTransaction : IDisposable
    {
        public QueryCacheTransaction(CachePolicy policy, TimeSpan? timeToLive = null)
        {
            CheckStack();
            _current.Value.Push(this);

            Policy = policy;
            TimeToLive = timeToLive;
        }

        public static QueryCacheTransaction Current
        {
            get
            {
                CheckStack();

                return _current.Value.Any() ? _current.Value.Peek() : null;
            }
        }

        /// <summary>
        /// The thread-local value starts null on each thread, so the stack is created lazily before
        /// any push or peek.
        /// </summary>
        private static void CheckStack()
        {
            if (_current.Value == null)
            {
                _current.Value = new Stack<QueryCacheTransaction>();
            }
        }

        private static ThreadLocalSource<Stack<QueryCacheTransaction>> _current = new ThreadLocalSource<Stack<QueryCacheTransaction>>();


        public CachePolicy Policy { get; private set; }
        public TimeSpan? TimeToLive { get; private set; }

        public void Dispose()
        {
            _current.Value.Pop();
        }
    }
}
