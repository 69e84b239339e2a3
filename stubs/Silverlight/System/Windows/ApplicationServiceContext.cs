// Stands in for the phone's System.Windows.ApplicationServiceContext (Silverlight).
using System.Collections.Generic;

namespace System.Windows
{
    public class ApplicationServiceContext
    {
        private readonly Dictionary<string, string> initParams = new Dictionary<string, string>();

        public ApplicationServiceContext() { }

        public Dictionary<string, string> ApplicationInitParams { get { return initParams; } }
    }
}
