/*
 * A base class for API wrappers that holds one shared IApi client and exposes its default query
 * parameters directly.
 */
using System.Collections.Generic;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public abstract class DraneNoAPIV3Base
    {
        protected IApi api;

        public DraneNoAPIV3Base(IApi api)
        {
            this.api = api;
        }

        public IApi InnerApi { get { return api; } }

        public Dictionary<string, string> DefaultParameters { get { return api.DefaultQuery; } }

        /// <summary>
        /// Turns a value into query text: null becomes an empty string, and anything else uses its
        /// own ToString.
        /// </summary>
        protected string format(object obj)
        {
            if (obj != null)
                return obj.ToString();
            return string.Empty;
        }
    }
}
