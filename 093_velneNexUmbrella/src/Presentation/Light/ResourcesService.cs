using System.Resources;
using System.Threading;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light.Resources;
using velneNex.Umbrella.Views.Localization;
using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Presentation.Light
{
    public class ResourcesService : IResourcesService
    {
        ResourceManager resourceManager;
        readonly IScheduler _dispatcher;

        public ResourcesService(ResourceManager resourceManager, IScheduler dispatcher = null)
        {
            this.resourceManager = resourceManager;
            _dispatcher = dispatcher ?? DispatcherScheduler.Instance;
        }

        public string Get(string id)
        {
            return Get(id, null, null);
        }

        /// <summary>
        /// With a view, the id is looked up in the view's resources, falling back to "[id]".
        /// Without one, scope must be null or "global"; any other scope throws.
        /// </summary>
        public string Get(string id, IView view, string scope)
        {           
            if(view != null)
            {
                object res = "[" + id + "]";

                // as ResourcesService is a singleton called from various thread contexts, but view.Resources is a dependencyobject, access to it from other threads than ui thread will crash.
                if (!DispatcherScheduler.Instance.Dispatcher.CheckAccess())
                {
                    // Blocks the caller until the dispatcher has run the lookup. If the dispatcher
                    // thread is itself waiting on this caller, this deadlocks.
                    AutoResetEvent mre = new AutoResetEvent(false);
                    Scheduler.Schedule(_dispatcher, () =>
                        {
                            // Runs on the dispatcher scheduler and reads the resources directly,
                            // unwrapping LocalizedString as the path below does.
                            var value = view.Resources.GetValueOrDefault(id, "[" + id + "]");
                            var lsv = value as LocalizedString;
                            res = lsv != null ? lsv.Value : value;
                            mre.Set();
                        });

                    mre.WaitOne();
                    return res.ToString();
                }

                // on ui thread, access directly to  resources for better perf.
                res = view.Resources.GetValueOrDefault(id, "[" + id + "]");
                // LocalizedString resources are unwrapped to their Value, and anything else falls
                // back to ToString.
                var ls = res as LocalizedString;
                if (ls != null)
                {
                    return ls.Value;
                }
                return res.ToString();
            }

            if(scope == "global" || scope == null)
            {
                // A missing key returns "[id]" rather than null, so a missing translation shows up
                // in the UI.
                return resourceManager.GetString(id) ?? "[" + id + "]";
            }
            else
            {
                throw new InvalidOperationException("Specify view or scope");
            }
        }
    }
}
